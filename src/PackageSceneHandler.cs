/*
 * Runs the package-select screen, which has two horizontal pages. Page 0 lists free packages for
 * the basic or rotate mode chosen by the scene parameter; page 1, built only in basic mode, lists
 * purchasable ones. OnEnterScene destroys the previous widgets, lays out fresh cards from the
 * package data and restores scroll state from static fields, which OnLeaveScene and SetPage keep
 * up to date so positions survive leaving and re-entering. Page changes refresh the arrows,
 * indicators and unlock animations. Tapping a package opens its level scene, or for a locked
 * purchasable one an unlock popup, after which the list is rebuilt.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using PriveLio.Diagnostics;

public class PackageSceneHandler : MonoBehaviour, IGameScene, IScrollLevel, IHandlerBase, IScrollPage
{
    #region Property

	[SerializeField]
	private tk2dCamera cam = null;

	[SerializeField]
	private GameObject curtain = null;

	public GameObject pageContents0 = null;
	public GameObject pageContents1 = null;

	public tk2dUIScrollPage pageX;
	public tk2dUIScrollableArea[] pageArea;
	public tk2dUIItem ScrollAreaXAxis;

	public GameObject topMask;
	public GameObject bottomMask;

	public GameObject arrowRight;
	public GameObject arrowLeft;
	
	public tk2dTextMesh starCount;

	public GameObject bottom;
	public GameObject anchorUpper;
	
	/// <summary>
	/// Cards from both pages; OnEnterScene destroys and empties this list before rebuilding.
	/// </summary>
	private List<PackageWidgetHandler> widgets = new List<PackageWidgetHandler>();
	private List<ComingWidgetHandler> comingWidgets = new List<ComingWidgetHandler>();

    /// <summary>
    /// Base card spacing, passed with the masks to BlockBannerAnchor.GetWidgetInterval to get
    /// widgetInterval.
    /// </summary>
    private float originalwidgetInterval = 4.0f;

    private float widgetInterval = 4.0f;

	public tk2dTextMesh title1 = null;

	public tk2dSprite[] pageIcon = null;

	public GameObject clearCurtain;

	private bool isRotatePackage = false;

	/// <summary>
	/// Last basic-mode page, static so the next visit reopens it.
	/// </summary>
	private static int pageValue = 0;

	/// <summary>
	/// Page last reported by OnChangedPage.
	/// </summary>
	private int currentPage;

    #endregion

    #region IHandlerBase interface
    public void DoDataExchange()
    {
    }

	/// <summary>
	/// Page-0 scroll values for rotate and basic mode, kept apart and static so each mode reopens
	/// where it was left.
	/// </summary>
	private static float rotateYValue;
	
	private static float basicYValue;
    #endregion

    #region Interface for IGameScene
    /// <summary>
    /// param is unboxed to bool, so a caller must pass a bool; null or any other type throws.
    /// </summary>
    public void OnEnterScene(object param)
    {
		if( Scene.IsPopupOpen( "SettingPopup" ) )
		{
			Scene.ClosePopup( "SettingPopup" );
		}

		clearCurtain.SetActive(false);

		isRotatePackage = (bool)param;
		
		foreach( PackageWidgetHandler widget in widgets )
		{
			GameObject.Destroy( widget.gameObject );
		}
		
		widgets.Clear();
		
		foreach( ComingWidgetHandler widget in comingWidgets )
		{
			GameObject.Destroy( widget.gameObject );
		}

		comingWidgets.Clear();

		BlockBannerAnchor.SetBottomPosition( bottomMask, bottom );
		anchorUpper.transform.localPosition = new Vector3( anchorUpper.transform.localPosition.x, BlockBannerAnchor.GetTopPositionY(), anchorUpper.transform.localPosition.z );

        // Spacing must be computed before CreatePackageList places the cards.
        widgetInterval = BlockBannerAnchor.GetWidgetInterval( topMask, bottomMask, originalwidgetInterval );

		SetStarCount();
		CreatePackageList();

		if(isRotatePackage == true)
		{
			arrowRight.SetActive( false );
			arrowLeft.SetActive( false );
			for(int i = 0; i < pageIcon.Length; i++)
			{
				pageIcon[i].gameObject.SetActive( false );
			}
			
			// Rotate mode uses only page 0: horizontal scrolling is turned off and the page is
			// forced to 0.
			pageX.GetComponent<tk2dUIScrollableArea>().enabled = false;
			pageX.ChangePage( 0, false, 0.5f );
			title1.text = "Rotate";
			pageArea[0].Value = rotateYValue;
		}
		else
		{
			// Basic mode also builds the purchasable page and returns to the page saved in
			// pageValue.
			CreateMorePackageList();
			SetUnLockAnimation();
			pageX.GetComponent<tk2dUIScrollableArea>().enabled = true;
			pageX.ChangePage( pageValue, false, 0.5f );
			title1.text = "Basic";
			pageArea[0].Value = basicYValue;
		}

		SetArrow();
		SetPage();

        title1.Commit();

        // 호감도(Having Fun?)
        if (Director.isShowReviewPopup && !DataContainer<Data.Root>.Data.userdata.record.isReviewed)
        {
            StartCoroutine(coHavingFunPopup());
        }
    }

	public void OnLeaveScene()
	{
		// Saves the page-0 scroll value into the static field for the current mode.
		if(isRotatePackage == true)
		{
			rotateYValue = pageArea[0].Value;
		}
		else
		{
			basicYValue = pageArea[0].Value;
		}
	}
	#endregion
	
	#region Action method for IScrollLevel
	public void OnChangedPage( tk2dUIScrollPage scrollPage, GameObject page, int pageIndex )
	{
		Debugger.Assert( scrollPage != null, "PackageSceneHandler OnChangedPage" );
		Debugger.Assert( page != null, "PackageSceneHandler OnChangedPage" );

		SetArrow();
		SetPage();
		SetUnLockAnimation();
		// The refresh calls above read pageX.PageIndex, so currentPage can be set after them.
		currentPage = pageIndex;
		ScrollYCallBack();
    }

	public void OnUpdatePage( tk2dUIScrollPage scrollPage, GameObject page, int pageIndex )
    {
		Debugger.Assert( scrollPage != null, "PackageSceneHandler OnUpdatePage" );
		Debugger.Assert( page != null, "PackageSceneHandler OnUpdatePage" );

		// Clamps the page's scroll value to 0..1; e.g. an overshoot to 1.08 is set back to 1.
		if(pageArea[pageIndex].Value <= 0.0f)
		{
			pageArea[pageIndex].Value = 0.0f;
		}
		else if(pageArea[pageIndex].Value >= 1.0f)
		{
			pageArea[pageIndex].Value = 1.0f;
		}
	}

	public void OnUpdateLevel( tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable )
    {
		Debugger.Assert( scrollPage != null, "PackageSceneHandler OnUpdateLevel" );
		Debugger.Assert( level != null, "PackageSceneHandler OnUpdateLevel" );
        
		// This scene has no level slots, so every one is disabled.
		enable = false;
	}
	#endregion

    #region Helper functions

    /// <summary>
    /// 호감도(Having Fun?)
    /// </summary>
    private IEnumerator coHavingFunPopup()
    {
        // The curtain stays active for two seconds before the popup is queued.
        clearCurtain.SetActive(true);
        yield return new WaitForSeconds(2);
        clearCurtain.SetActive(false);
        
        // The reviewed flag is saved before the popup opens, so the prompt is not queued again
        // even if it is dismissed.
        Director.isShowReviewPopup = false;
        DataContainer<Data.Root>.Data.userdata.record.isReviewed = true;
        DataContainer<Data.Root>.Data.userdata.SaveContext();
        
        Scene.QueuePopup("HavingFunPopup", null, delegate(object rateType)
        {
            // LOVE leads to RatePopup and NOTREALLY to FeedbackPopup; any other result queues
            // nothing.
            if ((RateType)rateType == RateType.LOVE)
            {
                Scene.QueuePopup("RatePopup", null, delegate(object close)
                {
                });
            }
            else if ((RateType)rateType == RateType.NOTREALLY)
            {
                Scene.QueuePopup("FeedbackPopup", null, delegate(object close)
                {
                });
            }
        });
    }

    private bool CreatePackageList()
    {
		Vector3 cardPos = Vector3.zero;
		// Top of the list in scene-local space, taken from topMask; cards start 2 units below it
		// at z -1.
		Vector3 pos = Scene.CurrentScene().transform.InverseTransformPoint( topMask.transform.position );
		cardPos.y = pos.y;
		cardPos.z = -1;

        
        cardPos.y -= 2.0f;

		List<PackageWidgetHandler> loadWidgetList = new List<PackageWidgetHandler>();
        
		for ( int i = 0; i < DataContainer<Data.Root>.Data.packages.Length; i++ )
		{
			// Skips packages for a later update number than this build, daily packages and
			// purchasable ones, then keeps only those that match the current mode.
			if(DataContainer<Data.Root>.Data.packages[i].updateNumber > SingletonMonoBehaviour<PlannerBuild>.Instance.updateNumber)
			{
				continue;
			}

			if(DataContainer<Data.Root>.Data.packages[i].isDaily == true || !string.IsNullOrEmpty(DataContainer<Data.Root>.Data.packages[i].iap))
			{
				continue;
			}

			if( isRotatePackage )
            {
				if(DataContainer<Data.Root>.Data.packages[i].isRotateMode == false)
					continue;
            }
            else
            {
				if(DataContainer<Data.Root>.Data.packages[i].isRotateMode == true)
					continue;
            }

			PackageWidgetHandler widget = Widget.Create<PackageWidgetHandler>();

			widget.transform.parent = pageContents0.transform;
			widget.transform.localPosition = cardPos;
			// Each card sits widgetInterval below the previous one.
			cardPos.y -= widgetInterval;
			
			widget.transform.localScale = Vector3.one;
			// Names start with the zero-padded data index; e.g. index 7 gives "007." followed by
			// the object's name.
			widget.name = string.Format( "{0:D3}.{1}", i, widget.gameObject.name );
            widget.SetData(DataContainer<Data.Root>.Data.packages[i]);
            
			widgets.Add( widget );
			loadWidgetList.Add( widget );
        }
		
		// Bounds start as a zero-size box at the page origin and grow over each card renderer.
		// Their height plus 1.5 units is the scrollable content length, and the visible length is
		// the sum of the absolute heights of topMask and bottomMask.
		Bounds widgetBounds = new Bounds( pageContents0.transform.position, Vector3.zero );
		
		for ( int i = 0; i < loadWidgetList.Count; i++ )
		{
			widgetBounds.Encapsulate( loadWidgetList[i].GetComponent<Renderer>().bounds );
		}
		
		pageArea[0].ContentLength = widgetBounds.size.y + 1.5f;
		pageArea[0].VisibleAreaLength = Mathf.Abs( pos.y ) + Mathf.Abs( bottomMask.transform.localPosition.y );
		
		return true;
    }

	/// <summary>
	/// Builds page 1 the same way, but keeps only non-daily, basic-mode packages that have an iap
	/// value, placing them under pageContents1 and sizing pageArea[1].
	/// </summary>
	private bool CreateMorePackageList()
    {
		Vector3 cardPos = Vector3.zero;
		Vector3 pos = Scene.CurrentScene().transform.InverseTransformPoint( topMask.transform.position );
		cardPos.y = pos.y;
		cardPos.z = -1;
		
		cardPos.y -= 2.0f;
		
		List<PackageWidgetHandler> loadWidgetList = new List<PackageWidgetHandler>();

		for ( int i = 0; i < DataContainer<Data.Root>.Data.packages.Length; i++ )
		{
			if(DataContainer<Data.Root>.Data.packages[i].updateNumber > SingletonMonoBehaviour<PlannerBuild>.Instance.updateNumber)
			{
				continue;
			}
			
			if(DataContainer<Data.Root>.Data.packages[i].isDaily == true || string.IsNullOrEmpty(DataContainer<Data.Root>.Data.packages[i].iap))
			{
				continue;
			}

			if(DataContainer<Data.Root>.Data.packages[i].isRotateMode == true)
			{
				continue;
			}

			PackageWidgetHandler widget = Widget.Create<PackageWidgetHandler>();

            widget.name = string.Format("{0:D3}.{1}", i, widget.gameObject.name);
            widget.transform.parent = pageContents1.transform;
			widget.transform.localPosition = cardPos;
			cardPos.y -= widgetInterval;
			widget.transform.localScale = Vector3.one;

            widget.SetData(DataContainer<Data.Root>.Data.packages[i]);

			widgets.Add( widget );
			loadWidgetList.Add( widget );
        }

		Bounds widgetBounds = new Bounds( pageContents1.transform.position, Vector3.zero );
		
		for ( int i = 0; i < loadWidgetList.Count; i++ )
		{
			widgetBounds.Encapsulate( loadWidgetList[i].GetComponent<Renderer>().bounds );
		}

		pageArea[1].ContentLength = widgetBounds.size.y + 1.5f;
		pageArea[1].VisibleAreaLength = Mathf.Abs( pos.y ) + Mathf.Abs( bottomMask.transform.localPosition.y );

		return true;
    }

	void SetStarCount()
	{
		// Shows the total star count as text.
		starCount.text = string.Empty + DataContainer<Data.Root>.Data.StarCount();
		starCount.Commit();
	}
	#endregion

	#region Local functions
	void OnClick_Form_back()
	{
        BMSoundHelper.Play("se_btnclick");
        Scene.ChangeTo( "IntroScene", null );
    }

	void OnClickRight()
	{
        BMSoundHelper.Play("se_btnclick");
        pageX.GoToNextPage();
	}
	
	void OnClickLeft()
	{
        BMSoundHelper.Play("se_btnclick");
        pageX.GoToPrevPage();
	}

	/// <summary>
	/// With two pages, page 0 shows only the right arrow and any other page only the left one;
	/// rotate mode hides both.
	/// </summary>
	void SetArrow()
	{
		if(isRotatePackage == true)
		{
			arrowRight.SetActive( false );
			arrowLeft.SetActive( false );
			return;
		}

		if(pageX.PageIndex == 0)
		{
			arrowRight.SetActive( true );
			arrowLeft.SetActive( false );
		}
		else
		{
			arrowRight.SetActive( false );
			arrowLeft.SetActive( true );
		}
	}

	/// <summary>
	/// Lights the indicator whose index equals the current page and, in basic mode, records that
	/// page in pageValue.
	/// </summary>
	void SetPage()
	{
		if(isRotatePackage == true)
		{
			for(int i = 0; i < pageIcon.Length; i++)
			{
				pageIcon[i].gameObject.SetActive( false );
			}

			return;
		}
		
		for(int i = 0; i < pageIcon.Length; i++)
		{
			pageIcon[i].gameObject.SetActive( true );
			
			if(pageX.PageIndex == i)
				pageIcon[i].spriteName = "indicator_on";
			else
				pageIcon[i].spriteName = "indicator_off";
		}
		
		if(isRotatePackage == false)
		{
			pageValue = pageX.PageIndex;
		}
	}
	#endregion

	#region Message
	public void OnClick_package( PackageWidgetHandler package )
	{
		Debugger.Assert( package != null && package.data != null, "PackageSceneHandler OnClick_package" );
        BMSoundHelper.Play("se_btnclick");
        // A null package falls back to the first package.
        DataContainer<Data.Root>.Data.currentPackage = ( package == null ) ? DataContainer<Data.Root>.Data.packages[0] : package.data;
        
		// A locked package with an iap value queues the unlock popup and, when it closes, rebuilds
		// the list in the same mode so a new unlock shows. A locked package without one does
		// nothing.
		if( DataContainer<Data.Root>.Data.currentPackage.record.isLocked )
		{
			if(DataContainer<Data.Root>.Data.currentPackage.iap != null)
			{
				Scene.QueuePopup("IapUnLockPackagePopup", null, 
				                 delegate(object isOK)
				                 {
					OnEnterScene( isRotatePackage );
				} );
			}
		}
		else
		{
			// LevelSceneHandler.DoDataExchange reads the currentPackage set above.
			Scene.ChangeTo( "LevelScene", null );
		}
	}

	void OnEscape()
	{
		Scene.ChangeTo( "IntroScene", null );
	}

	void ScrollYCallBack()
	{
		bool isTopUnlimit = true;
		bool isBottomUnlimit = true;
		
		if( pageArea[currentPage].Value < 0.025f )
		{
			isTopUnlimit = false;
		}
		else if( pageArea[currentPage].Value > 0.975f )
		{
			isBottomUnlimit = false;
		}

		if( pageArea[currentPage].ContentLength < pageArea[currentPage].VisibleAreaLength )
		{
			isBottomUnlimit = false;
		}
	}

	void SetUnLockAnimation()
	{
		// Unlock animations run only while page 1 is shown, and then on every card of both pages.
		if( pageX.PageIndex == 1 )
		{
			for (int i = 0; i < widgets.Count; i++) 
			{
				widgets[i].UnLockAnimation();
			}
		}
	}
	#endregion
}
