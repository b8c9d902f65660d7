/*
 * Builds and drives the scrolling quest list. DoDataExchange destroys the previous widgets, counts
 * the quests available to the current build, lays out the masks and spacing, and calls
 * CreateQuestList, which stacks one widget per quest from the top down. Taps on complete or
 * unfinished quests open QuestCompletePopup or QuestNonCompletePopup, and their close callbacks
 * call DoDataExchange again so the list shows newly received rewards. When an unfinished quest's
 * popup closes with true, its comma-separated action is followed: opening a popup, switching
 * scene, or returning to the intro scene.
 */
using System.Collections.Generic;
using SeltaVex;
using PriveLio.Diagnostics;
using Data;
using UnityEngine;

public class QuestPopupHandler : MonoBehaviour, IPopupWnd, IScrollLevel, IHandlerBase, IScrollPage
{
    [SerializeField]
    private tk2dCamera cam = null;
    
	[SerializeField]
	private GameObject curtain = null;

	[SerializeField]
	private GameObject onGetAll;
	
	[SerializeField]
	private GameObject offGetAll;

    public tk2dUIScrollableArea pageArea;
    public GameObject pageContents;
    public GameObject topMask;
	public GameObject bottomMask;
	public GameObject bottom;
	public tk2dTextMesh questCount;
	public GameObject anchorUpper;

    /// <summary>
    /// Every widget made by CreateQuestList, kept so DoDataExchange can destroy them before
    /// rebuilding.
    /// </summary>
    List<GameObject> widgets = new List<GameObject>();

    /// <summary>
    /// Only the completed, unclaimed widgets; their array is what Get All hands to
    /// QuestCompletePopup.
    /// </summary>
    List<QuestCompleteWidgetHandler> completeWidget = new List<QuestCompleteWidgetHandler>();

    private readonly float originalwidgetInterval = 4f;
    /// <summary>
    /// Spacing actually used, derived from the masks in DoDataExchange; the readonly value above is
    /// its base.
    /// </summary>
    private float widgetInterval = 4f; 

    public void DoDataExchange()
    {
		QuestReporter.TouchQuest();
		
        foreach (GameObject widget in this.widgets)
            Destroy(widget.gameObject);

        this.widgets.Clear();
		
		this.completeWidget.Clear();
		
		int realQuestCount = 0;
		for (int i = 0; i < DataContainer<Root>.Data.quests.Length; i++)
		{
			// Only quests whose updateNumber does not exceed the build's are counted; every list
			// pass in CreateQuestList skips the others the same way.
			if (DataContainer<Root>.Data.quests[i].updateNumber > SingletonMonoBehaviour<PlannerBuild>.Instance.updateNumber)
				continue;
			
			realQuestCount += 1;
		}
		// Shows cleared over counted quests, such as "3/12".
		this.questCount.text = string.Format("{0}/{1}", DataContainer<Root>.Data.QuestClearCount(), realQuestCount);
		
		BlockBannerAnchor.SetBottomPosition(this.bottomMask, this.bottom);
		this.anchorUpper.transform.localPosition = new Vector3(this.anchorUpper.transform.localPosition.x, BlockBannerAnchor.GetTopPositionY(), this.anchorUpper.transform.localPosition.z);
		
		// Must be set before CreateQuestList, which steps each widget down by this interval.
		this.widgetInterval = BlockBannerAnchor.GetWidgetInterval(this.topMask, this.bottomMask, this.originalwidgetInterval);
		
        this.CreateQuestList();
    }

    public void OnEnterPopup(object param)
    {
    }

    public void OnLeavePopup()
    {
    }

