/*
 * Drives the tutorial popup through numbered pages: 0 is the intro, 1 and 2 are hand-built
 * puzzles, 3 is the clear popup, and any higher page closes the tutorial. OnClearPopup raises page
 * by one and calls SetView. The Play button, a cleared puzzle and the clear popup's close callback
 * all go through OnClearPopup. While the popup is open, it listens for puzzle clears, sets the
 * board size for the tutorial and hides the top overlay. OnLeavePopup undoes all three.
 */
using SeltaVex;
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class TutorialPopupHandler : MonoBehaviour, IPopupWnd {
	[SerializeField] private tk2dCamera cam = null;
	[SerializeField] private GameObject curtain = null;
	
	public GameObject page0 = null;
	public GameObject page1 = null;
	public tk2dTextMesh desc = null;
	public PuzzleCtrl puzzleCtrl = null;
	public GameObject skip = null;
	public GameObject bottom = null;
	public GameObject bottomUp = null;
	public GameObject bottomDown = null;
	public GameObject initPoint = null;
	
	Data.Level level1;
	Data.Level level2;
	int page = 0;
	
	public void DoDataExchange () {
	}
	
	public void OnEnterPopup (object param) {
		puzzleCtrl.onPuzzleClear += OnClear;
		
		// true starts at the intro page, and false jumps straight to the first puzzle.
		page = (bool)param ? 0 : 1;
		
		SetLevel();
		
		SetView();
		
		Director.Instance.TopOverlayEnable(false);
	}
	
	public void OnLeavePopup () {
		puzzleCtrl.onPuzzleClear -= OnClear;
		
		// With no current level, the board size keeps the tutorial's values.
		if(DataContainer<Data.Root>.Data.currentLevel != null)
		{
			BlocksCoordinate.coordinate.coordinate.width = DataContainer<Data.Root>.Data.currentLevel.width;
			BlocksCoordinate.coordinate.coordinate.height = DataContainer<Data.Root>.Data.currentLevel.height;
		}
		
		Director.Instance.TopOverlayEnable(true);
	}
	
	void SetLevel () {
		// level1 is 3 wide and 2 high with one block. level2 is 4 wide and 2 high, with two
		// blocks, isReverse set, and three rows in both level and index.
		level1 = new Data.Level();
		level1.height = 2; 
    	level1.width = 3;
		level1.blockcount = 1;
		level1.num = 0;
    	level1.level = new byte[1][];
		level1.level[0] = new byte[] {1,0,2,4};
		level1.index = new byte[1];
		
		level2 = new Data.Level();
		level2.height = 2; 
		level2.width = 4;
		level2.blockcount = 2;
		level2.isReverse = true;
		level2.num = 0;
		level2.level = new byte[3][];
		level2.level[0] = new byte[] {0,1,3,4};
		level2.level[1] = new byte[] {2,5};
		level2.level[2] = new byte[] {0,1,2};
		level2.index = new byte[] {2,1,0};
	}
	
	void InitMapInfo () {
		// Sets the board size from level1. The bottom bar is aligned to the banner's Y position,
		// and the puzzle is placed at y 1.
		BlocksCoordinate.coordinate.coordinate.width = level1.width;
		BlocksCoordinate.coordinate.coordinate.height = level1.height;
		
		float posY = BlockBannerAnchor.GetBannerPositionY();
		bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, posY, bottom.transform.localPosition.z);
		puzzleCtrl.transform.localPosition = new Vector3(puzzleCtrl.transform.localPosition.x, 1f, puzzleCtrl.transform.localPosition.z);
	}
	
	void OnClear (int move) {
		// The curtain blocks Skip while the clear animation plays; SetView hides it again on the
		// next page.
		curtain.SetActive(true);
		StartCoroutine( coClearPopupOpen() );
		
		puzzleCtrl.ClearAnimation();
	}
	
	IEnumerator coClearPopupOpen () {
		// The returned time is how long to wait before the second clear animation.
		float clearTime = puzzleCtrl.ClearAnimation();
		
		yield return new WaitForSeconds(clearTime);
		
		puzzleCtrl.ClearAnimation2();
		
		yield return new WaitForSeconds(1f);
		
		OnClearPopup();
	}
	
	void OnClearPopup() {
		page++;
		SetView();
	}
	
	void SetView () {
		curtain.SetActive(false);
		page0.SetActive(false);
		page1.SetActive(false);
		
		if(page == 0)
		{
			page0.SetActive(true);
		}
		else if(page == 1)
		{
			page1.SetActive(true);
			desc.text = "Move block to\nfill up the board.";
			desc.Commit();
			
			InitMapInfo();
			puzzleCtrl.LoadLevel(level1, true, false, false);
		}
		else if(page == 2)
		{
			page1.SetActive(true);
			desc.text = "This Level has fake.\nBeware of the tricks of the\nextra blocks!";
			desc.Commit();
			
			InitMapInfo();
			puzzleCtrl.LoadLevel(level2, true, false, false);
		}
		else if(page == 3)
		{
			// Closing the clear popup calls OnClearPopup, which moves to page 4 and into the
			// closing branch below.
			Scene.ShowPopup("TutorialClearPopup", null, (ok) => { OnClearPopup(); });
		}
		else
		{
			// Only this path, the end of the tutorial, reports completion to QuestReporter. Skip
			// closes without reporting.
			BlockPopupTransition.PopupAnimation(() => {
				QuestReporter.Tutorial();
				Scene.ClosePopup("TutorialPopup");
			});
		}
	}
	
	void OnClickPlay () {
		BMSoundHelper.Play("se_btnclick");
		OnClearPopup();
	}
	
	void OnClickSkip () {
		// Ignored while the curtain is up during a clear.
		if(curtain.activeSelf) {
			return;
		}
		BMSoundHelper.Play("se_btnclick");
		BlockPopupTransition.PopupAnimation(() => {
			Scene.ClosePopup("TutorialPopup");
		});
	}
}
