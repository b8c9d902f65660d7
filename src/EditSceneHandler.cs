/*
 * Runs the level editor: commands raised through EditLevelConditions go to EditGenerator, which
 * changes the named package, then the package is read back from its JSON file and the chosen level
 * is shown. Two views share one position, puzzleCtrl for playing a level and editDrawCtrl for
 * drawing a board, and the isCustom flag, flipped by OnClickEdit, decides which one is active.
 * Handlers are subscribed in OnEnterScene and removed in OnLeaveScene. Most handlers end by
 * reloading the package, picking a level and calling LoadLevel, which draws only while the play
 * view is active.
 */
using System.IO;
using Data;
using System.Xml.Serialization;
using JsonFx.Json;
using UnityEngine;


public class EditSceneHandler : MonoBehaviour, IGameScene {

	[SerializeField] Camera cam = null;
	[SerializeField] GameObject curtain;
	public tk2dTextMesh title;
	public tk2dTextMesh currentTileCount;
	public PuzzleCtrl puzzleCtrl;
	public EditDrawCtrl editDrawCtrl;

	public EditLevelConditions conditions;
	EditGenerator generator = new EditGenerator();
	Data.Package editPackage;
	/// <summary>
	/// The level currently shown; it is null until the first load, and InitMapInfo falls back to a
	/// 9 by 6 board in that case.
	/// </summary>
	Data.Level level;

	[Space(10)] public GameObject rotateObj;
	[Space(10)] public GameObject doubleObj;
	[Space(10)] public GameObject fakeObj;
	[Space(10)] public tk2dTextMesh blockCount;

	[Space(20)] public GameObject topDown;
	[Space(20)] public GameObject bottom;
	[Space(20)] public GameObject bottomUp;
	[Space(20)] public GameObject bottomDown;
	[Space(20)] public GameObject btnBottom;

	float time = 0.0f;

	/// <summary>
	/// True while the drawing view is shown; since OnClickEdit flips it, handlers set it to the
	/// opposite of the view they want just before calling OnClickEdit.
	/// </summary>
	bool isCustom = false;
	public GameObject customCheck;
	bool isSolution = false;

	void Update()
	{
		
	}

	void LoadPackage(string packageName)
	{
		string strJson = null;
		Data.Level[] levels;

		try
		{
			// A missing package file gives an empty level list instead of an error, so a package
			// name with no saved file loads as empty; other read or parse errors still propagate.
			strJson = JsonFileSystem.Read( packageName + "_package");
			levels = JsonReader.Deserialize<Data.Level[]>(strJson);
		}
		catch(FileNotFoundException e)
		{
			Debug.Log(e);
			levels = new Data.Level[] {};
		}

		editPackage = new Data.Package();
		editPackage.levels = levels;

		// Renumbers levels by array position so num matches the index used for lookups and the
		// title can show num + 1.
		for(int i = 0; i < editPackage.levels.Length; i++)
		{
			editPackage.levels[i].num = i;
		}

		conditions.levelLength = editPackage.levels.Length;
	}

	/// <summary>
	/// Datas the exchange.
	/// </summary>
	public void DoDataExchange()
	{
		
	}

	/// <summary>
	/// Raises the enter scene event.
	/// </summary>
	/// <param name="param">Parameter.</param>
	public void OnEnterScene(object param)
	{
		conditions.OnGeneratorLevel += OnClickGenerator;
		conditions.OnAddGeneratorLevel += OnClickAddGenerator;
		conditions.OnUpdateLevel += OnClickUpdate;
		conditions.OnLevelLoad += OnClickLoad;
		conditions.OnChangeLevel += OnClickChange;
		conditions.OnDeleteLevel += OnClickDelete;
		conditions.OnRandomGeneratorLevel += OnClickRandomGeneratorLevel;
		conditions.OnRandomAddGeneratorLevel += OnClickRandomAddGeneratorLevel;
		conditions.OnRandomUpdateLevel += OnClickRandomUpdateLevel;
		conditions.OnLoadLevelDraw += OnClickLoadLevelDraw;
		conditions.OnLoadRandomDraw += OnClickLoadRandomDraw;
		conditions.OnShuppleIndex += OnClickShuppleIndex;
		conditions.OnOverlapCheck += OnClickOverlap;
		conditions.OnPackageOverlapBlockCheck += OnClickPackageOverlapBlock;
		conditions.OnPorting += OnClickPorting;

		editDrawCtrl.onUpdateTileCount += OnUpdateTileCount;

		InitMapInfo ();

		// Flipping here and again inside OnClickEdit leaves isCustom at its starting value of
		// false, so the scene opens in the play view with the drawing view hidden.
		isCustom = !isCustom;
		OnClickEdit ();
	}