    public void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        Debugger.Assert(scrollPage != null, "QuestSceneHandler OnChangedPage");
        Debugger.Assert(page != null, "QuestSceneHandler OnChangedPage");
    }

    public void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        Debugger.Assert(scrollPage != null, "QuestSceneHandler OnUpdatePage");
        Debugger.Assert(page != null, "QuestSceneHandler OnUpdatePage");
    }

    public void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable)
    {
        Debugger.Assert(scrollPage != null, "QuestSceneHandler OnUpdateLevel");
        Debugger.Assert(level != null, "QuestSceneHandler OnUpdateLevel");

        // The level slot is always disabled; enable is an out value and must be assigned.
        enable = false;
    }

    private bool CreateQuestList()
    {
        Vector3 origin = Vector3.zero;
		
		// The list starts 2 units below the top mask in camera-local space, at z -1; with the mask
		// at y 10 and an interval of 4, widgets sit at 8, 4, 0 and so on.
		Vector3 pos = this.cam.transform.InverseTransformPoint(topMask.transform.position);
        origin.y = pos.y;
        origin.z = -1;
		origin.y -= 2f;
        

		// Set when a completed, unclaimed quest has not yet had its clear animation, which scrolls
		// the list back to the start below.
		bool isNewQuest = false;
		
		// completeQuest
		{
			// Groups are placed in this order: completed but unclaimed, in progress, not started,
			// hidden, then finished. A quest not cleared but already received matches none of the
			// groups and gets no widget.
			for (int index = 0; index < DataContainer<Root>.Data.quests.Length; )
			{
				if (DataContainer<Root>.Data.quests[index].updateNumber > SingletonMonoBehaviour<PlannerBuild>.Instance.updateNumber)
				{
					++index;
					continue;
				}
				
				if (DataContainer<Root>.Data.quests[index].record.isClear && !DataContainer<Root>.Data.quests[index].record.isRecive) {
					if (DataContainer<Root>.Data.quests[index].record.isClear && !DataContainer<Root>.Data.quests[index].record.isClearAnimation) {
						isNewQuest = true;
					}
					
		            QuestCompleteWidgetHandler quest = Widget.Create<QuestCompleteWidgetHandler>();
		            quest.transform.parent = this.pageContents.transform;
		            quest.transform.localPosition = origin;
		            origin.y -= widgetInterval;
		            quest.transform.localScale = Vector3.one;
		            // Names are prefixed with the zero-padded quest index, so quest 7 gives
		            // "007.<name>".
		            quest.name = string.Format("{0:D3}.{1}", index, quest.gameObject.name);
		            quest.SetData(DataContainer<Root>.Data.quests[index], this.gameObject);
					
		            this.widgets.Add(quest.gameObject);
					
					this.completeWidget.Add(quest);
				}
				
				++index;
			}
			
			// Get All is shown active only when there is something to claim.
			if (this.completeWidget.Count > 0) {
				this.onGetAll.SetActive(true);
				this.offGetAll.SetActive(false);
			}else{
				this.onGetAll.SetActive(false);
				this.offGetAll.SetActive(true);
			}
		}
		
		// inProcess
		{
			for (int index = 0; index < DataContainer<Root>.Data.quests.Length; )
			{
				if (DataContainer<Root>.Data.quests[index].updateNumber > SingletonMonoBehaviour<PlannerBuild>.Instance.updateNumber)
				{
					++index;
					continue;
				}
				
				if (DataContainer<Root>.Data.quests[index].record.isClear == false &&
					DataContainer<Root>.Data.quests[index].record.isRecive == false &&
					this.GetSortIndex(DataContainer<Root>.Data.quests[index]) == 2)
                {
		            QuestInProcessWidgetHandler quest = Widget.Create<QuestInProcessWidgetHandler>();
		            quest.transform.parent = this.pageContents.transform;
		            quest.transform.localPosition = origin;
		            origin.y -= widgetInterval;
		            quest.transform.localScale = Vector3.one;
		            quest.name = string.Format("{0:D3}.{1}", index, quest.gameObject.name);
		            quest.SetData(DataContainer<Root>.Data.quests[index], this.gameObject);
		            this.widgets.Add(quest.gameObject);
				}
				
				++index;
			}
			
			for (int index = 0; index < DataContainer<Root>.Data.quests.Length; )
			{
				if (DataContainer<Root>.Data.quests[index].updateNumber > SingletonMonoBehaviour<PlannerBuild>.Instance.updateNumber)
				{
					++index;
					continue;
				}
				
				if (DataContainer<Root>.Data.quests[index].record.isClear == false &&
					DataContainer<Root>.Data.quests[index].record.isRecive == false &&
					this.GetSortIndex(DataContainer<Root>.Data.quests[index]) == 1)
                {
		            QuestNonCompleteWidgetHandler quest = Widget.Create<QuestNonCompleteWidgetHandler>();
		            quest.transform.parent = this.pageContents.transform;
		            quest.transform.localPosition = origin;
		            origin.y -= widgetInterval;
		            quest.transform.localScale = Vector3.one;
		            quest.name = string.Format("{0:D3}.{1}", index, quest.gameObject.name);
		            quest.SetData(DataContainer<Root>.Data.quests[index], this.gameObject);
		            this.widgets.Add(quest.gameObject);
				}
				
				++index;
			}
			
			for (int index = 0; index < DataContainer<Root>.Data.quests.Length; )
			{
				if (DataContainer<Root>.Data.quests[index].updateNumber > SingletonMonoBehaviour<PlannerBuild>.Instance.updateNumber)
				{
					++index;
					continue;
				}
				
				if (DataContainer<Root>.Data.quests[index].record.isClear == false &&
					DataContainer<Root>.Data.quests[index].record.isRecive == false &&
					this.GetSortIndex(DataContainer<Root>.Data.quests[index]) == 0)
                {
		            QuestNonCompleteWidgetHandler quest = Widget.Create<QuestNonCompleteWidgetHandler>();
		            quest.transform.parent = this.pageContents.transform;
		            quest.transform.localPosition = origin;
		            origin.y -= widgetInterval;
		            quest.transform.localScale = Vector3.one;
		            quest.name = string.Format("{0:D3}.{1}", index, quest.gameObject.name);
		            quest.SetData(DataContainer<Root>.Data.quests[index], this.gameObject);
		            this.widgets.Add(quest.gameObject);
				}
				
				++index;
			}
		}
		
		// finish
		{
			for (int index = 0; index < DataContainer<Root>.Data.quests.Length; )
			{
				if (DataContainer<Root>.Data.quests[index].updateNumber > SingletonMonoBehaviour<PlannerBuild>.Instance.updateNumber)
				{
					++index;
					continue;
				}
				
				if (DataContainer<Root>.Data.quests[index].record.isClear &&
					DataContainer<Root>.Data.quests[index].record.isRecive)
                {
		            QuestFinishWidgetHandler quest = Widget.Create<QuestFinishWidgetHandler>();
		            quest.transform.parent = this.pageContents.transform;
		            quest.transform.localPosition = origin;
		            origin.y -= widgetInterval;
		            quest.transform.localScale = Vector3.one;
		            quest.name = string.Format("{0:D3}.{1}", index, quest.gameObject.name);
		            // Finished widgets get no handler object, unlike the other groups.
		            quest.SetData(DataContainer<Root>.Data.quests[index]);
		            this.widgets.Add(quest.gameObject);
				}
				
				++index;
			}
		}

        GameObject body = this.pageContents.gameObject;
        // Bounds start as a point at the content origin and grow to enclose each widget's
        // renderer, so every widget root needs a Renderer.
        Bounds bounds = new Bounds(body.transform.position, Vector3.zero);

		for (int i = 0; i < widgets.Count; i++)
			bounds.Encapsulate(widgets[i].GetComponent<Renderer>().bounds);

        // Adds 1.5 units of scroll length past the last widget.
        this.pageArea.ContentLength = bounds.size.y + 1.5f;
		// Visible length spans from the top mask to the bottom mask: with the mask at y 10 and
		// bottomMask at -12 it is 22.
		this.pageArea.VisibleAreaLength = Mathf.Abs(pos.y) + Mathf.Abs(this.bottomMask.transform.localPosition.y);
		
		if (isNewQuest)
            this.pageArea.Value = 0;
		
        return true;
    }

	/// <summary>
	/// Ranks an unfinished quest for list order: 0 when its desc is "Hidden quest", 2 when the
	/// number before the slash in QuestSuccessRate is nonzero, else 1. "3/10" gives 2, while "0/10"
	/// or a non-number such as "?/10" gives 1.
	/// </summary>
	private int GetSortIndex(Quest quest)
    {
		if (quest.desc.Equals("Hidden quest"))
			return 0;
		
		string success = QuestReporter.QuestSuccessRate(quest);
		
		string[] splitedSuccess = success.Split('/');
		if (splitedSuccess.Length < 1)
			return 1;
		
		int progress = 0;
		if (int.TryParse(splitedSuccess[0],out progress) == false)
			return 1;
        
		return progress == 0 ? 1 : 2;
	}

    private void OnClick_Form_back()
    {
		BMSoundHelper.Play("se_btnclick");
		BlockPopupTransition.PopupAnimation(delegate {
			Scene.ClosePopup("QuestPopup", null);
		});
    }

	private void OnClickGetAll()
	{
        // Does nothing when no completed quest waits to be claimed.
        if (this.completeWidget.Count <= 0)
            return;
		
		BMSoundHelper.Play("se_btnclick");
		// The "all" tag and widget array match what QuestCompletePopupHandler.OnEnterPopup
		// expects.
		object param = new object[]{"all", this.completeWidget.ToArray()};
        Scene.ShowPopup("QuestCompletePopup", param,
        delegate(object obj) {
			this.DoDataExchange();
		});
	}
	
    public void OnClickCompleteQuest(QuestCompleteWidgetHandler quest)
    {
        Debugger.Assert(quest != null, "QuestSceneHandler OnClickQuest");
        BMSoundHelper.Play("se_btnclick");
		// The "self" tag goes with the quest's data, not the widget.
		object param = new object[]{"self", quest.data};
		Scene.ShowPopup("QuestCompletePopup", param,
        delegate(object obj) {
            this.DoDataExchange();
        });
    }

	public void OnClickNonCompleteQuest(QuestNonCompleteWidgetHandler quest)
    {
        Debugger.Assert(quest != null, "QuestSceneHandler OnClickQuest");
        BMSoundHelper.Play("se_btnclick");
		
        Scene.ShowPopup("QuestNonCompletePopup", quest.data, 
        delegate(object isDirect) {
			// True only when the player pressed Go Now; any other close leaves the list as it was,
			// with no rebuild.
			if ((bool)isDirect) {
				
				// Actions are comma separated: "Popup,<name>", "Scene,<scene>" with a package name
				// third for LevelScene, or starting with "GooglePlay".
				string[] splitAction = quest.data.action.Split(',');
				if (splitAction[0].Equals("Popup")) {
					// The tutorial opens after the transition animation and with false as its
					// parameter; other popups open at once.
					if (splitAction[1].Equals("TutorialPopup")) {
						
						BlockPopupTransition.PopupAnimation(delegate {
							Scene.ShowPopup("TutorialPopup", false,
							delegate(object obj) {
								this.DoDataExchange();
	                        });
						});
					}else{
						Scene.ShowPopup(splitAction[1], null,
						delegate(object obj) {
							this.DoDataExchange();
						});
					}
				}else if (splitAction[0].Equals("Scene"))	{
					if (splitAction[1].Equals("LevelScene"))
			        {
						int packageIndex = System.Array.FindIndex(DataContainer<Root>.Data.packages,
                			delegate (Package package) {
                    			return package.name.Equals(splitAction[2].Trim());
                			});
						
						// An unknown package name fails the assertion and then falls back to
						// package 0 instead of indexing with -1.
						Debugger.Assert(packageIndex >= 0, "QuestPopupHandler action is invalid : " + splitAction[0] + "," + splitAction[1] + "," + splitAction[2]);
						
						packageIndex = packageIndex < 0 ? 0 : packageIndex;
						DataContainer<Root>.Data.currentPackage = DataContainer<Root>.Data.packages[packageIndex];
			        }
					
					BlockPopupTransition.PopupAnimation(delegate {
						// Every open popup, this list included, is closed before the scene change.
						while (Scene.IsPopupOpen())
							Scene.ClosePopup(Scene.CurrentPopup().name, null);
						
						// Delay with zero time is set only around this ChangeTo call; Custom with
						// 1 second is put back right after.
						Scene.TransitionName = "Delay";
		                Scene.SceneChangeTime = 0;
		
		                Scene.ChangeTo(splitAction[1], null);

						Scene.TransitionName = "Custom";
		                Scene.SceneChangeTime = 1.0f;
					});
				}else if (splitAction[0].Equals("GooglePlay"))	{
					bool isAndroid = true;
						
					BlockPopupTransition.PopupAnimation(delegate {
						while (Scene.IsPopupOpen())
							Scene.ClosePopup(Scene.CurrentPopup().name, null);

						Scene.TransitionName = "Delay";
						Scene.SceneChangeTime = 0;
						// Returns to IntroScene and then opens GooglePlayPopup there.
						Scene.ChangeTo("IntroScene", null);
						
						Scene.TransitionName = "Custom";
						Scene.SceneChangeTime = 1.0f;
						if(isAndroid)
							Scene.ShowPopup("GooglePlayPopup", null, null);
						
					});
				}
			}
        });
    }

    private void OnEscape()
    {
		BlockPopupTransition.PopupAnimation(delegate {
			Scene.ClosePopup("QuestPopup", null);
		});
    }
}
