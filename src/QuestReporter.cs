/*
 * Marks quests as cleared when game events satisfy them, and reports quest progress as text. Each
 * event method scans the shared quest list and skips quests whose updateNumber is above the
 * build's updateNumber. It matches quests by successmethod and, for some, by comma-separated
 * fields of cleartarget. A newly met quest gets record.isClear set, is saved, queues a
 * QuestNoticeOverlay carrying the quest's index, and fires onChangeQuest. Every event method
 * except Quest then calls Quest, so quests that count cleared quests are rechecked;
 * QuestSuccessRate reads the same data without changing it.
 */
using System;
using UnityEngine;

using static PriveLio.Context;
using Data;

public static class QuestReporter
{
	/// <summary>
	/// Invoked once for each quest that is newly cleared; null means no listener is attached.
	/// </summary>
	public static Action onChangeQuest;

	/// <summary>
	/// Clears the first eligible quest with successmethod tutorial. The loop stops at that quest
	/// whether or not it was already cleared, so a later tutorial quest is never reached.
	/// </summary>
	public static void Tutorial()
	{
		for(int i=0;i<DataContainer<Data.Root>.Data.quests.Length;i++)
		{
			if(DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
				continue;
			if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("tutorial"))
			{
				if(DataContainer<Data.Root>.Data.quests[i].record.isClear == false)
				{
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
					OverlayQue.Add("QuestNoticeOverlay", "Quest", i);
					if(onChangeQuest != null) onChangeQuest();
					Quest();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Same flow as Tutorial, applied to the first eligible touchquest quest.
	/// </summary>
	public static void TouchQuest()
	{
		for(int i=0;i<DataContainer<Data.Root>.Data.quests.Length;i++)
		{
			if(DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
				continue;
			if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("touchquest"))
			{
				if(DataContainer<Data.Root>.Data.quests[i].record.isClear == false)
				{
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
					OverlayQue.Add("QuestNoticeOverlay", "Quest", i);
					if(onChangeQuest != null) onChangeQuest();
					Quest();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Clears the first eligible purchase quest whose cleartarget is blockcoin; purchase quests for
	/// other targets are passed over, not stopped at.
	/// </summary>
	public static void PurchaseCoin()
	{
		for(int i=0;i<DataContainer<Data.Root>.Data.quests.Length;i++)
		{
			if(DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
				continue;
			if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("purchase") && DataContainer<Data.Root>.Data.quests[i].cleartarget.Equals("blockcoin"))
			{
				if(DataContainer<Data.Root>.Data.quests[i].record.isClear == false)
				{
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
					OverlayQue.Add("QuestNoticeOverlay", "Quest", i);
					if(onChangeQuest != null) onChangeQuest();
					Quest();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Same as PurchaseCoin, but for the adfree target.
	/// </summary>
	public static void PurchaseaAdfree()
	{
		for(int i=0;i<DataContainer<Data.Root>.Data.quests.Length;i++)
		{
			if(DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
				continue;
			if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("purchase") && DataContainer<Data.Root>.Data.quests[i].cleartarget.Equals("adfree"))
			{
				if(DataContainer<Data.Root>.Data.quests[i].record.isClear == false)
				{
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
					OverlayQue.Add("QuestNoticeOverlay", "Quest", i);
					if(onChangeQuest != null) onChangeQuest();
					Quest();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Checks every eligible, uncleared time quest against the current package. There is no break,
	/// so several time quests can clear in one call. cleartarget is read as package name, required
	/// level count and time limit, so all three fields must be present and the last two numeric, or
	/// the Convert calls throw.
	/// </summary>
	public static void Time()
	{
		for(int i=0;i<DataContainer<Data.Root>.Data.quests.Length;i++)
		{
			if(DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
				continue;
			if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("time") && DataContainer<Data.Root>.Data.quests[i].record.isClear == false)
			{
				string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

				if(splitCleartarget[0].Equals(DataContainer<Data.Root>.Data.currentPackage.name))
				{
					Package package = DataContainer<Data.Root>.Data.currentPackage;
					// A level counts when its recorded playTime is at or below this limit.
					float quest_Condition = Convert.ToSingle(splitCleartarget[2]);

					int successCount = 0;
					// Levels are scanned in order, and counting stops at the first uncleared
					// level, so cleared levels after it are ignored. Example: limit 30, levels
					// cleared in 20, 40 and 25, then one uncleared level, gives 2, which meets a
					// required count of 2.
					for(int j=0;j<package.levels.Length;j++)
					{
						if(package.levels[j].record.isClear == false) break;

						if(quest_Condition >= package.levels[j].record.playTime)
						{
							successCount++;
						}
					}

					if(successCount >= Convert.ToInt32(splitCleartarget[1]))
					{
						DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
						DataContainer<Data.Root>.Data.quests[i].SaveContext();
						OverlayQue.Add("QuestNoticeOverlay", "Quest", i);
						if(onChangeQuest != null) onChangeQuest();
						Quest();
					}
				}
			}
		}
	}

	/// <summary>
	/// cleartarget is package name, 1-based level number and move limit; the level field is
	/// compared with currentLevel.num + 1, so num is 0-based. Quests for other packages or levels
	/// are skipped with continue, and the first quest matching both ends the loop even if it was
	/// already cleared.
	/// </summary>
	public static void Turn()
	{
		for(int i=0;i<DataContainer<Data.Root>.Data.quests.Length;i++)
		{
			if(DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
				continue;
			if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("turn"))
			{
				string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

				if(!splitCleartarget[0].Equals(DataContainer<Data.Root>.Data.currentPackage.name)) continue;
				if(Convert.ToInt32(splitCleartarget[1]) != (DataContainer<Data.Root>.Data.currentLevel.num+1)) continue;

				// Clears when the current level's moveCount is at or below the limit; for example,
				// a limit of 12 passes with 12 moves and fails with 13.
				if(DataContainer<Data.Root>.Data.quests[i].record.isClear == false && DataContainer<Data.Root>.Data.currentLevel.record.moveCount <= Convert.ToInt32(splitCleartarget[2]))
				{
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
					OverlayQue.Add("QuestNoticeOverlay", "Quest", i);
					if(onChangeQuest != null) onChangeQuest();
					Quest();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Uses the same package and level matching as Turn, with no move condition, so reaching this
	/// check for the current level is enough.
	/// </summary>
	public static void Clear()
	{
		for(int i=0;i<DataContainer<Data.Root>.Data.quests.Length;i++)
		{
			if(DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
				continue;
			if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("clear"))
			{
				string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

				if(!splitCleartarget[0].Equals(DataContainer<Data.Root>.Data.currentPackage.name)) continue;
				if(Convert.ToInt32(splitCleartarget[1]) != (DataContainer<Data.Root>.Data.currentLevel.num+1)) continue;

				if(DataContainer<Data.Root>.Data.quests[i].record.isClear == false)
				{
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
					OverlayQue.Add("QuestNoticeOverlay", "Quest", i);
					if(onChangeQuest != null) onChangeQuest();
					Quest();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Matches only the package name in the first cleartarget field and clears the first such
	/// eligible quest.
	/// </summary>
	public static void PackageClear()
	{
		for(int i=0;i<DataContainer<Data.Root>.Data.quests.Length;i++)
		{
			if(DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
				continue;
			if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("packageclear"))
			{
				string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

				if(!splitCleartarget[0].Equals(DataContainer<Data.Root>.Data.currentPackage.name)) continue;

				if(DataContainer<Data.Root>.Data.quests[i].record.isClear == false)
				{
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
					OverlayQue.Add("QuestNoticeOverlay", "Quest", i);
					if(onChangeQuest != null) onChangeQuest();
					Quest();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Compares the user's total move count, read once before the loop, with the first cleartarget
	/// field. Every move quest that is met clears in the same call, because the loop has no break.
	/// </summary>
	public static void Move()
	{
		int all_Move = DataContainer<Data.Root>.Data.userdata.record.allMoveCount;

		for(int i=0;i<DataContainer<Data.Root>.Data.quests.Length;++i)
		{
			if(DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
				continue;

			if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("move"))
			{
				string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

				if(DataContainer<Data.Root>.Data.quests[i].record.isClear == false && all_Move >= Convert.ToInt32(splitCleartarget[0]))
				{
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
					OverlayQue.Add("QuestNoticeOverlay", "Quest", i);
					if(onChangeQuest != null) onChangeQuest();
					Quest();
				}
			}
		}
	}

	/// <summary>
	/// Same as Move, but the count is PackageClearCount from the data root.
	/// </summary>
	public static void Crown()
	{
		int Clear_count_Package = DataContainer<Data.Root>.Data.PackageClearCount();

		for(int i=0;i<DataContainer<Data.Root>.Data.quests.Length;++i)
		{
			if(DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
				continue;

			if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("crown"))
			{
				string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

				if(DataContainer<Data.Root>.Data.quests[i].record.isClear == false && Clear_count_Package >= Convert.ToInt32(splitCleartarget[0]))
				{
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
					OverlayQue.Add("QuestNoticeOverlay", "Quest", i);
					if(onChangeQuest != null) onChangeQuest();
					Quest();
				}
			}
		}
	}

	/// <summary>
	/// Clears quests whose first cleartarget field is at most QuestClearCount. The count is read
	/// once before the loop, so quests cleared in this pass do not raise it for later entries. This
	/// method does not call itself, so such a quest waits until Quest runs again.
	/// </summary>
	public static void Quest()
	{
		int Clear_count_Quest = DataContainer<Data.Root>.Data.QuestClearCount();

		for(int i=0;i<DataContainer<Data.Root>.Data.quests.Length;++i)
		{
			if(DataContainer<Data.Root>.Data.quests[i].updateNumber > PlannerBuild.Instance.updateNumber)
				continue;

			if(DataContainer<Data.Root>.Data.quests[i].successmethod.Equals("quest"))
			{
				string[] splitCleartarget = DataContainer<Data.Root>.Data.quests[i].cleartarget.Split(',');

				if(DataContainer<Data.Root>.Data.quests[i].record.isClear == false && Clear_count_Quest >= Convert.ToInt32(splitCleartarget[0]))
				{
					DataContainer<Data.Root>.Data.quests[i].record.isClear = true;
					DataContainer<Data.Root>.Data.quests[i].SaveContext();
					OverlayQue.Add("QuestNoticeOverlay", "Quest", i);
					if(onChangeQuest != null) onChangeQuest();
				}
			}
		}
	}

	/// <summary>
	/// Returns progress as current/target for display, and a cleared quest shows the target on both
	/// sides. Unrecognised successmethod values fall back to 1/1 or 0/1 by clear state.
	/// </summary>
	public static string QuestSuccessRate(Data.Quest quest)
	{
		if(quest.successmethod.Equals("time"))
		{
			string[] splitCleartarget = quest.cleartarget.Split(',');

			if(quest.record.isClear == true)
			{
				return string.Format("{0}/{1}", splitCleartarget[1], splitCleartarget[1]);
			}
			else
			{
				// The named package must exist in packages; otherwise FindIndex returns -1 and the
				// indexing throws.
				int index = Array.FindIndex(DataContainer<Data.Root>.Data.packages, item => item.name.Equals(splitCleartarget[0]));
				Package package = DataContainer<Data.Root>.Data.packages[index];

				float quest_Condition = Convert.ToSingle(splitCleartarget[2]);
				int success_count = 0;
				// Unlike Time, this count looks at every level and does not stop at the first
				// uncleared one, so it can differ from the count Time compares against.
				for(int j=0;j<package.levels.Length;j++)
				{
					if(quest_Condition >= package.levels[j].record.playTime )
					{
						success_count++;
					}
				}
				return string.Format("{0}/{1}", success_count, splitCleartarget[1]);
			}
		}
		else if(quest.successmethod.Equals("packageclear"))
		{
			// Here the whole cleartarget is used as the package name, while PackageClear uses only
			// its first comma-separated field.
			int index = Array.FindIndex(DataContainer<Data.Root>.Data.packages, item => item.name.Equals(quest.cleartarget));
			Package package = DataContainer<Data.Root>.Data.packages[index];

			if(quest.record.isClear == true)
			{
				return string.Format("{0}/{1}", package.levels.Length, package.levels.Length);
			}
			else
			{
				// Progress is the package's ClearCount over its level count, such as 3/10.
				return string.Format("{0}/{1}", package.ClearCount(), package.levels.Length);
			}
		}
		else if(quest.successmethod.Equals("quest"))
		{
			if(quest.record.isClear == true)
			{
				return string.Format("{0}/{1}", quest.cleartarget, quest.cleartarget);
			}
			else
			{
				// The target is the raw cleartarget string, not parsed, so any extra comma fields
				// would appear in the text.
				return string.Format("{0}/{1}", DataContainer<Data.Root>.Data.QuestClearCount(), quest.cleartarget );
			}
		}
		else if(quest.successmethod.Equals("crown"))
		{
			if(quest.record.isClear == true )
			{
				return string.Format("{0}/{1}", quest.cleartarget, quest.cleartarget);
			}
			else
			{
				return string.Format("{0}/{1}", DataContainer<Data.Root>.Data.PackageClearCount(), quest.cleartarget );
			}
		}
		else if(quest.successmethod.Equals("move"))
		{
			if(quest.record.isClear == true)
			{
				return string.Format("{0}/{1}", quest.cleartarget, quest.cleartarget);
			}
			else
			{
				// Shows total moves over the target, such as 150/500.
				return string.Format("{0}/{1}", DataContainer<Data.Root>.Data.userdata.record.allMoveCount, quest.cleartarget);
			}
		}
		return (quest.record.isClear == true)?"1/1":"0/1";
	}
}
