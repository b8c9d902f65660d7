/*
 * Drives the title screen: on entry it applies first-launch setup or version-change quest
 * reporting, offers the daily reward or the daily puzzle, and unlocks packages that need no
 * purchase. Buttons set the game mode and matching coordinate system before changing scene, and
 * the daily popup's choice picks a level from one of three daily packages by day of year. A wallet
 * callback, subscribed in OnEnterScene and removed in OnLeaveScene, refreshes layout and package
 * locks when inventory changes.
 */
using System;
using UnityEngine;
using static PriveLio.Context;

using Data;


public class IntroSceneHandler : MonoBehaviour, IGameScene {

	[SerializeField] tk2dCamera cam = null;
	[SerializeField] GameObject curtain;

	public GameObject logoRoot;
	public GameObject bottomRoot;
	public GameObject btnPlay;
	public BoxCollider btnEdit;
	public GameObject gameCenter;
	public GameObject googlePlay;

	public GameObject dailynoti;

	bool onAuthenicate = false;

	void Start()
	{
		// The edit button's collider starts disabled, so clicks on it are not received; both
		// social buttons are hidden and then one is shown according to the store type.
		btnEdit.enabled = false;
		gameCenter.SetActive(false);
		googlePlay.SetActive(false);
		if (PriveLio.Platform.Info.storeType == PriveLio.Platform.StoreType.APPLE)
		{
			gameCenter.SetActive(true);
		}
		else
		{
			googlePlay.SetActive(true);
		}
	}

	public void DoDataExchange()
	{
		Scene.TransitionName = "Custom";

		// Only the first launch queues the tutorial, points quick play at level 0 of the first
		// package and stores the bundle version; this needs at least one package to exist.
		if (DataContainer<Root>.Data.tutorialdata.record.isFirst)
		{
			Scene.QueuePopup("TutorialPopup", true);

			DataContainer<Root>.Data.tutorialdata.record.isFirst = false;
			DataContainer<Root>.Data.tutorialdata.SaveContext();

			DataContainer<Root>.Data.options.record.quickPackageName = DataContainer<Root>.Data.packages[0].name;
			DataContainer<Root>.Data.options.record.quickLevelIndex = 0;
			DataContainer<Root>.Data.options.SaveContext();

			DataContainer<Root>.Data.options.record.currentVersion = PriveLio.NativeInterface.GetBundleVersion().ToString();
			DataContainer<Root>.Data.options.SaveContext();

			DataContainer<Root>.Data.userdata.record.isFirstVersion = true;
			DataContainer<Root>.Data.userdata.SaveContext();
		}
		else
		{
			QuestReporter.Crown();

			// When the stored version differs from the running bundle, the new version is saved,
			// the crown and quest reports run again, and isFirstVersion is cleared.
			if (DataContainer<Root>.Data.options.record.currentVersion != PriveLio.NativeInterface.GetBundleVersion().ToString())
			{
				DataContainer<Root>.Data.options.record.currentVersion = PriveLio.NativeInterface.GetBundleVersion().ToString();
				DataContainer<Root>.Data.options.SaveContext();
				QuestReporter.Crown();
				QuestReporter.Quest();
				DataContainer<Root>.Data.userdata.record.isFirstVersion = false;
				DataContainer<Root>.Data.userdata.SaveContext();
			}
		}

		DailyReward();
		SetUIAndData();
		dailynoti.SetActive(DataContainer<Root>.Data.dailypuzzledata.record.isFirst);
		// If the last mode chosen was a daily puzzle, the daily popup opens again on arrival.
		if (GameMode.isDaily)
		{
			OnClickDaily();
		}
	}

	public void OnEnterScene(object param)
	{	

		PriveLio.Wallet.itemChangedCallback += OnChangedItem;
		CheckPurchaseQuestClear();
	}

	public void OnLeaveScene()
	{
		PriveLio.Wallet.itemChangedCallback -= OnChangedItem;
	}

	void SetUIAndData()
	{	
		SetPlayPosition();
		SyncPackage();
	}

	void SetPlayPosition()
	{
		float bannerHeight = BlockBannerAnchor.GetBannerPositionY ();
		bottomRoot.transform.localPosition = new Vector3 (bottomRoot.transform.localPosition.x, bannerHeight, bottomRoot.transform.localPosition.z);
	}

