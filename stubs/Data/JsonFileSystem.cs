// Stand-in for the maker's framework JsonFileSystem: the game's JSON data files, "<name>.json" in the data folder ($GAME_DATA_DIR, default <app>/Resources).
using System;
using System.IO;

public static class JsonFileSystem
{
	static string Folder
	{
		get
		{
			string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "Resources") : dir;
		}
	}

	static string PathOf(string name) { return Path.Combine(Folder, name + ".json"); }

	/// <summary>The file's text; a missing file throws FileNotFoundException.</summary>
	public static string Read(string name)
	{
		string path = PathOf(name);
		if (!File.Exists(path)) throw new FileNotFoundException("No data file " + path, path);
		return File.ReadAllText(path);
	}

	public static void Write(string name, string json)
	{
		Directory.CreateDirectory(Folder);
		File.WriteAllText(PathOf(name), json);
	}
}