	/// <summary>
	/// Raises the leave scene event.
	/// </summary>
	public void OnLeaveScene()
	{
		conditions.OnGeneratorLevel -= OnClickGenerator;
		conditions.OnAddGeneratorLevel -= OnClickAddGenerator;
		conditions.OnAddGeneratorLevel -= OnClickAddGenerator;
		conditions.OnLevelLoad -= OnClickLoad;
		conditions.OnChangeLevel -= OnClickChange;
		conditions.OnDeleteLevel -= OnClickDelete;
		conditions.OnUpdateLevel -= OnClickUpdate;
		conditions.OnRandomGeneratorLevel -= OnClickRandomGeneratorLevel;
		conditions.OnRandomAddGeneratorLevel -= OnClickRandomAddGeneratorLevel;
		conditions.OnRandomUpdateLevel -= OnClickRandomUpdateLevel;
		conditions.OnLoadLevelDraw -= OnClickLoadLevelDraw;
		conditions.OnLoadRandomDraw -= OnClickLoadRandomDraw;
		conditions.OnShuppleIndex -= OnClickShuppleIndex;
		conditions.OnOverlapCheck -= OnClickOverlap;
		conditions.OnPackageOverlapBlockCheck -= OnClickPackageOverlapBlock;
		conditions.OnPorting -= OnClickPorting;

		editDrawCtrl.onUpdateTileCount -= OnUpdateTileCount;
	}

	#region On Event
	
	



	void ClickBoardInfo()
	{
		Debug.Log("ClickBoardInfo");
		editDrawCtrl.GetBoard();
		editDrawCtrl.DebugBoard();
	}

	void OnEscape()
	{
		Scene.ChangeTo("IntroScene", null);
	}

	void LoadLevel()
	{
		if (!puzzleCtrl.gameObject.activeSelf) return;

		// InitMapInfo runs before puzzleCtrl.LoadLevel so the shared board width and height
		// already match the new level.
		InitMapInfo ();

		puzzleCtrl.LoadLevel(level, false, level.isRotate);
		title.text = "Level - " + (level.num + 1);
		title.Commit ();

		rotateObj.SetActive(level.isRotate);
		doubleObj.SetActive(level.isDouble);
		fakeObj.SetActive(level.isFake);
		blockCount.text = "block : " + level.blockcount;

		// Reset per level so the next Solution call turns the solution on.
		isSolution = false;
	}

	void InitMapInfo()
	{		
		// Board size comes from the current level, or 9 wide and 6 high before any level is
		// loaded.
		BlocksCoordinate.coordinate.coordinate.width = level == null ? 9 : level.width;
		BlocksCoordinate.coordinate.coordinate.height = level == null ? 6 : level.height;

		float bannerHeight = BlockBannerAnchor.GetBannerPositionY ();
		btnBottom.transform.localPosition = new Vector3 (btnBottom.transform.localPosition.x, bannerHeight, btnBottom.transform.localPosition.z);
		bottom.transform.localPosition = new Vector3 (bottom.transform.localPosition.x, bottomDown.transform.parent.localPosition.y + bottomDown.transform.localPosition.y, bottom.transform.localPosition.z);

		// The puzzle is centred between topDown's y and bottomUp's y taken in its parent's space;
		// for example topDown at 400 and bottomUp at 50 inside a parent at -300 gives (400 +
		// (-250)) / 2 = 75.
		float puzzleCtrlPosY = (topDown.transform.localPosition.y + bottomUp.transform.parent.localPosition.y + bottomUp.transform.localPosition.y) / 2;
		puzzleCtrl.transform.localPosition = new Vector3 (puzzleCtrl.transform.localPosition.x, puzzleCtrlPosY, puzzleCtrl.transform.localPosition.z);
		// The drawing view copies this position so both views overlap exactly.
		editDrawCtrl.transform.localPosition = puzzleCtrl.transform.localPosition;
	}

	void Hint()
	{
		puzzleCtrl.UseHint();
	}