	/// <summary>
	/// Any inventory change reruns the layout and package unlocking.
	/// </summary>
	void OnChangedItem(PriveLio.InventoryItem item, int count) {
		SetUIAndData();
	}

	/// <summary>
	/// Raises the click play event.
	/// </summary>
	void OnClickPlay() {
		OpenPackageList(false);
	}

	void OnClickRotate() {
		OpenPackageList(true);
	}

	/// <summary>
	/// Opens the package list, the rotate packages when isRotate.
	/// </summary>
	void OpenPackageList(bool isRotate) {
		BMSoundHelper.Play("se_btnclick", false, 1f);

		// The daily flow sets these shared statics differently, so every entry path sets the mode,
		// daily flag and coordinate system together.
		GameMode.gameMode = GameType.TRIANGLE;
		GameMode.isDaily = false;
		BlocksCoordinate.coordinate = new BlockTriangleCoordinate();

		Scene.ChangeTo("PackageScene", isRotate);
	}

	void OnClickEdit() {
		BMSoundHelper.Play("se_btnclick", false, 1f);

		GameMode.gameMode = GameType.TRIANGLE;
		GameMode.isDaily = false;
		BlocksCoordinate.coordinate = new BlockTriangleCoordinate();

		Scene.ChangeTo("EditScene", null);
	}

	void OnClickSetting() {
		BMSoundHelper.Play("se_btnclick", false, 1f);
		Scene.QueuePopup("SettingPopup", false);
	}

	void OnClickReview() {
		BMSoundHelper.Play("se_btnclick", false, 1f);
		PriveLio.Store.UncleBill.OpenStore(null, true);
	}

	void OnClickStore() {
		BMSoundHelper.Play("se_btnclick", false, 1f);
		Scene.QueuePopup("StorePopup");
	}

	void OnClickGooglePlay() {
		BMSoundHelper.Play("se_btnclick", false, 1f);
		Scene.QueuePopup("GooglePlayPopup");
	}

