/*
 * Runs one triangle-grid piece puzzle. LoadLevel builds the board cells and obstacles, then gives
 * every piece parallel roots: the draggable piece, a snap shadow, a tray copy that marks its home
 * slot and, for the first blockcount pieces, a hint copy. It then packs the pieces into a tray
 * grid under initPoint. While the component is enabled, InputManager mouse events pick the piece
 * nearest the pointer and drag it with clickObject, snapping a shadow to valid board points. On
 * release the piece either lands on boardInfos or tweens back to its tray copy. Board cells start
 * with index -1, and IsCleared reports success once none is negative.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using PriveLio.Diagnostics;
using Holoville.HOTween;

using Point = blocktrianglepuzzletangram.Point;

public class PuzzleCtrl : MonoBehaviour
{
	/// <summary>
	/// Consulted only at the start of OnMouseDown: when set and returning true, the press is
	/// ignored and no piece is picked; drag and release handlers never call it.
	/// </summary>
	public delegate bool OnInputCancle();
	public OnInputCancle inputCancle;
	/// <summary>
	/// Receives moveCount after each counted release, except a rotate-mode tap that rotated the
	/// piece instead of moving it.
	/// </summary>
	public Action<int> onMouseCount;
	/// <summary>
	/// Invoked with moveCount right after a placement that leaves no board cell with a negative
	/// index.
	/// </summary>
	public Action<int> onPuzzleClear;

	// Widget Holder
	#region Widget Holder
	public Camera viewCamera;
	/// <summary>
	/// Parent of all board and obstacle cells; their positions from PuzzleToWorld are local to it.
	/// </summary>
	public GameObject boardBg;
	/// <summary>
	/// Drag carrier: the lifted piece is parented to it and it follows the pointer, so the piece
	/// keeps its grab offset while dragging.
	/// </summary>
	public GameObject clickObject;
	/// <summary>
	/// Origin of the tray grid; GeneratePixBlock resets and recentres it, and Rotate snaps cells in
	/// its local frame.
	/// </summary>
	public GameObject initPoint;
	/// <summary>
	/// Pooled by position in the walk order: entries are reused across loads, new ones are created
	/// only when the level needs more, and extras are destroyed by ClearBoardWidget.
	/// </summary>
	List<BoardWidgetHandler> boardWidgets = new List<BoardWidgetHandler>();
	List<BoardWidgetHandler> initBoardWidgets = new List<BoardWidgetHandler>();
	List<HinderWidgetHandler> hinderWidgets = new List<HinderWidgetHandler>();

	/// <summary>
	/// These three lists grow and shrink together, so index i in each refers to the same piece as
	/// currentlevel.level[i].
	/// </summary>
	List<BoxRootWidgetHandler> boxRootWidgets = new List<BoxRootWidgetHandler>();
	/// <summary>
	/// Holds at most blockcount entries, one per piece that also makes up the board, so its index
	/// matches the other root lists only below blockcount.
	/// </summary>
	List<BoxRootWidgetHandler> boxHintRootWidgets = new List<BoxRootWidgetHandler>();
	List<BoxRootWidgetHandler> boxShadowRootWidgets = new List<BoxRootWidgetHandler>();
	List<BoxRootWidgetHandler> boxInitRootWidgets = new List<BoxRootWidgetHandler>();
	
	/// <summary>
	/// One entry per board cell, in the order GenerateBoard walks the pieces; UseHint,
	/// StartTutorial and IsCleared read the index field as the occupying piece.
	/// </summary>
	List<BoardInfo> boardInfos = new List<BoardInfo>();
	/// <summary>
	/// Tray grid of width times height cells, filled column by column; PixBlockPosition tests
	/// against it and SetInitValidPosition marks the slots a packed piece takes.
	/// </summary>
	List<BoardInfo> initInfos = new List<BoardInfo>();
	public List<BoardInfo> BoardInfos { get { return boardInfos; } }
    /// <summary>
    /// Used only by IsVaildInitPosition to pack the pieces on a scratch grid before any widget is
    /// moved.
    /// </summary>
    private CheckVaildInitPosition vaildInitPosition = new CheckVaildInitPosition();
	#endregion

	// Input Variable
	#region Input VAriable
	Vector3 downPos;
	public bool isEdit = false;
	/// <summary>
	/// Horizontal limits for cell centres after a rotation; LoadLevel overwrites both from the tray
	/// cell width.
	/// </summary>
	float leftX = -6.66f;
	float rightX = 6.66f;

    /// <summary>
    /// Temporary pivot: Rotate parents the three roots to it, turns it, then detaches them and sets
    /// it back to zero rotation.
    /// </summary>
    public GameObject rotatePosition;
    public GameObject topPosition;
    public GameObject bottomPosition;

    /// <summary>
    /// Vertical limits for cell centres after a rotation, derived in LoadLevel from the two marker
    /// objects.
    /// </summary>
    private float topY;
    private float bottomY;

    public GameObject finger;
    /// <summary>
    /// While active, all three input handlers return at once, in tutorial mode or not.
    /// </summary>
    public GameObject curtain;
	
	bool isTutorial = false;

	/// <summary>
	/// State of the piece being handled, carried from press through drag to release; Rotate needs
	/// the three roots set before it runs.
	/// </summary>
	BoxWidgetHandler currentBox = null;
	BoxRootWidgetHandler currentRoot = null;
	BoxRootWidgetHandler currentShadowRoot = null;
	BoxRootWidgetHandler currentInitRoot = null;
	
	/// <summary>
	/// Called after every release that passes the input guards, whether the piece lands or goes
	/// back to the tray.
	/// </summary>
	public Action onChangeBoard = null;

    /// <summary>
    /// Set on a press of an unplaced piece in rotate mode; a drag past 100 screen units clears it
    /// and lifts the piece, and if it is still set on release the press counts as a tap that
    /// rotates.
    /// </summary>
    bool isRotate = false;
		
	/// <summary>
	/// Last board point where the held piece fit during this drag; null means no snap, and on
	/// release it decides between landing and returning.
	/// </summary>
	Point? lastFixedShadowPoint;
	
    bool isRotateMode = false;
	
	#endregion

	// Board Data
	Data.Level currentlevel = null;

	/// <summary>
	/// Reset to zero only by a non-reply LoadLevel, so a reply keeps counting moves.
	/// </summary>
	int moveCount = 0;

	/// <summary>
	/// Subscribes only while enabled, and OnDisable removes the same handlers, so a disabled
	/// controller gets no input.
	/// </summary>
	void OnEnable() {
		InputManager.onMouseDown += OnMouseDown;
		InputManager.onMouseDrag += OnMouseDrag;
		InputManager.onMouseUp += OnMouseUp;
	}

	void OnDisable() {
		InputManager.onMouseDown -= OnMouseDown;
		InputManager.onMouseDrag -= OnMouseDrag;
		InputManager.onMouseUp -= OnMouseUp;
	}

   

    /// <summary>
    /// Builds a level in a fixed order: the tray size is chosen before the limits, the board cells
    /// exist before GeneratePosition reads their positions, and the roots exist before
    /// GeneratePixBlock packs them and SetColorBlock tints them.
    /// </summary>
    public void LoadLevel(Data.Level _level , bool _isTutorial , bool _isRotateMode = false, bool _isReply = false) {

        Debugger.Assert(_level != null , "PuzzleCtrl _level != null");
        
        isTutorial = _isTutorial;

        isRotateMode = _isRotateMode;

        // On a reply the passed level is not stored: currentlevel and moveCount keep the values
        // from the earlier load, and _level is only asserted non-null.
        if (!_isReply) {
            moveCount = 0;
            currentlevel = _level;
        }

        if (isRotateMode)
        {
            Debugger.Assert(currentlevel.rotateIndex != null, "currentlevel.rotateIndex != null");
        }

        // Tries the three candidate tray grids in turn and keeps the first that packs every piece;
        // if none does, the third stays set because each candidate is written before it is tested.
        for ( int i = 0 ; i < 3 ; ++i )
        {
            BlocksCoordinate.coordinate.initCoordinate.width = BlocksCoordinate.coordinate.vaildInitCoordinates[i].width;
            BlocksCoordinate.coordinate.initCoordinate.height = BlocksCoordinate.coordinate.vaildInitCoordinates[i].height;
            BlocksCoordinate.coordinate.initCoordinate.size = BlocksCoordinate.coordinate.vaildInitCoordinates[i].size;

            if ( IsVaildInitPosition() )
                break;
        }

        // Limits apply to cell centres, so half a cell is taken off each marker; a top marker at y
        // 5 with SizeY 1 gives topY 4.5.
        topY = topPosition.transform.position.y - BlocksCoordinate.coordinate.initCoordinate.SizeY / 2f;
        bottomY = bottomPosition.transform.position.y + BlocksCoordinate.coordinate.initCoordinate.SizeY / 2f;

        // With SizeX 0.8 this gives leftX -5.92 and rightX 5.92, half a cell inside the fixed
        // edges of plus and minus 6.32.
        leftX = -6.32f + BlocksCoordinate.coordinate.initCoordinate.SizeX / 2f;
        rightX = 6.32f - BlocksCoordinate.coordinate.initCoordinate.SizeX / 2f;

        GenerateBoard();

        GenerateHinder();

        // The board is recentred only on a first load; a reply keeps the position it already has.
        if (!_isReply)
        {
            GeneratePosition();
        }

        // On a reply the hint roots are not rebuilt, so their shown state and usedHint flags carry
        // over.
        GenerateBlock(_isReply);

        GenerateInitBoard();

        GeneratePixBlock();

        SetColorBlock();

        if (isTutorial) {
            StartTutorial();
        }
    }

    /// <summary>
    /// Packs every piece, in currentlevel.index order, into a scratch tray grid of the current
    /// size, which is the same order GeneratePixBlock uses. Returns false at the first piece with
    /// no free slot, which is reported by the -100 x sentinel.
    /// </summary>
    private bool IsVaildInitPosition() 
    {

        // This local hides the field of the same name, so the trial packing leaves the real tray
        // grid untouched.
        List<BoardInfo> initInfos = new List<BoardInfo>();

        for ( int i = 0 ; i < BlocksCoordinate.coordinate.initCoordinate.width ; i++ )
        {
            for ( int j = 0 ; j < BlocksCoordinate.coordinate.initCoordinate.height ; j++ )
            {
                BoardInfo bi = new BoardInfo();
                bi.point = new Point(i, j);
                bi.index = -1;
                // The tray grid always uses even-sum parity for up cells and ignores isReverse,
                // unlike the board.
                bi.isUp = (i + j) % 2 == 0 ? true : false;
                initInfos.Add(bi);
            }
        }

        for ( int i = 0 ; i < currentlevel.index.Length ; ++i )
        {
            int child = currentlevel.index[i];
            vaildInitPosition.SetData(currentlevel.level[child], child, currentlevel.isReverse);
            Point p = vaildInitPosition.PixBlockPosition(initInfos);
            if ( p.x != -100 )
            {
                vaildInitPosition.SetInitValidPosition(initInfos, p, true);
            }
            else
            {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Only pieces below blockcount become board cells; every one of their cells adds one
    /// boardInfos entry and one widget at its grid position.
    /// </summary>
    private void GenerateBoard()
    {
        boardInfos.Clear();
        int index = 0;
        for (int i = 0; i < currentlevel.blockcount; i++)
        {
            for (int j = 0; j < currentlevel.level[i].Length; j++)
            {
                Point p = BlocksCoordinate.coordinate.coordinate.IndexToPuzzle(currentlevel.level[i][j]);
                bool isUp = false;
                // Parity picks the triangle direction: p = (2,3) sums to 5, which is odd, so the
                // cell points down normally and up when isReverse is set.
                if (currentlevel.isReverse)
                {
                    if ((p.x + p.y) % 2 != 0)
                    {
                        isUp = true;
                    }
                }
                else
                {
                    if ((p.x + p.y) % 2 == 0)
                    {
                        isUp = true;
                    }
                }
                Vector3 pos = BlocksCoordinate.coordinate.coordinate.PuzzleToWorld(p.x, p.y);
                // Depth layers used here: board cells at 0, obstacles and roots at -2, hint roots
                // at -1, tray copies at -3, and a lifted piece at -9.
                pos.z = 0f;
                BoardInfo ip = new BoardInfo();
                ip.point = new Point(p);
                ip.index = -1;
                ip.isUp = isUp;
                boardInfos.Add(ip);

                // A widget is created only when the pool has no entry at this index; an existing
                // one is reused and fully re-set below.
                if (boardWidgets.Count - 1 < index)
                {
                    BoardWidgetHandler widget = Widget.Create<BoardWidgetHandler>();
                    boardWidgets.Add(widget);
                }
                boardWidgets[index].transform.parent = boardBg.transform;
                boardWidgets[index].transform.localPosition = pos;
                boardWidgets[index].transform.localScale = Vector3.one * BlocksCoordinate.coordinate.coordinate.size;
                boardWidgets[index].SetData(isUp , false);
                boardWidgets[index].name = "board";
                index++;
            }
        }
        // Destroys pooled widgets past the number of cells this level used.
        ClearBoardWidget(index);
    }
    /// <summary>
    /// Rebuilds the real tray grid with the same layout as the scratch grid in IsVaildInitPosition.
    /// Since index stays 0, ClearInitBoardWidget then destroys every entry in initBoardWidgets.
    /// </summary>
    private void GenerateInitBoard()
    {
        initInfos.Clear();
        int index = 0;
        for (int i = 0; i < BlocksCoordinate.coordinate.initCoordinate.width; i++)
        {
            for (int j = 0; j < BlocksCoordinate.coordinate.initCoordinate.height; j++)
            {
                BoardInfo ip = new BoardInfo();
                ip.point = new Point(i, j);
                ip.index = -1;
                ip.isUp = (i + j) % 2 == 0 ? true : false;
                initInfos.Add(ip);
            }
        }
        ClearInitBoardWidget(index);
    }
    /// <summary>
    /// Obstacles are optional: a null hinder array creates none and clears every pooled obstacle
    /// widget.
    /// </summary>
    private void GenerateHinder()
    {
        int index = 0;
        if (currentlevel.hinder != null)
        {
            for (int i = 0; i < currentlevel.hinder.Length; i++)
            {
                Point p = BlocksCoordinate.coordinate.coordinate.IndexToPuzzle(currentlevel.hinder[i]);
                bool isUp = false;
                if (currentlevel.isReverse)
                {
                    if ((p.x + p.y) % 2 != 0)
                    {
                        isUp = true;
                    }
                }
                else
                {
                    if ((p.x + p.y) % 2 == 0)
                    {
                        isUp = true;
                    }
                }
                Vector3 pos = BlocksCoordinate.coordinate.coordinate.PuzzleToWorld(p.x, p.y);
                pos.z = -2f;

                if (hinderWidgets.Count - 1 < index)
                {
                    HinderWidgetHandler widget = Widget.Create<HinderWidgetHandler>();
                    hinderWidgets.Add(widget);
                }
                hinderWidgets[index].transform.parent = boardBg.transform; 
                hinderWidgets[index].transform.localPosition = pos;
                hinderWidgets[index].transform.localScale = Vector3.one * BlocksCoordinate.coordinate.coordinate.size;
                hinderWidgets[index].name = "hinder";

                hinderWidgets[index].SetData(isUp);

                index++;
            }
        }
        ClearHinderWidget(index);
    }
    /// <summary>
    /// Shifts this controller vertically so the midpoint of the board and hinder rows sits at its
    /// own position. For example, rows spanning y from -1 to 3 relative to it give offsetY = 1, and the
    /// board moves down by 1.
    /// </summary>
    private void GeneratePosition()
    {
        // Generate Position
        float minY = 9999;
        // Reads world positions, so it must run after GenerateBoard and GenerateHinder have placed
        // their widgets.
        float maxY = -9999;
        for (int i = 0; i < boardWidgets.Count; i++)
        {
            if (boardWidgets[i].transform.position.y < minY)
            {
                minY = boardWidgets[i].transform.position.y;
            }
            if (boardWidgets[i].transform.position.y > maxY)
            {
                maxY = boardWidgets[i].transform.position.y;
            }
        }
        for (int i = 0; i < hinderWidgets.Count; i++)
        {
            if (hinderWidgets[i].transform.position.y < minY)
            {
                minY = hinderWidgets[i].transform.position.y;
            }
            if (hinderWidgets[i].transform.position.y > maxY)
            {
                maxY = hinderWidgets[i].transform.position.y;
            }
        }
        float offsetY = ((minY - this.transform.position.y) + (maxY - this.transform.position.y)) / 2;
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y - offsetY, this.transform.localPosition.z);
    }
    /// <summary>
    /// Creates or reuses the roots of every piece in lock-step, starting each at the grid cell of
    /// the piece's first index, which is where the hint root stays.
    /// </summary>
    private void GenerateBlock(bool isReply)
    {
        // A seeded shuffle from currentlevel.num gives each piece a shuffled colour index colorIndices[i].
        // The same level number always yields the same assignment.
        List<int> randomPosition = new List<int>();
        // Each step draws one remaining index: for three pieces, draws of 1, 0, 0 turn [0,1,2]
        // into colour order [1,0,2].
        for (int i = 0; i < currentlevel.level.Length; i++)
        {
            randomPosition.Add(i);
        }
        List<int> colorIndices = new List<int>();
        System.Random rand = new System.Random(currentlevel.num);
        while (randomPosition.Count > 0)
        {
            int index = rand.Next(0, randomPosition.Count);
            colorIndices.Add(randomPosition[index]);
            randomPosition.RemoveAt(index);
        }

        for (int i = 0; i < currentlevel.level.Length; i++)
        {
            Point p = BlocksCoordinate.coordinate.coordinate.IndexToPuzzle(currentlevel.level[i][0]);
            Vector3 pos = BlocksCoordinate.coordinate.coordinate.PuzzleToWorld(p.x, p.y);
            pos.z = -2f;

            if (boxRootWidgets.Count - 1 < i)
            {
                BoxRootWidgetHandler widget = Widget.Create<BoxRootWidgetHandler>();
                boxRootWidgets.Add(widget);

                BoxRootWidgetHandler shadowWidget = Widget.Create<BoxRootWidgetHandler>();
                boxShadowRootWidgets.Add(shadowWidget);

                BoxRootWidgetHandler initWidget = Widget.Create<BoxRootWidgetHandler>();
                boxInitRootWidgets.Add(initWidget);
            }
            boxRootWidgets[i].transform.parent = this.transform;
            boxRootWidgets[i].transform.localPosition = pos;
            boxRootWidgets[i].name = "boxRoot" + i;
            // Scale is reset to one before SetData and only then shrunk to tray size; tray size
            // 0.6 on a board size 1 gives 0.6.
            boxRootWidgets[i].transform.localScale = Vector3.one;
            boxRootWidgets[i].SetData(this.gameObject, currentlevel.level[i], i, colorIndices[i], currentlevel.isReverse, BlockType.NORMAL);
            boxRootWidgets[i].transform.localScale = Vector3.one * BlocksCoordinate.coordinate.initCoordinate.size / BlocksCoordinate.coordinate.coordinate.size;

            boxShadowRootWidgets[i].transform.parent = this.transform;
            boxShadowRootWidgets[i].transform.localPosition = pos;
            boxShadowRootWidgets[i].name = "boxShadowRoot" + i;
            boxShadowRootWidgets[i].transform.localScale = Vector3.one;
            boxShadowRootWidgets[i].SetData(this.gameObject, currentlevel.level[i], i, colorIndices[i], currentlevel.isReverse, BlockType.SHADOW);
            boxShadowRootWidgets[i].transform.localScale = Vector3.one * BlocksCoordinate.coordinate.initCoordinate.size / BlocksCoordinate.coordinate.coordinate.size;           
            // The shadow stays hidden until a drag finds a valid board point.
            boxShadowRootWidgets[i].gameObject.SetActive(false);


            boxInitRootWidgets[i].transform.parent = this.transform;
            pos.z = -3f;
            boxInitRootWidgets[i].transform.localPosition = pos;
            boxInitRootWidgets[i].name = "boxInitRoot" + i;
            boxInitRootWidgets[i].transform.localScale = Vector3.one;
            boxInitRootWidgets[i].SetData(this.gameObject, currentlevel.level[i], i, colorIndices[i], currentlevel.isReverse, BlockType.INIT);
            boxInitRootWidgets[i].transform.localScale = Vector3.one * BlocksCoordinate.coordinate.initCoordinate.size / BlocksCoordinate.coordinate.coordinate.size;

            // Pieces from blockcount on get piece, shadow and tray roots but no hint root.
            if ( currentlevel.blockcount <= i ) continue;

            if ( !isReply )
            {
                if (boxHintRootWidgets.Count - 1 < i )
                {
                    BoxRootWidgetHandler hintWidget = Widget.Create<BoxRootWidgetHandler>();
                    boxHintRootWidgets.Add(hintWidget);
                }
                pos.z = -1f;
                boxHintRootWidgets[i].transform.parent = this.transform;
                boxHintRootWidgets[i].transform.localPosition = pos;
                boxHintRootWidgets[i].name = "boxHintRoot" + i;
                boxHintRootWidgets[i].transform.localScale = Vector3.one;
                boxHintRootWidgets[i].SetData(this.gameObject, currentlevel.level[i], i, colorIndices[i], currentlevel.isReverse, BlockType.HINT);
                boxHintRootWidgets[i].gameObject.SetActive(false);
                // Reused hint roots keep the HintAnimation component they already have, so it is
                // added only once.
                if (boxHintRootWidgets[i].gameObject.GetComponent<HintAnimation>() == null)
                {
                    boxHintRootWidgets[i].gameObject.AddComponent<HintAnimation>();
                }

            }
        }

        // The three main lists are trimmed to the piece count and the hint list to blockcount,
        // matching how many entries the loop filled.
        ClearBoxRootWidget(currentlevel.level.Length);
        ClearBoxHintRootWidget(currentlevel.blockcount);
        ClearBoxShadowRootWidget(currentlevel.level.Length);
        ClearBoxInitRootWidget(currentlevel.level.Length);
    }
    /// <summary>
    /// Packs each piece into the first free tray slot, recentres the tray on the bounding box of
    /// all tray cells, returns the roots to this transform, and records their points relative to
    /// initPoint.
    /// </summary>
    private void GeneratePixBlock()
    {
        // Resetting initPoint first stops the recentring offset of an earlier load from adding up.
        initPoint.transform.localPosition = new Vector3(0f, 2.78f, 0f);

        for (int i = 0; i < currentlevel.index.Length; i++)
        {
            int index = currentlevel.index[i];
            
            // In rotate mode each piece is turned by its rotateIndex entry, then the assignments
            // are cleared, so no piece remains selected after packing.
            if ( isRotateMode )
            {
                currentRoot = boxRootWidgets[index];
                currentShadowRoot = boxShadowRootWidgets[index];
                currentInitRoot = boxInitRootWidgets[index];
                // Turned on the tray grid, so that its cells snap back onto tray slots.
                currentShadowRoot.transform.position = initPoint.transform.TransformPoint(BlocksCoordinate.coordinate.initCoordinate.PuzzleToWorld(0, 0));
                currentInitRoot.transform.position = currentShadowRoot.transform.position;
                Rotate(currentlevel.rotateIndex[index], true);

                currentRoot = null;
                currentShadowRoot = null;
                currentInitRoot = null;
            }


            // Takes the first slot the piece fits, scanning row by row; with the -100 sentinel the
            // piece keeps its board position and is not packed.
            Point p = PixBlockPosition(boxInitRootWidgets[index]);
            if (p.x != -100)
            {
                
				// Marks the slots as taken so later pieces are placed around this one.
				boxInitRootWidgets[index].SetInitValidPosition(initInfos, p, true);
				
                Vector3 pos = BlocksCoordinate.coordinate.initCoordinate.PuzzleToWorld(p.x, p.y);
                pos.z = -2f;
                // All three roots go under initPoint for now, so the recentring below moves them
                // with the tray.
                boxRootWidgets[index].transform.parent = initPoint.transform;
                boxRootWidgets[index].transform.localPosition = pos;
                boxShadowRootWidgets[index].transform.parent = initPoint.transform;
                boxShadowRootWidgets[index].transform.localPosition = pos;
                boxInitRootWidgets[index].transform.parent = initPoint.transform;
                boxInitRootWidgets[index].transform.localPosition = pos;
            }
        }

        // Generate Position
        float minX = 9999;
        float maxX = -9999;
        float minY = 9999;
        float maxY = -9999;
        // Scans every tray copy, including any piece that is not listed in currentlevel.index.
        for (int i = 0; i < boxInitRootWidgets.Count; i++)
        {
            for (int j = 0; j < boxInitRootWidgets[i].boxWidgets.Count; j++)
            {
                if (boxInitRootWidgets[i].boxWidgets[j].transform.position.x < minX)
                {
                    minX = boxInitRootWidgets[i].boxWidgets[j].transform.position.x;
                }
                if (boxInitRootWidgets[i].boxWidgets[j].transform.position.x > maxX)
                {
                    maxX = boxInitRootWidgets[i].boxWidgets[j].transform.position.x;
                }
                if (boxInitRootWidgets[i].boxWidgets[j].transform.position.y < minY)
                {
                    minY = boxInitRootWidgets[i].boxWidgets[j].transform.position.y;
                }
                if (boxInitRootWidgets[i].boxWidgets[j].transform.position.y > maxY)
                {
                    maxY = boxInitRootWidgets[i].boxWidgets[j].transform.position.y;
                }
            }
        }
        // Offsets the tray so the bounding box of all cells is centred on initPoint. With cells
        // spanning x from -2 to 4, offsetX = 1 and the tray shifts left by 1.
        float offsetX = ((minX - initPoint.transform.position.x) + (maxX - initPoint.transform.position.x)) / 2;
        float offsetY = ((minY - initPoint.transform.position.y) + (maxY - initPoint.transform.position.y)) / 2;
        initPoint.transform.localPosition = new Vector3(initPoint.transform.localPosition.x - offsetX, initPoint.transform.localPosition.y - offsetY, 0f);

        // Assigning transform.parent keeps world position, so the roots stay where the recentred
        // tray put them.
        for (int i = 0; i < boxInitRootWidgets.Count; i++)
        {
            boxRootWidgets[i].transform.parent = this.transform;
            boxShadowRootWidgets[i].transform.parent = this.transform;
            boxInitRootWidgets[i].transform.parent = this.transform;
        }

        // Points are recorded only now, after positions and parents are final.
        for (int i = 0; i < boxRootWidgets.Count; i++)
        {
            boxRootWidgets[i].SetPoints(initPoint ,false);
            boxShadowRootWidgets[i].SetPoints(initPoint, false);
            boxInitRootWidgets[i].SetPoints(initPoint, false);
        }
    }
    /// <summary>
    /// Returns the first tray point where the piece fits, rows outer and columns inner: on a 4 by 3
    /// grid it tries (0,0), (1,0), (2,0), (3,0), then (0,1). It returns (-100,-100) when nothing
    /// fits.
    /// </summary>
    private Point PixBlockPosition(BoxRootWidgetHandler widget)
    {
        Debugger.Assert(widget != null, "PuzzleCtrl widget != null");

        for (int i = 0; i < BlocksCoordinate.coordinate.initCoordinate.height; i++)
        {
            for (int j = 0; j < BlocksCoordinate.coordinate.initCoordinate.width; j++)
            {
                if (widget.IsValidPosition(initInfos, new Point(j, i)))
                {

                    return new Point(j, i);
                }
            }
        }
        return new Point(-100, -100);
    }
    /// <summary>
    /// Destroys and removes every pooled entry from index on: index 0 empties the pool, and index
    /// equal to Count removes nothing.
    /// </summary>
    private void ClearBoardWidget(int index = 0)
    {
        for (int i = index; i < boardWidgets.Count; i++)
        {
            Destroy(boardWidgets[i].gameObject);
        }
        boardWidgets.RemoveRange(index, boardWidgets.Count - index);
    }

    private void ClearInitBoardWidget(int index = 0)
    {
        for (int i = index; i < initBoardWidgets.Count; i++)
        {
            Destroy(initBoardWidgets[i].gameObject);
        }
        initBoardWidgets.RemoveRange(index, initBoardWidgets.Count - index);
    }

    private void ClearHinderWidget(int index = 0)
    {
        for (int i = index; i < hinderWidgets.Count; i++)
        {
            Destroy(hinderWidgets[i].gameObject);
        }
        hinderWidgets.RemoveRange(index, hinderWidgets.Count - index);
    }

    /// <summary>
    /// Also clears currentRoot when it points at a root about to be destroyed, so later input never
    /// touches a destroyed object.
    /// </summary>
    private void ClearBoxRootWidget(int index = 0)
    {
        for (int i = index; i < boxRootWidgets.Count; i++)
        {
            if (currentRoot == boxRootWidgets[i]) {
                currentRoot = null;
            }
            Destroy(boxRootWidgets[i].gameObject);
        }
        boxRootWidgets.RemoveRange(index, boxRootWidgets.Count - index);
    }

    private void ClearBoxHintRootWidget(int index = 0)
    {
        for (int i = index; i < boxHintRootWidgets.Count; i++)
        {
            Destroy(boxHintRootWidgets[i].gameObject);
        }
        boxHintRootWidgets.RemoveRange(index, boxHintRootWidgets.Count - index);
    }

    private void ClearBoxShadowRootWidget(int index = 0)
    {
        for (int i = index; i < boxShadowRootWidgets.Count; i++)
        {
            if (currentShadowRoot == boxShadowRootWidgets[i])
            {
                currentShadowRoot = null;
            }
            Destroy(boxShadowRootWidgets[i].gameObject);
        }
        boxShadowRootWidgets.RemoveRange(index, boxShadowRootWidgets.Count - index);
    }

    private void ClearBoxInitRootWidget(int index = 0)
    {
        for (int i = index; i < boxInitRootWidgets.Count; i++)
        {
            if (currentInitRoot == boxInitRootWidgets[i])
            {
                currentInitRoot = null;
            }
            Destroy(boxInitRootWidgets[i].gameObject);
        }
        boxInitRootWidgets.RemoveRange(index, boxInitRootWidgets.Count - index);
    }

    /// <summary>
    /// Handles a press: runs the guards, releases any piece still held, raycasts for the nearest
    /// piece cell, sets the three current roots and lifts the piece, or for a rotate-mode tap only
    /// brings it forward.
    /// </summary>
    private void OnMouseDown(Vector3 mousePosition)
    {

        if (inputCancle != null && inputCancle())
        {
            return;
        }

        if (viewCamera == null || !viewCamera.enabled) {
			return;
		}

        if (curtain.activeSelf && !isTutorial)
        {
            return;
        }

        if ( Scene.IsLocked && !isTutorial ) return;

		if( isTutorial && curtain.activeSelf ) {
			return;
		}

        // A new press while a piece is still held first releases that piece as a normal mouse up.
        if (currentRoot != null) {
            OnMouseUp(mousePosition);
        }

		lastFixedShadowPoint = null;
		
        // The ray uses Input.mousePosition, while the lift below converts the passed
        // mousePosition.
        Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);

        RaycastHit[] hits = Physics.RaycastAll(ray, 100);

        float minLength = 99999f;
        // Of all piece cells hit, the one whose hit point is nearest its own transform centre
        // wins. A hit on a settings object cancels the whole press whatever the hit order.
        foreach (RaycastHit hit in hits)
        {
            if ( hit.collider.gameObject.CompareTag("_box") )
            {
                Vector3 point = hit.point - hit.transform.position;
                float length = point.magnitude;
                if ( minLength > length )
                {
                    currentBox = hit.collider.gameObject.GetComponent<BoxWidgetHandler>();
                    minLength = length;
                }
            }

            if ( hit.collider.gameObject.CompareTag("_setting") )
            {
                currentBox = null;
                return;
            }
        }

        if (currentBox == null) return;
        
        // Matches the hit cell's parent to a piece root and takes the shadow and tray copy at the
        // same index.
        for (int i = 0; i < boxRootWidgets.Count; i++)
        {
            if (boxRootWidgets[i] == currentBox.transform.parent.GetComponent<BoxRootWidgetHandler>())
            {
                currentRoot = boxRootWidgets[i];
                currentShadowRoot = boxShadowRootWidgets[i];
                currentInitRoot = boxInitRootWidgets[i];
            }
        }

        // isPermitClick is false while a return tween runs, so a piece still moving home can't be
        // picked up again.
        if ( !currentRoot.isPermitClick )
        {
            currentBox = null;
            currentRoot = null;
            currentShadowRoot = null;
            currentInitRoot = null;
            return;
        }
		
        currentRoot.RemoveLastPosition(boardInfos);

        // In rotate mode a press on an unplaced piece may be a tap, so lifting waits until a drag
        // passes 100 screen units.
        if (isRotateMode && !currentRoot.isSet)
        {
            isRotate = true;
            downPos = mousePosition;
        }

        // Lifting: clickObject goes to the pointer, takes the piece as a child and moves forward
        // to z -9, and the piece returns to board scale. The offset then centres the piece over
        // the pointer with its lowest edge 1 unit above it: bounds min y 3 with a pointer at y 2
        // gives offset.y 0, which leaves the piece in place.
        if (!isRotate)
        {
            Vector3 clickWorldPos = viewCamera.ScreenToWorldPoint(mousePosition);
            clickWorldPos.z = 0f;
            clickObject.transform.position = clickWorldPos;
            currentRoot.transform.parent = clickObject.transform;

            clickWorldPos.z = -9f;

            clickObject.transform.position = clickWorldPos;
            currentRoot.transform.localScale = Vector3.one;
            Vector3 offset = GetBound(currentRoot).center - clickWorldPos;
            offset.y = GetBound(currentRoot).min.y - clickWorldPos.y - 1f;
            currentRoot.transform.localPosition = currentRoot.transform.localPosition - offset;
        }
        else
        {
            Vector3 pos = currentRoot.transform.localPosition;
            pos.z = -9f;
            currentRoot.transform.localPosition = pos;
        }
        currentRoot.SetOutline(true);
        // Tints overlaps among tray pieces but leaves out the held piece.
        SetColorBlock(false);

        StopTutorial();

        BMSoundHelper.Play("se_blockup", false);

        // A piece lifted off the board gets its shadow reset to the tray copy and hidden until the
        // drag snaps again.
        if (currentRoot != null && currentRoot.isSet) {
            currentShadowRoot.transform.position = currentInitRoot.transform.position;
            currentShadowRoot.gameObject.SetActive(false);
        }

        return;
    }
    private void OnMouseDrag(Vector3 mousePosition)
    {
		if(viewCamera == null || !viewCamera.enabled) {
			return;
		}

        if (curtain.activeSelf && !isTutorial)
        {
            return;
        }
        if ( currentRoot == null ) return;

        if (Scene.IsLocked && !isTutorial) return;

		if( isTutorial && curtain.activeSelf ) {
			return;
		}

        // Once a pending tap moves more than 100 screen units, it becomes a drag and the piece is
        // lifted exactly as in OnMouseDown.
        if (isRotateMode && isRotate && Vector2.Distance(downPos, mousePosition) > 100f)
        {
            Vector3 clickWorldPos = viewCamera.ScreenToWorldPoint(mousePosition);
            clickWorldPos.z = 0f;
            clickObject.transform.position = clickWorldPos;
            currentRoot.transform.parent = clickObject.transform;

            clickWorldPos.z = -9f;

            clickObject.transform.position = clickWorldPos;
            currentRoot.transform.localScale = Vector3.one;
            Vector3 offset = GetBound(currentRoot).center - clickWorldPos;

            offset.y = GetBound(currentRoot).min.y - clickWorldPos.y - 1f;
            currentRoot.transform.localPosition = currentRoot.transform.localPosition - offset;

            isRotate = false;
        }
        // clickObject follows the pointer on every drag event, but a still-pending tap isn't
        // parented, so the piece stays still.
        Vector3 mw = viewCamera.ScreenToWorldPoint(mousePosition);
        mw.z = -9f;
        clickObject.transform.position = mw;

        if ( isRotate )
            return;
        
        // The piece's world position is read in this transform's local space, the frame the board
        // grid uses.
        Vector3 worldPos = this.transform.InverseTransformPoint(currentRoot.transform.position);
        Point p = BlocksCoordinate.coordinate.coordinate.WorldToPuzzle(worldPos);

        // The shadow is dropped once the pointer strays more than 2 cells on either axis from the
        // last snap: from (5,3) to (8,3), diff.x is -3, so it hides. Within that margin it stays
        // even where the piece doesn't fit.
        if (lastFixedShadowPoint != null)
        {
            Point diff = (Point)lastFixedShadowPoint - p;
            int errorMargin = 2;
            bool farX = Mathf.Abs(diff.x) > errorMargin;
            bool farY = Mathf.Abs(diff.y) > errorMargin;

            if (farX || farY )
            {
                currentShadowRoot.gameObject.SetActive(false);
                currentShadowRoot.transform.position = currentInitRoot.transform.position;
                lastFixedShadowPoint = null;
            }
        }
        // Only points where the piece fits move the shadow and update lastFixedShadowPoint.
        if (currentRoot.IsValidPosition(boardInfos, p))
        {
            UpdateShadowPosition(p);
        }
    }
    /// <summary>
    /// The bounds start at the root's own position with zero size, so that point is always inside;
    /// each cell's renderer bounds are then added.
    /// </summary>
    private Bounds GetBound(BoxRootWidgetHandler go)
    {
        Bounds currentBounds = new Bounds(go.transform.position, Vector3.zero);

        for (int i = 0; i < go.boxWidgets.Count; i++)
        {
            currentBounds.Encapsulate(go.boxWidgets[i].GetComponent<Renderer>().bounds);
        }
        return currentBounds;
    }
    /// <summary>
    /// Records the snap point and shows the shadow there at board scale.
    /// </summary>
    private void UpdateShadowPosition(Point currentRootPoint)
    {
        lastFixedShadowPoint = currentRootPoint;

        currentShadowRoot.gameObject.SetActive(true);
        Vector3 pos = BlocksCoordinate.coordinate.coordinate.PuzzleToWorld(currentRootPoint);
        pos.z = -2f;
        currentShadowRoot.transform.localPosition = pos;
        currentShadowRoot.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Handles a release: a pending tap rotates first; then the move is counted and the piece
    /// either lands at lastFixedShadowPoint or tweens back to its tray copy.
    /// </summary>
    private void OnMouseUp(Vector3 mousePosition)
    {
		if(viewCamera == null || !viewCamera.enabled) {
			return;
		}

        if (curtain.activeSelf && !isTutorial)
        {
            return;
        }

        if ( currentRoot == null ) return;
        
        if (Scene.IsLocked && !isTutorial) return;

		if( isTutorial && curtain.activeSelf ) {
			return;
		}
        
        // A tap that never moved far enough turns the piece one 60-degree step instead of moving
        // it.
        if (isRotate)
        {
            Rotate();
            SetColorBlock();
            downPos = Vector3.zero;
        }

        // Every release that passes the guards counts as a move, taps and returns included.
        moveCount++;
        DataContainer.Data.userdata.record.allMoveCount += 1;
        QuestReporter.Move();
        currentShadowRoot.gameObject.SetActive(false);
        // Reparenting keeps world position, so the grid point read below matches where the piece
        // is shown.
        currentShadowRoot.transform.parent = this.transform;
        currentRoot.transform.parent = this.transform;
        clickObject.transform.position = Vector3.zero;
        Vector3 worldPos = this.transform.InverseTransformPoint(currentRoot.transform.position);
        Point p = BlocksCoordinate.coordinate.coordinate.WorldToPuzzle(worldPos);

		
		// A rotation tap never lands on the board, even if a snap point was left over.
		if (isRotate) {
			lastFixedShadowPoint = null;
		}

        if (lastFixedShadowPoint == null)
        {
            // The piece's list index finds its tray copy, which relies on the parallel root lists.
            int index = boxRootWidgets.FindIndex(item => item == currentRoot);
            if (isRotate)
            {
                // A rotated piece snaps home at once with zero duration; a missed drop tweens back
                // over 0.2 seconds and plays the wrong-move sound.
                OnMouseUpAnimation(boxInitRootWidgets[index], currentRoot, Vector3.one * BlocksCoordinate.coordinate.initCoordinate.size / BlocksCoordinate.coordinate.coordinate.size, 0f, null);
            }
            else
            {
                OnMouseUpAnimation(boxInitRootWidgets[index], currentRoot, Vector3.one * BlocksCoordinate.coordinate.initCoordinate.size / BlocksCoordinate.coordinate.coordinate.size, 0.2f , null);
                BMSoundHelper.Play("se_blockwrong", false);
            }
            currentRoot.isSet = false;
            if (onChangeBoard != null) {
                onChangeBoard();
            }
		} else {
            // 보드에 올려 놓는 것.
            Vector3 pos = BlocksCoordinate.coordinate.coordinate.PuzzleToWorld(lastFixedShadowPoint.Value);
            pos.z = -2f;
            // The occupancy is written before the piece is snapped, so the clear check below sees
            // it.
            currentRoot.SetValidPosition(boardInfos, lastFixedShadowPoint.Value);
            currentRoot.transform.localPosition = pos;
            currentRoot.transform.localScale = Vector3.one;
            currentRoot.isSet = true;

            // In the tutorial the finger restarts and points at the next piece not yet solved.
            if ( isTutorial )
                StartTutorial();

            BMSoundHelper.Play("se_blockdown", false);

			if (onChangeBoard != null) {
				onChangeBoard();
			}
			// The clear check runs only after a landing, since a return can't fill the board.
			if (IsCleared() && onPuzzleClear != null) {
				onPuzzleClear(moveCount);
				StopHintAnimation();
			}
        }
        currentRoot.SetOutline(false);
        currentBox = null;
        currentRoot = null;
		
		
		// A rotation tap still adds to moveCount but doesn't report it.
		if (!isRotate && onMouseCount != null) {
			onMouseCount(moveCount);
		}
		isRotate = false;
    }

    /// <summary>
    /// Tweens rootHandler to the tray copy's local position and to the given scale. It blocks
    /// clicks on the piece until the tween ends, then retints, restarts the tutorial when active
    /// and runs CallBack.
    /// </summary>
    private void OnMouseUpAnimation(BoxRootWidgetHandler handler , BoxRootWidgetHandler rootHandler , Vector3 scale , float time , System.Action CallBack = null )
    {
        Debugger.Assert( handler != null, "PuzzleCtrl handler != null" );
        Debugger.Assert( rootHandler != null, "PuzzleCtrl rootHandler != null" );
        Debugger.Assert( time >= 0f, "PuzzleCtrl time >= 0" );

        // Jumps any running tween registered under this root's name to its end, so two tweens
        // never drive the same piece.
        HOTween.Complete(rootHandler.name);

        // Both roots are children of this transform here, so the tray copy's local position is a
        // valid target for the piece.
        Vector3 oriPos = handler.transform.localPosition;
        rootHandler.isPermitClick = false;

        Sequence seq = new Sequence(
            new SequenceParms().Id("OnMouseUpAnimation").Id(rootHandler.name).OnComplete(() => {
                rootHandler.isPermitClick = true;

                SetColorBlock();
                if (isTutorial) StartTutorial();
                if (CallBack != null) CallBack();
            }));

        seq.Insert(0f, HOTween.To(rootHandler.transform, time, "localPosition", oriPos));
        seq.Insert(0f, HOTween.To(rootHandler.transform, time, "localScale", scale));

        seq.Play();
    }

    /// <summary>
    /// Restores full alpha on every cell, then lets each pair of unplaced pieces apply
    /// SetOverlapColor; passing false also leaves the held piece out of the pairs.
    /// </summary>
    private void SetColorBlock(bool inclusionCurrentBlock = true)
    {
        for ( int i = 0 ; i < boxRootWidgets.Count ; ++i )
        {
            // Walks points but indexes boxWidgets, so the two lists are expected to have the same
            // count per root.
            for ( int j = 0 ; j < boxRootWidgets[i].points.Count ; ++j )
            {
                Color32 color = (Color32)boxRootWidgets[i].boxWidgets[j].sprite.color;
                color.a = 255;
                boxRootWidgets[i].boxWidgets[j].sprite.color = color;
            }
        }
        
        for (int i = 0; i < boxRootWidgets.Count; i++)
        {
            if ( !inclusionCurrentBlock && boxRootWidgets[i] == currentRoot ) continue;
            for (int k = 0; k < boxRootWidgets.Count; k++)
            {
                if (!inclusionCurrentBlock && boxRootWidgets[k] == currentRoot) continue;
                // Placed pieces are skipped on both sides, so only pieces off the board are
                // compared.
                if (boxRootWidgets[i].isSet || boxRootWidgets[k].isSet) continue;
                if (i != k)
                {
                    boxRootWidgets[i].SetOverlapColor(boxRootWidgets[k]);
                }
            }
        }
    }

    /// <summary>
    /// Resets the board: every cell's index goes to -1, and the sound depends on whether any cell
    /// was occupied. Rotate-mode packages are rebuilt by reloading; otherwise every piece tweens
    /// back to its tray copy.
    /// </summary>
    public void UseReply() {
        
        bool isRemove = true;
        for ( int i = 0 ; i < boardInfos.Count ; ++i )
        {
            // isRemove stays true only when no cell was occupied.
            if ( boardInfos[i].index >= 0 ) isRemove = false;
            boardInfos[i].index = -1;
        }
        if ( !isRemove )
            BMSoundHelper.Play("se_blockreset", false);
        else
            BMSoundHelper.Play("se_btnclick", false);

        if (DataContainer.Data.currentPackage.isRotateMode)
        {
            // With the reply flag, LoadLevel keeps currentlevel and moveCount and rebuilds the
            // roots, so each piece gets its starting rotateIndex turn again.
            LoadLevel(DataContainer.Data.currentLevel, false, true , true);
            return;
        }

        // The callbacks share count, so the points are recorded once, after the last of the return
        // tweens ends.
        int count = 0;
        for (int i = 0; i < boxRootWidgets.Count; i++)
        {
            boxShadowRootWidgets[i].gameObject.SetActive(false);
            OnMouseUpAnimation(boxInitRootWidgets[i], boxRootWidgets[i], Vector3.one * BlocksCoordinate.coordinate.initCoordinate.size / BlocksCoordinate.coordinate.coordinate.size, 0.2f, delegate
                {
                    count++;
                    if (boxRootWidgets.Count == count)
                    {
                        for (int j = 0; j < boxRootWidgets.Count; j++)
                        {
                            boxRootWidgets[j].SetPoints(initPoint, false);
                            boxShadowRootWidgets[j].SetPoints(initPoint, false);
                            boxInitRootWidgets[j].SetPoints(initPoint, false);
                        }
                    }
                });
        }
    }

    /// <summary>
    /// Turns the current piece, shadow and tray copy by angle 60-degree steps about a shared pivot,
    /// then bakes the turn into cell positions snapped to the tray grid. Unless isInit is set, it
    /// then pushes the piece back inside the limits and recomputes the points.
    /// </summary>
    private void Rotate(int angle = 1 , bool isInit = false)
    {

        // Aligning the piece to its shadow first makes all three roots turn about the same pivot.
        currentRoot.transform.localPosition = currentShadowRoot.transform.localPosition;

        // The three roots are parented to the pivot, turned with it, and detached again, keeping
        // the turned world transform.
        rotatePosition.transform.position = currentRoot.GetRotatePosition();
        currentRoot.transform.parent = rotatePosition.transform;
        currentShadowRoot.transform.parent = rotatePosition.transform;
        currentInitRoot.transform.parent = rotatePosition.transform;
        rotatePosition.transform.localEulerAngles = new Vector3(0, 0, 60 * angle);

        currentRoot.transform.parent = this.transform;
        currentShadowRoot.transform.parent = this.transform;
        currentInitRoot.transform.parent = this.transform;
        // Cells are detached under initPoint, in whose frame the tray grid lies, and each is snapped
        // to the nearest tray slot by a round trip through puzzle coordinates. The root's rotation
        // is zeroed, the root is put back on its first cell, and the cells are reattached with zero
        // local rotation. This bakes the 60 degree turn into cell positions, leaving the root
        // unrotated.
        foreach (BoxWidgetHandler bwh in currentRoot.boxWidgets)
        {
            bwh.transform.parent = initPoint.transform;
            Point p = BlocksCoordinate.coordinate.initCoordinate.WorldToPuzzle(bwh.transform.localPosition);
            Vector3 pos = BlocksCoordinate.coordinate.initCoordinate.PuzzleToWorld(p.x, p.y);
            pos.z = bwh.transform.localPosition.z;
            bwh.transform.localPosition = pos;
        }
        currentRoot.transform.localEulerAngles = Vector3.zero;
        currentRoot.transform.position = new Vector3(currentRoot.boxWidgets[0].transform.position.x, currentRoot.boxWidgets[0].transform.position.y, currentRoot.transform.position.z);
        foreach (BoxWidgetHandler bwh in currentRoot.boxWidgets)
        {
            bwh.transform.parent = currentRoot.transform;
            bwh.transform.localEulerAngles = Vector3.zero;
        }

        foreach ( BoxWidgetHandler bwh in currentShadowRoot.boxWidgets)
        {
            bwh.transform.parent = initPoint.transform;
            Point p = BlocksCoordinate.coordinate.initCoordinate.WorldToPuzzle(bwh.transform.localPosition);
            Vector3 pos = BlocksCoordinate.coordinate.initCoordinate.PuzzleToWorld(p.x, p.y);
            pos.z = bwh.transform.localPosition.z;
            bwh.transform.localPosition = pos;
        }
        currentShadowRoot.transform.localEulerAngles = Vector3.zero;
        currentShadowRoot.transform.position = new Vector3(currentShadowRoot.boxWidgets[0].transform.position.x, currentShadowRoot.boxWidgets[0].transform.position.y, currentShadowRoot.transform.position.z);
        foreach (BoxWidgetHandler bwh in currentShadowRoot.boxWidgets)
        {
            bwh.transform.parent = currentShadowRoot.transform;
            bwh.transform.localEulerAngles = Vector3.zero;
        }

        foreach (BoxWidgetHandler bwh in currentInitRoot.boxWidgets)
        {
            bwh.transform.parent = initPoint.transform;
            Point p = BlocksCoordinate.coordinate.initCoordinate.WorldToPuzzle(bwh.transform.localPosition);
            Vector3 pos = BlocksCoordinate.coordinate.initCoordinate.PuzzleToWorld(p.x, p.y);
            pos.z = bwh.transform.localPosition.z;
            bwh.transform.localPosition = pos;
        }
        currentInitRoot.transform.localEulerAngles = Vector3.zero;
        currentInitRoot.transform.position = new Vector3(currentInitRoot.boxWidgets[0].transform.position.x, currentInitRoot.boxWidgets[0].transform.position.y, currentInitRoot.transform.position.z);
        foreach (BoxWidgetHandler bwh in currentInitRoot.boxWidgets)
        {
            bwh.transform.parent = currentInitRoot.transform;
            bwh.transform.localEulerAngles = Vector3.zero;
        }

        rotatePosition.transform.localEulerAngles = Vector3.zero;

        // Packing skips this: each cell outside a limit shifts all three roots together, and later
        // cells are read after earlier shifts because they move with their root.
        if ( !isInit )
        {
            float sX = BlocksCoordinate.coordinate.initCoordinate.SizeX;
            float sY = BlocksCoordinate.coordinate.initCoordinate.SizeY;

            foreach ( BoxWidgetHandler bwh in currentRoot.boxWidgets)
            {

                // With sX 0.8 and a cell at x -6.5 past leftX -5.92, a is 0.58, giving one step of
                // 0.8; an odd step count also raises y by half a cell height.
                if ( leftX > bwh.transform.position.x )
                {
                    float a = Mathf.Max(bwh.transform.position.x, leftX) - Mathf.Min(bwh.transform.position.x, leftX);
                    float b = Mathf.CeilToInt(a / sX) * sX;
                    Vector3 pos = currentRoot.transform.position;
                    pos.x = pos.x + b;
                    if (Mathf.CeilToInt(a / sX) % 2 == 1)
                    {
                        pos.y = pos.y + sY / 2f;
                    }
                    currentRoot.transform.position = pos;
                    currentShadowRoot.transform.position = pos;
                    currentInitRoot.transform.position = pos;
                }

                // Mirrors the left case, moving the piece left by whole cell widths.
                if ( rightX < bwh.transform.position.x )
                {
                    float a = Mathf.Max(bwh.transform.position.x, rightX) - Mathf.Min(bwh.transform.position.x, rightX);
                    float b = Mathf.CeilToInt(a / sX) * sX;
                    Vector3 pos = currentRoot.transform.position;
                    pos.x = pos.x - b;
                    if ( Mathf.CeilToInt(a / sX) % 2 == 1 )
                    {
                        pos.y = pos.y + sY / 2f;
                    }
                    currentRoot.transform.position = pos;

                    currentShadowRoot.transform.position = pos;
                    currentInitRoot.transform.position = pos;
                }
                // With sY 1 and a cell at y -4.3 below bottomY -3.5, a is 0.8, ceil(0.4) is 1, and
                // the piece rises by 2.
                if ( bottomY > bwh.transform.position.y )
                {
                    float a = Mathf.Max(bwh.transform.position.y, bottomY) - Mathf.Min(bwh.transform.position.y, bottomY);
                    // Rows move in pairs: a single row puts each triangle on a slot turned the other way.
                    float b = Mathf.CeilToInt(a / sY / 2f) * 2f * sY;
                    Vector3 pos = currentRoot.transform.position;
                    pos.y = pos.y + b;
                    currentRoot.transform.position = pos;

                    currentShadowRoot.transform.position = pos;
                    currentInitRoot.transform.position = pos;
                }

                // Mirrors the bottom case, lowering the piece by whole pairs of rows.
                if ( topY < bwh.transform.position.y )
                {
                    float a = Mathf.Max(bwh.transform.position.y, topY) - Mathf.Min(bwh.transform.position.y, topY);
                    float b = Mathf.CeilToInt(a / sY / 2f) * 2f * sY;
                    Vector3 pos = currentRoot.transform.position;
                    pos.y = pos.y - b;
                    currentRoot.transform.position = pos;

                    currentShadowRoot.transform.position = pos;
                    currentInitRoot.transform.position = pos; 
                }
            }
        }
        
        // The stored points of all three roots are recomputed against initPoint once the new
        // orientation and position are final.
        // Only an odd number of 60 degree turns swaps up and down.
        currentRoot.SetPoints(initPoint, angle % 2 != 0);
        currentShadowRoot.SetPoints(initPoint, angle % 2 != 0);
        currentInitRoot.SetPoints(initPoint, angle % 2 != 0);
    }

    /// <summary>
    /// Shows the first unused hint whose piece isn't placed exactly on its solution, marks it used
    /// and animates it. Returns false when every hint is used or solved, or when a hint's first
    /// cell is not on the board.
    /// </summary>
    public bool UseHint()
    {
        for (int h = 0; h < boxHintRootWidgets.Count; h++)
        {
            if (boxHintRootWidgets[h].usedHint)
            {
                continue;
            }
            bool showHint = false;
            // The board cell under the hint's first point says which piece, if any, sits there.
            int n = boardInfos.FindIndex(item => item.point == boxHintRootWidgets[h].points[0]);
            if (n < 0)  
            {
                UnityEngine.Debug.Log("Not Valid");
                return false;
            }
            if (boardInfos[n].index < 0)
            {
                showHint = true;
            }
            else if (boardInfos[n].index >= 0)
            {
                // Compares the sorted cell indices of the hint with every cell of the piece on
                // that spot: hint {4,5,9} against piece {4,5,10} differ in the third place, so the
                // hint is shown. A different count shows it too.
                List<int> hintCells = new List<int>();
                for (int i = 0; i < boxHintRootWidgets[h].points.Count; i++)
                {
                    hintCells.Add(BlocksCoordinate.coordinate.coordinate.PuzzleToIndex(boxHintRootWidgets[h].points[i]));
                }
                List<int> pieceCells = new List<int>();
                for (int i = 0; i < boardInfos.Count; i++)
                {
                    if (boardInfos[n].index == boardInfos[i].index)
                    {
                        pieceCells.Add(BlocksCoordinate.coordinate.coordinate.PuzzleToIndex(boardInfos[i].point));
                    }
                }
                if (hintCells.Count == pieceCells.Count)
                {
                    hintCells.Sort((x, y) => x.CompareTo(y));
                    pieceCells.Sort((x, y) => x.CompareTo(y));
                    for (int i = 0; i < hintCells.Count; i++)
                    {
                        if (hintCells[i] != pieceCells[i])
                        {
                            showHint = true;
                            break;
                        }
                    }
                }
                else
                {
                    showHint = true;
                }

            }

            if (showHint)
            {
                boxHintRootWidgets[h].gameObject.SetActive(true);
                boxHintRootWidgets[h].usedHint = true;
                StartHintAnimation(boxHintRootWidgets[h]);
            
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// Wraps the hint root in a temporary parent at its render centre, starting at double size and
    /// turned 90 degrees. It eases to normal size and no turn over 0.5 seconds, then returns the
    /// root to this transform and destroys the wrapper.
    /// </summary>
    private void StartHintAnimation(BoxRootWidgetHandler handler)
    {
        Debugger.Assert( handler != null , "PuzzleCtrl handler != null" );

        GameObject spawn = new GameObject();

        spawn.transform.parent = this.transform;
        spawn.transform.position = Scene.GetRenderBound(handler.gameObject).center;
        handler.transform.parent = spawn.transform;
        spawn.transform.localScale = Vector3.one * 2f;
        spawn.transform.eulerAngles = new Vector3(0, 0, 90);
        Sequence seq = new Sequence(new SequenceParms().OnComplete(()=>{
            handler.transform.parent = this.transform;
            GameObject.Destroy(spawn);
        }));
        seq.Insert(0f , HOTween.To(spawn.transform , 0.5f , "localScale" , Vector3.one));
        seq.Insert(0f, HOTween.To(spawn.transform, 0.5f, "eulerAngles", Vector3.zero));
        seq.Play();
    }

    /// <summary>
    /// Returns true once no board cell has a negative index; an empty board counts as cleared.
    /// </summary>
    private bool IsCleared()
    {
        for ( int i = 0 ; i < boardInfos.Count ; ++i )
        {
            if (boardInfos[i].index < 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Shows or hides every hint root together, whether used or not.
    /// </summary>
    public void Solution(bool isShow)
    {
        for (int i = 0; i < boxHintRootWidgets.Count; i++)
        {
            boxHintRootWidgets[i].gameObject.SetActive(isShow);
        }
    }

    /// <summary>
    /// Hides every hint root; called once the puzzle is cleared.
    /// </summary>
    private void StopHintAnimation()
    {
        for (int i = 0; i < boxHintRootWidgets.Count; i++)
        {
            boxHintRootWidgets[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Flags each piece cell as cleared, hides every shadow and moves each obstacle 1 unit along
    /// +z.
    /// </summary>
    public void ClearAnimation2() {
        BMSoundHelper.Play("se_blockani", false);

        for ( int i = 0 ; i < boxRootWidgets.Count ; ++i )
        {
            boxShadowRootWidgets[i].gameObject.SetActive(false);
            for ( int j = 0 ; j < boxRootWidgets[i].boxWidgets.Count ; ++j )
            {
                boxRootWidgets[i].boxWidgets[j].isClear = true;
            }
        }
        for ( int i = 0 ; i < hinderWidgets.Count ; ++i )
        {
            hinderWidgets[i].gameObject.transform.localPosition = hinderWidgets[i].gameObject.transform.localPosition + Vector3.forward * 1f;
        }
    }

    /// <summary>
    /// Starts a diagonal wave over the cells of placed pieces, each delayed by (x + y) / 20
    /// seconds, so cell (6,4) starts at 0.5. Returns the largest delay plus 0.4, which is 0.4 when
    /// nothing is placed.
    /// </summary>
    public float ClearAnimation() {
        BMSoundHelper.Play("clear_light", false);
        List<BoxWidgetHandler> animationBlocks = new List<BoxWidgetHandler>();
        float maxTime = 0f;
        for (int i = 0; i < boxRootWidgets.Count; i++)
        {
            if (boxRootWidgets[i].isSet)
            {
                for (int j = 0; j < boxRootWidgets[i].boxWidgets.Count; j++)
                {
                    animationBlocks.Add(boxRootWidgets[i].boxWidgets[j]);
                }
            }
        }

        for (int i = 0; i < animationBlocks.Count; i++)
        {
            Vector3 pos = this.transform.InverseTransformPoint(animationBlocks[i].transform.position);
            Point p = BlocksCoordinate.coordinate.coordinate.WorldToPuzzle(pos);
            float time = ((float)p.x + p.y) / 20f;
            if (maxTime < time)
            {
                maxTime = time;
            }
            StartCoroutine( CoClearAnimation( animationBlocks[i] , time ) );
        }

        return maxTime + 0.4f;
    }

    /// <summary>
    /// Waits the given delay, then plays that cell's clear animation.
    /// </summary>
    IEnumerator CoClearAnimation( BoxWidgetHandler block , float time )
    {
        yield return new WaitForSeconds( time );
        block.ClearAnimation();
    }

    /// <summary>
    /// Finds the first hint whose piece isn't solved, shows it, and moves the finger from the piece
    /// root to the hint. After a 0.2-second wait, a 1-second linear move and a 0.5-second pause, it
    /// calls itself again, looping until StopTutorial kills the tween id.
    /// </summary>
    public void StartTutorial()
    {
        HOTween.Kill("StartFingerAnimation");

        finger.gameObject.SetActive(false);

        Vector3 startPos = new Vector3();
        Vector3 endPos = new Vector3();

        bool found = false;

        for (int h = 0; h < boxHintRootWidgets.Count; h++)
        {
            bool isSolved = true;
            // The same cell-set comparison as UseHint decides whether this hint's piece is solved.
            int n = boardInfos.FindIndex(item => item.point == boxHintRootWidgets[h].points[0]);
            if (n < 0) 
            { 
                isSolved = false;
            }

            if (boardInfos[n].index < 0)
            {
                isSolved = false;
            }
            else if (boardInfos[n].index >= 0)
            {
                List<int> hintCells = new List<int>();
                for (int i = 0; i < boxHintRootWidgets[h].points.Count; i++)
                {
                    hintCells.Add(BlocksCoordinate.coordinate.coordinate.PuzzleToIndex(boxHintRootWidgets[h].points[i]));
                }
                List<int> pieceCells = new List<int>();
                for (int i = 0; i < boardInfos.Count; i++)
                {
                    if (boardInfos[n].index == boardInfos[i].index)
                    {
                        pieceCells.Add(BlocksCoordinate.coordinate.coordinate.PuzzleToIndex(boardInfos[i].point));
                    }
                }
                if (hintCells.Count == pieceCells.Count)
                {
                    hintCells.Sort((x, y) => x.CompareTo(y));
                    pieceCells.Sort((x, y) => x.CompareTo(y));
                    for (int i = 0; i < hintCells.Count; i++)
                    {
                        if (hintCells[i] != pieceCells[i])
                        {
                            isSolved = false;
                        }
                    }
                }
                else
                {
                    isSolved = false;
                }

            }

            if (!isSolved)
            {
                boxHintRootWidgets[h].gameObject.SetActive(true);
                boxHintRootWidgets[h].usedHint = true;

                // The finger runs from the piece's current root position to its hint root, at z
                // -50.
                startPos = boxRootWidgets[h].gameObject.transform.position;
                startPos.z = -50f;
                endPos = boxHintRootWidgets[h].gameObject.transform.position;
                endPos.z = -50f;
                found = true;
                break;
            }

        }

        if (found)
        {
            finger.transform.position = startPos;
            finger.gameObject.SetActive(true);
            Sequence seq = new Sequence(new SequenceParms().Id("StartFingerAnimation").OnComplete(() => {
                StartTutorial();
            }));
            seq.Insert( 0.2f , HOTween.To(finger.transform, 1f, new TweenParms().Prop("position" , endPos).Ease(EaseType.Linear)));
            seq.AppendInterval(0.5f);
            seq.Play();
        }

    }

    /// <summary>
    /// Hides the finger and kills its looping tween, which also stops the OnComplete restart.
    /// </summary>
    public void StopTutorial()
    {
        finger.gameObject.SetActive(false);
        HOTween.Kill("StartFingerAnimation");
    }

	/// <summary>
	/// Destroys every pooled widget and empties every list; the next LoadLevel creates all widgets
	/// anew.
	/// </summary>
	public void RemoveBoard() {
        ClearBoxRootWidget(0);
        ClearBoxHintRootWidget(0);
        ClearBoxShadowRootWidget(0);
        ClearBoxInitRootWidget(0);
        ClearHinderWidget(0);
        ClearInitBoardWidget(0);
        ClearBoardWidget(0);
	}
}