	void Solution()
	{
		isSolution = !isSolution;
		puzzleCtrl.Solution (isSolution);
	}
	
	void Reflash()
	{
		LoadLevel();
	}

	void ReSet()
	{
		editDrawCtrl.ReSet();
	}

	void OnClickGenerator( int index) 
	{
		int[][] board = null;

		// The Inspector's isCustom flag forces a drawn board; otherwise the current view decides,
		// so generating while the drawing view is open also uses the drawn board.
		isCustom = conditions.isCustom ? true : isCustom;

		if (isCustom)
		{
			board = editDrawCtrl.GetBoard();
		}			

		// This call passes false and -1, while the add handler passes false with index - 1 and the
		// update handler passes true with index - 1.
		generator.GeneratorLevel(conditions.packageName,
			conditions.levelCount,
			conditions.widthMin,
			conditions.widthMax,
			conditions.heightMin,
			conditions.heightMax,
			conditions.minBlockTile,
			conditions.maxBlockTile,
			conditions.blockCount,
			conditions.overlapBlockCount,
			conditions.isDouble,
			conditions.isRotate,
			conditions.isFake, conditions.fakeCount,
			isCustom, board,
			editDrawCtrl.IsReverse(),
			false,
			-1);

		LoadPackage(conditions.packageName);

		// Here index is used as a zero-based position, unlike the add and update handlers, which
		// subtract one.
		level = editPackage.levels[index];

		// Setting true lets OnClickEdit flip it to false and show the play view; this must come
		// before LoadLevel, which does nothing while puzzleCtrl is inactive.
		isCustom = true;
		OnClickEdit();
		LoadLevel ();
	}

	void OnClickAddGenerator( int index) 
	{
		int[][] board = null;

		isCustom = conditions.isCustom ? true : isCustom;

		if (isCustom)
		{
			board = editDrawCtrl.GetBoard();
		}

		generator.GeneratorLevel(conditions.packageName, conditions.levelCount,
			conditions.widthMin, conditions.widthMax,
			conditions.heightMin, conditions.heightMax,
			conditions.minBlockTile, conditions.maxBlockTile, conditions.blockCount,
			conditions.overlapBlockCount,  conditions.isDouble, conditions.isRotate,
			conditions.isFake, conditions.fakeCount,
			isCustom, board,
			editDrawCtrl.IsReverse(), false, index - 1);

		LoadPackage(conditions.packageName);

		level = editPackage.levels[index-1];

		isCustom = true;
		OnClickEdit();
		LoadLevel ();
	}

	void OnClickUpdate( int index)
	{
		int[][] board = null;

		isCustom = conditions.isCustom ? true : isCustom;

		if (isCustom)
		{
			board = editDrawCtrl.GetBoard();
		}

		generator.GeneratorLevel(conditions.packageName,
			conditions.levelCount,
			conditions.widthMin, conditions.widthMax,
			conditions.heightMin, conditions.heightMax,
			conditions.minBlockTile, conditions.maxBlockTile, conditions.blockCount,
			conditions.overlapBlockCount, conditions.isDouble, conditions.isRotate,
			conditions.isFake, conditions.fakeCount,
			isCustom, board,
			editDrawCtrl.IsReverse(), true, index - 1 );

		LoadPackage(conditions.packageName);

		level = editPackage.levels[index-1];

		isCustom = true;
		OnClickEdit();
		LoadLevel ();
	}

	void OnClickRandomGeneratorLevel( int index) 
	{
		// Random generation takes no size ranges and no drawn board, and the handler always ends
		// in the play view.
		generator.RandomGeneratorLevel(conditions.packageName, 
			conditions.levelCount, 
			conditions.minBlockTile,
			conditions.maxBlockTile,
			conditions.blockCount,
			conditions.isFake, conditions.fakeCount, conditions.overlapBlockCount,
			false,  -1 );

		LoadPackage(conditions.packageName);

		level = editPackage.levels[index];

		isCustom = true;
		OnClickEdit();
		LoadLevel ();
	}

	void OnClickRandomAddGeneratorLevel( int index)
	{
		generator.RandomGeneratorLevel(conditions.packageName,
			conditions.levelCount, 
			conditions.minBlockTile,
			conditions.maxBlockTile,
			conditions.blockCount,
			conditions.isFake, conditions.fakeCount, conditions.overlapBlockCount,
			false,  index-1 );

		LoadPackage(conditions.packageName);

		level = editPackage.levels[index-1];

		isCustom = true;
		OnClickEdit();
		LoadLevel ();
	}

