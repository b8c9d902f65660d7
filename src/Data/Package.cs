namespace Data
{
	/// <summary>
	/// A package of levels. iap is the coin price of a premium package (null when free).
	/// </summary>
	public class Package : DataContext<PackageRecord>
	{
		public string name;
		public string display;
		public string desc;
		public string iap;
		public bool isRotateMode;
		public bool isDaily;
		public int updateNumber;
		public Level[] levels = new Level[0];

		/// <summary>Cleared levels, leaving out level number except (-1: none).</summary>
		public int ClearCount(int except = -1)
		{
			int count = 0;
			for (int i = 0; i < levels.Length; i++)
				if (levels[i].record.isClear && levels[i].num != except) count++;
			return count;
		}
	}

	public class PackageRecord
	{
		public bool isLocked = true;
		public bool isClear = false;
		public bool isNew = true;
		public bool isNewUnlock = false;
		public bool isUnlockAnimation = false;
		public bool isClearAnimation = false;
		/// <summary>Level list page last shown.</summary>
		public int page = 0;
	}
}
