using System;

namespace Data
{
	/// <summary>
	/// The game's data: packages and quests from Root.json, each package's levels from its
	/// "&lt;name&gt;_package" file, and the player's records restored from the saved prefs.
	/// </summary>
	public class Root : IDataRoot
	{
		public Package[] packages = new Package[0];
		public Quest[] quests = new Quest[0];

		public Package currentPackage;
		public Level currentLevel;

		public DataContext<OptionRecord> options = new DataContext<OptionRecord>();
		public DataContext<UserRecord> userdata = new DataContext<UserRecord>();
		public DataContext<TutorialRecord> tutorialdata = new DataContext<TutorialRecord>();
		public DataContext<DailyPuzzleRecord> dailypuzzledata = new DataContext<DailyPuzzleRecord>();

		/// <summary>
		/// Joins every package with its level file and binds each record to its save key: a
		/// package by its name, a level by its package and number, a quest by its id.
		/// </summary>
		public void OnLoad()
		{
			foreach (Package p in packages)
			{
				p.levels = JsonFx.Json.JsonReader.Deserialize<Level[]>(JsonFileSystem.Read(p.name + "_package"));
				p.LoadContext("Data.package." + p.name);
				for (int i = 0; i < p.levels.Length; i++)
					p.levels[i].LoadContext("Data.level." + p.name + "." + i);
			}
			foreach (Quest q in quests)
				q.LoadContext("Data.quest." + q.id);
			options.LoadContext("Data.options");
			userdata.LoadContext("Data.userdata");
			tutorialdata.LoadContext("Data.tutorialdata");
			dailypuzzledata.LoadContext("Data.dailypuzzledata");
		}

		/// <summary>Cleared levels of all packages but the daily ones.</summary>
		public int StarCount()
		{
			int count = 0;
			foreach (Package p in packages)
				if (!p.isDaily) count += p.ClearCount();
			return count;
		}

		/// <summary>Cleared packages (crowns).</summary>
		public int PackageClearCount()
		{
			return Array.FindAll(packages, p => p.record.isClear).Length;
		}

		public int QuestClearCount()
		{
			return Array.FindAll(quests, q => q.record.isClear).Length;
		}
	}

	public class OptionRecord
	{
		public bool bgm = true;
		public bool sfx = true;
		public bool notice = true;
		public string quickPackageName = string.Empty;
		public int quickLevelIndex = 0;
		public string currentVersion = string.Empty;
	}

	public class UserRecord
	{
		public bool isFirstVersion = false;
		public bool isReviewed = false;
		public bool isRotateLocked = false;
		public int allMoveCount = 0;
	}

	public class TutorialRecord
	{
		public bool isFirst = true;
		public bool isFirstRotate = true;
	}

	public class DailyPuzzleRecord
	{
		public bool isFirst = true;
		/// <summary>"yyyy-MM-dd" of the last daily reset; "NONE" before the first.</summary>
		public string lastDate = "NONE";
		/// <summary>Clears today and rewards received today, by GameType.</summary>
		public int[] dailyCleard = new int[3];
		public bool[] dailyRecived = new bool[3];
	}
}
