/*
 * Runs the level-select screen for the current package. DoDataExchange picks the package (the
 * first one if none is set), makes sure its first level is unlocked, sizes the pager at twenty
 * levels per page and restores the saved page. The pager then calls OnUpdateLevel to fill or hide
 * each level widget. Choosing an unlocked stage stores it as the current level and opens the play
 * scene. Back and escape return to the package scene, passing the package's rotate flag, which
 * that scene unboxes as its rotate mode.
 */
using UnityEngine;

using PriveLio;
using PriveLio.Diagnostics;

/// <summary>
/// 메인페이지에 Scene을 담당하는 핸들러. ScrollablePage 을 참고하여 Level Widget에 데이터를 설정하고, 이벤트헨들러를 사용해서 메세지를 주고 받습니다.
/// 스테이지를 선택하여 메인 페이지에서 플레이 페이지로 전환할수 있도록 명령어를 클래스 내부에서 구현합니다.
/// </summary>
/// <remarks>
/// <para> BackButton에 대한 기능을 포함합니다. 또한 Data의 Level을 불러와 준비된 Wiget에 설정합니다. </para>
/// </remarks>
public class LevelSceneHandler : MonoBehaviour, IGameScene, IScrollLevel, IHandlerBase, IScrollPage
{
	#region Property
	[SerializeField]
	private tk2dCamera cam = null;

	[SerializeField]
	private GameObject curtain = null;
	
	public tk2dTextMesh title = null;
	
	public tk2dUIScrollPage pager = null;

	public tk2dUIScrollableArea scrollableArea = null;

	public GameObject bottom = null;

	public const int width = 4;
	public const int height = 5;
	/// <summary>
	/// Levels per page: 4 × 5 = 20.
	/// </summary>
	public const int group = width * height;

	#endregion


	#region Action method for IScrollLevel
	public void OnChangedPage( tk2dUIScrollPage scrollPage, GameObject page, int pageIndex )
	{
		Debugger.Assert( scrollPage != null, "LevelSceneHandler OnChangedPage" );
		Debugger.Assert( page != null, "LevelSceneHandler OnChangedPage" );
	}

	public void OnUpdatePage( tk2dUIScrollPage scrollPage, GameObject page, int pageIndex )
	{
		Debugger.Assert( scrollPage != null, "LevelSceneHandler OnUpdatePage" );
		Debugger.Assert( page != null, "LevelSceneHandler OnUpdatePage" );
	}

	public void OnUpdateLevel( tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable )
	{
		Debugger.Assert( scrollPage != null, "LevelSceneHandler OnUpdateLevel" );
		Debugger.Assert( level != null, "LevelSceneHandler OnUpdateLevel" );

		// Slots past the last level are disabled instead of filled.
		if( levelIndex >= DataContainer<Data.Root>.Data.currentPackage.levels.Length )
		{
			enable = false;
		}
		else
		{
			enable = true;
		
			LevelWidgetHandler handler = level.GetComponent<LevelWidgetHandler>();
			handler.SetData( DataContainer<Data.Root>.Data.currentPackage.levels[ levelIndex ] );
		}
	}
	#endregion

	#region IHandlerBase interface
	public void DoDataExchange()
	{
		if(DataContainer<Data.Root>.Data.currentPackage == null)
		{
			DataContainer<Data.Root>.Data.currentPackage = DataContainer<Data.Root>.Data.packages[0];
		}

		// Unlocks and saves level 0 of the package so the first stage can always be entered.
		if(DataContainer<Data.Root>.Data.currentPackage.levels[0].record.locked)
		{
			DataContainer<Data.Root>.Data.currentPackage.levels[0].record.locked = false;
			DataContainer<Data.Root>.Data.currentPackage.levels[0].SaveContext();
		}

		Data.Package package = DataContainer<Data.Root>.Data.currentPackage;
		// Ceiling division: 45 levels give 2 full pages plus 1 for the remaining 5, so 3 pages in
		// all, while 40 levels give exactly 2.
		int pageCount = DataContainer<Data.Root>.Data.currentPackage.levels.Length % group == 0 ?
				DataContainer<Data.Root>.Data.currentPackage.levels.Length / group : (DataContainer<Data.Root>.Data.currentPackage.levels.Length / group) + 1;

		pager.PageCount = pageCount;
		// Opens on the page stored in the package record.
		pager.ChangePage( package.record.page, false, 0.5f );
		
		title.text = DataContainer<Data.Root>.Data.currentPackage.display;
		title.Commit();
	}
	#endregion

	#region Interface for IGameScene
	public void OnEnterScene( object param )
	{
		SetBottomPosition();
	}
	
	public void OnLeaveScene()
	{
	}
	#endregion

	#region Local functions
	void OnClick_Form_AnchorTC_ScrollableArea_Horizontal()
	{
		
	}

	void OnClick_Form_back()
	{
        BMSoundHelper.Play("se_btnclick");
		Debugger.Assert( DataContainer<Data.Root>.Data.currentPackage != null, "currentPackage : null" );
		// A null package falls back to the basic-mode package list; otherwise isRotateMode decides
		// which list PackageSceneHandler.OnEnterScene rebuilds.
		if( DataContainer<Data.Root>.Data.currentPackage == null)
		{
			Scene.ChangeTo( "PackageScene", false );
		}
		else if( DataContainer<Data.Root>.Data.currentPackage.isRotateMode )
		{
			Scene.ChangeTo( "PackageScene", true );
		}
		else
		{
			Scene.ChangeTo( "PackageScene", false );
		}
	}

	void OnClickQuest()
	{
      
        // 퀘스트 버튼 효과음
        BMSoundHelper.Play("se_btnclick");

        // The popup opens only once the transition animation calls back.
        BlockPopupTransition.PopupAnimation(delegate{
             
            Scene.ShowPopup("QuestPopup", null);
        });
	}

	void SetBottomPosition()
	{
		// Aligns the bottom bar with the banner's vertical position.
		float posY = BlockBannerAnchor.GetBannerPositionY();
		bottom.transform.localPosition = new Vector3( bottom.transform.localPosition.x, posY, bottom.transform.localPosition.z );
	}
    #endregion

	#region Message
	public void OnClick_stage( LevelWidgetHandler handler )
	{
		Debugger.Assert( handler != null, "LevelSceneHandler OnClick_stage" );
		
		// With cheats on, locked stages can be entered too.
		if( Profile.IsEnableCheat == false )
		{
			if( handler.data.record.locked )
			{
				return;
			}
		}
        BMSoundHelper.Play("se_btnclick");

		DataContainer<Data.Root>.Data.currentLevel = handler.data;

        Scene.ChangeTo( "PlayScene", null );
	}

	void OnEscape()
	{
		// Same routing as the back button, without the click sound.
		if( DataContainer<Data.Root>.Data.currentPackage.isRotateMode )
		{
			Scene.ChangeTo( "PackageScene", true );
		}
		else
		{
			Scene.ChangeTo( "PackageScene", false );
		}
	}
	#endregion
}
