// Stand-in for the maker's framework DataContainer<T>: the game data loaded once from the data folder, each data object's record kept in PlayerPrefs.
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// DataContainer&lt;T&gt;.Data reads the file named after T ("Root" gives Root.json) through
/// JsonFileSystem once, then lets the data restore its records (IDataRoot.OnLoad).
/// </summary>
public static class DataContainer<T> where T : class
{
	static T data;
	static int loadedGeneration = -1;

	public static T Data
	{
		get
		{
			if (data == null || loadedGeneration != DataContainerCache.generation)
			{
				loadedGeneration = DataContainerCache.generation;
				data = JsonReader.Deserialize<T>(JsonFileSystem.Read(typeof(T).Name));
				IDataRoot root = data as IDataRoot;
				if (root != null) root.OnLoad();
			}
			return data;
		}
	}
}

/// <summary>Data whose saved records are restored after loading.</summary>
public interface IDataRoot
{
	void OnLoad();
}

static class DataContainerCache
{
	internal static int generation;

	/// <summary>Drops every loaded DataContainer&lt;T&gt;.Data; the next read loads again.</summary>
	internal static void ResetStandIn() { generation++; }
}

/// <summary>
/// A data object with a player record. LoadContext(key) binds it to a PlayerPrefs key and restores
/// the saved record; SaveContext() saves it there. An object never bound saves nothing.
/// </summary>
public class DataContext<R> where R : new()
{
	[JsonIgnore] public R record = new R();
	string contextKey;

	public void LoadContext(string key)
	{
		contextKey = key;
		string saved = PlayerPrefs.GetString(key, string.Empty);
		if (!string.IsNullOrEmpty(saved)) record = JsonReader.Deserialize<R>(saved);
	}

	public void SaveContext()
	{
		if (contextKey == null) return;
		PlayerPrefs.SetString(contextKey, JsonWriter.Serialize(record));
		PlayerPrefs.Save();
	}
}