	void OnClickRandomUpdateLevel( int index)
	{
		generator.RandomGeneratorLevel(conditions.packageName,
			conditions.levelCount, 
			conditions.minBlockTile,
			conditions.maxBlockTile,
			conditions.blockCount,
			conditions.isFake, conditions.fakeCount, conditions.overlapBlockCount,
			true,  index-1 );

		LoadPackage(conditions.packageName);

		level = editPackage.levels[index-1];

		isCustom = true;
		OnClickEdit();
		LoadLevel ();
	}

	void OnClickLoadLevelDraw( int index ) {
		LoadPackage(conditions.packageName);
		// This local shadows the field; the field itself is set further down through this.level.
		Data.Level level = editPackage.levels[index - 1];
		conditions.blockCount = level.blockcount;
		conditions.isFake = level.isFake;
		if (conditions.isFake)
		{
			// The fake count is the level's first dimension minus the real blocks, e.g. 8 rows
			// with blockcount 6 gives fakeCount 2.
			conditions.fakeCount = level.level.GetLength(0) - conditions.blockCount;
		}
		editDrawCtrl.LoadLevelDraw(level);
		this.level = editPackage.levels[index - 1];

		// The first OnClickEdit switches to the play view so LoadLevel can draw the level there,
		// then the second switches to the drawing view that now holds the loaded board.
		isCustom = true;
		OnClickEdit();
		LoadLevel ();
		OnClickEdit();
	}

	void OnClickLoadRandomDraw()
	{
		editDrawCtrl.SetRandomBoard(conditions.minBlockTile, conditions.maxBlockTile, conditions.blockCount);
	}

	void OnClickLoad( int index) {
		LoadPackage(conditions.packageName);
		// A number past the end is ignored, e.g. 5 with four levels gives 4 >= 4 and returns.
		if (index - 1 >= editPackage.levels.Length) return;

		this.level = editPackage.levels[index-1];
		LoadLevel ();
	}

	void OnClickChange( int index1, int index2) {

		// Numbers from the conditions are one-based and converted before the swap; afterwards the
		// level now at the first position is shown.
		generator.ChangeLevel(conditions.packageName, index1 - 1, index2 - 1);
		LoadPackage(conditions.packageName);

		this.level = editPackage.levels[index1-1];
		LoadLevel ();
	}

	void OnClickDelete( int index) {

		generator.Delete(conditions.packageName, index - 1);
		LoadPackage(conditions.packageName);
		// If deletion left the package empty, nothing is drawn and the previous level stays in the
		// field.
		if (editPackage.levels.Length == 0) return;
		// When the deleted level was the last one, the new last level is shown instead; with five
		// levels, deleting 5 leaves four, and 3 < 4 picks levels[3].
		if (editPackage.levels.Length - 1 < index - 1)
		{
			this.level = editPackage.levels[index-2];
		}
		else
		{
			this.level = editPackage.levels[index-1];
		}

		LoadLevel ();
	}

	void OnClickShuppleIndex(int index) {
		generator.ShuppleIndex(conditions.packageName, index - 1);
		LoadPackage(conditions.packageName);

		this.level = editPackage.levels[index-1];
		LoadLevel ();
	}

	void OnClickOverlap() {
		generator.Overlap(conditions.packageName);
	}

	void OnClickPackageOverlapBlock() {
		generator.PackageOverlapBlock(conditions.packageName, conditions.overlapBlockCount);
	}

	void OnClickEdit() {
		isCustom = !isCustom;
		// Exactly one of the two views is active at a time, and customCheck is shown only in
		// drawing mode.
		customCheck.SetActive(isCustom);
		puzzleCtrl.gameObject.SetActive(!isCustom);
		editDrawCtrl.gameObject.SetActive(isCustom);
	}

	void OnClickPorting()
	{
		generator.Porting(conditions.portingPackage, conditions.porting);
	}

	void OnUpdateTileCount(string tileCount)
	{
		// Commit pushes the new text to the displayed text mesh; without it the change is not
		// drawn.
		currentTileCount.text = tileCount;
		currentTileCount.Commit();
	}
	#endregion
}