	void OnClickGameCenter() {
		BMSoundHelper.Play("se_btnclick", false, 1f);

		// Offline, the tap does nothing; otherwise the leaderboard is shown.
		if (Application.internetReachability == NetworkReachability.NotReachable) return;

        ShowSocial(false);
    }
	void OnClickDaily() {
		BMSoundHelper.Play("se_btnclick", false, 1f);
		DWATTHelper.logEvent("DailyClick", "OpenPopup");
		// The new-puzzle badge is cleared and saved only on the first open.
		if (DataContainer<Root>.Data.dailypuzzledata.record.isFirst)
		{
			dailynoti.SetActive(false);
			DataContainer<Root>.Data.dailypuzzledata.record.isFirst = false;
			DataContainer<Root>.Data.dailypuzzledata.SaveContext();
		}

		Scene.QueuePopup("DailyPuzzlePopup", null, (Mode) =>
			{
				// Maps the day to 0..99, e.g. day of year 41 gives 40; the level index then adds
				// 100 for each count in dailyCleard for that mode, so 40 with a count of 1 selects
				// level 140.
				int today = (DateTime.Today.DayOfYear - 1) % 100;
				// A null result means no mode was chosen, so nothing changes.
				if (Mode == null) return;
				if ((GameType)Mode == GameType.TRIANGLE)
				{
					DWATTHelper.logEvent("DailyClick", "Triangle");
					GameMode.gameMode = GameType.TRIANGLE;
					GameMode.isDaily = true;
					BlocksCoordinate.coordinate = new BlockTriangleCoordinate();

					var triangleIndex = Array.FindIndex(DataContainer<Root>.Data.packages, item => item.name.Equals("Daily1"));
					DataContainer<Root>.Data.currentPackage = DataContainer<Root>.Data.packages[triangleIndex];
					DataContainer<Root>.Data.currentLevel = DataContainer<Root>.Data.currentPackage.levels[today + (DataContainer<Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameType.TRIANGLE] * 100)];
					Scene.ChangeTo("PlayScene", null);
				}
				else if ((GameType)Mode == GameType.SQUARE)
				{
					DWATTHelper.logEvent("DailyClick", "Square");
					GameMode.gameMode = GameType.SQUARE;
					GameMode.isDaily = true;
					BlocksCoordinate.coordinate = new BlockSquareCoordinate();

					var squareIndex = Array.FindIndex(DataContainer<Root>.Data.packages, item => item.name.Equals("Daily2"));
					DataContainer<Root>.Data.currentPackage = DataContainer<Root>.Data.packages[squareIndex];
					DataContainer<Root>.Data.currentLevel = DataContainer<Root>.Data.currentPackage.levels[today + (DataContainer<Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameType.SQUARE] * 100)];
					Scene.ChangeTo("PlayScene", null);
				}
				else if ((GameType)Mode == GameType.HEXA)
				{
					DWATTHelper.logEvent("DailyClick", "Hexa");
					GameMode.gameMode = GameType.HEXA;
					GameMode.isDaily = true;
					BlocksCoordinate.coordinate = new BlockHexaCoordinate();

					var hexaIndex = Array.FindIndex(DataContainer<Root>.Data.packages, item => item.name.Equals("Daily3"));
					DataContainer<Root>.Data.currentPackage = DataContainer<Root>.Data.packages[hexaIndex];
					DataContainer<Root>.Data.currentLevel = DataContainer<Root>.Data.currentPackage.levels[today + (DataContainer<Root>.Data.dailypuzzledata.record.dailyCleard[(int)GameType.HEXA] * 100)];
					Scene.ChangeTo("PlayScene", null);
				}
			});
	}


	void SyncPackage()
	{			
		foreach (var item in DataContainer<Root>.Data.packages)
		{
			// Packages with an update number above this build's are skipped.
			if (item.updateNumber > PlannerBuild.Instance.updateNumber) continue;
			

			// A package with no purchase id that is still locked is unlocked and saved on its own.
			if (string.IsNullOrEmpty(item.iap) && item.record.isLocked) {
				item.record.isLocked = false;
				item.SaveContext();
			}
		}
	}
	
	void ShowSocial(bool Achieve = true)
	{
		// Both branches lock the screen with a loading indicator and unlock it on every outcome,
		// including a failed sign-in, before any UI opens.
		if (Social.localUser.authenticated)
		{
			Scene.Lock("Loading");
			AchievementReporter.SyncSocial(() =>
				{
					Scene.Unlock();
					// Achieve selects the achievements UI, otherwise the leaderboard.
					if (Achieve)
					{
						SocialPlatformBase.ShowAchievementsUI();
					}
					else
					{
						SocialPlatformBase.ShowLeaderboardUI();
					}
				});
		}
		else
		{
			Scene.Lock("Loading");
			SocialPlatformBase.Authenticate((bool success) =>
				{
					if (success)
					{
						Debug.Log("SocialInit success");
						AchievementReporter.SyncSocial(() =>
							{
								Scene.Unlock();
								if (Achieve)
								{
									SocialPlatformBase.ShowAchievementsUI();
								}
								else
								{
									SocialPlatformBase.ShowLeaderboardUI();
								}
							});
					}
					else
					{
						Scene.Unlock();
						Debug.LogWarning("SocialInit Fail");
					}
				});
		}
	}

	void DailyReward()
	{
		// When a daily reward is due, the attend popup takes priority and the daily puzzle is not
		// offered this time; closing it registers the reward alarm.
		if (BlockAlarm.IsValidDailyReward())
		{
			Scene.QueuePopup("AttendPopup", null, result =>
				{
					OnCloseAttendPopup();
				});
		}
		else
		{
			string lastDate = DataContainer<Root>.Data.dailypuzzledata.record.lastDate;
			// "NONE" marks that no daily play was recorded, which opens the daily popup at once.
			if (lastDate.Equals("NONE"))
			{
				OnClickDaily();
				return;
			}
			else
			{

				// Both sides are reduced to a date without time, so diff.Days counts whole
				// calendar days; a lastDate one day earlier gives 1 and opens the popup, while the
				// same day gives 0.
				TimeSpan diff = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")) - DateTime.Parse(lastDate);
				if (diff.Days > 0)
				{
					OnClickDaily();
					return;
				}
			}
		}
	}

	void OnCloseAttendPopup()
	{
		BlockAlarm.RegisterAlarm();
	}

	void OnEscape()
	{
		Scene.QueuePopup("ExitPopup");
	}

	void CheckPurchaseQuestClear()
	{
		// Owning any "adfree" item reports the purchase quest each time the scene is entered.
		if (PriveLio.Wallet.GetItemCount("adfree") > 0)
		{
			QuestReporter.PurchaseaAdfree();
		}
	}
}
