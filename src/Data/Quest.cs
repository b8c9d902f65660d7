namespace Data
{
	/// <summary>
	/// A quest. successmethod names the QuestReporter that clears it and cleartarget its condition;
	/// action is the "go now" link ("Popup,&lt;name&gt;", "Scene,&lt;scene&gt;[,&lt;package&gt;]",
	/// "GooglePlay") or null. The reward is rewardCount of the wallet item named reward.
	/// </summary>
	public class Quest : DataContext<QuestRecord>
	{
		public int id;
		public int updateNumber;
		public string title;
		public string desc;
		public string completemessage;
		public string successmethod;
		public string cleartarget;
		public string action;
		public string reward = "blockcoin";
		public int rewardCount;
	}

	public class QuestRecord
	{
		public bool isClear = false;
		public bool isRecive = false;
		public bool isClearAnimation = false;
		public bool isNew = true;
	}
}
