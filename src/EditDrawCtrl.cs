/*
 * Level-board editor on the triangular grid given by BlocksCoordinate's default coordinate. While
 * a mouse button is held, each frame places a tile (left), removes an entry (right) or places an
 * obstacle (middle) under the cursor. Every placed cell is one EditInfo in editInfo together with
 * its widget, and each edit path ends in UpdateCurrentTileCount, which reports the non-obstacle
 * count through onUpdateTileCount. LoadLevelDraw and SetRandomBoard rebuild editInfo after ReSet.
 * GetBoard and IsReverse read it back for saving, and DebugBoard prints the last GetBoard result.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditDrawCtrl : MonoBehaviour
{
    /// <summary>
    /// Holds the last grid built by GetBoard; DebugBoard reads it, so GetBoard must run first.
    /// </summary>
    [HideInInspector]
    public int[][] board;

    public GameObject bottomPosition;
    public GameObject topPosition;
    public Camera viewCamera;

    public GameObject boardBg;
    public GameObject defualtboardBg;

    public System.Action<string> onUpdateTileCount = null;

    /// <summary>
    /// Set only by GetBoard to the exported grid's column and row counts.
    /// </summary>
    private int width;
    private int height;

    public bool isHinder = false;

    public BoardWidgetHandler boardWidget;
    public HinderWidgetHandler hinderWidget;
    private List<BoardWidgetHandler> defaultboardWidgets = new List<BoardWidgetHandler>();
    private List<BoardWidgetHandler> defaultInitboardWidgets = new List<BoardWidgetHandler>();
    private List<EditInfo> editInfo = new List<EditInfo>();

    /// <summary>
    /// One placed cell: every creating path sets boardWidget when isHinder is false and
    /// hinderWidget when it is true.
    /// </summary>
    private class EditInfo
    {
        public Point point = new Point();
        public bool isHinder = false;
        public BoardWidgetHandler boardWidget = null;
        public HinderWidgetHandler hinderWidget = null;
    }

    void Start()
    {
        DefaultBoardMake();
    }

    void Update()
    {
        // Only one button is handled per frame, with left over right over middle, and it runs
        // every frame while held, so dragging paints continuously.
        if (Input.GetKey(KeyCode.Mouse0))
        {
            OnMouseLeftDrag(Input.mousePosition);
        }
        else if (Input.GetKey(KeyCode.Mouse1))
        {
            OnMouseRightDrag(Input.mousePosition);
        }
        else if (Input.GetKey(KeyCode.Mouse2))
        {
            OnMouseWhillDrag(Input.mousePosition);
        }
    }

    public Point point = new Point();
    private void OnMouseLeftDrag(Vector3 mousePosition)
    {
        Vector3 _mousePosition = viewCamera.ScreenToWorldPoint(mousePosition);
        _mousePosition -= transform.localPosition;
        Point point = BlocksCoordinate.coordinate.defaultCoordinate.WorldToPuzzle(_mousePosition);
        // The (x + y) parity picks the widget variant: (2,4) gives true and (2,3) gives false.
        bool isColorChange = (point.x + point.y) % 2 == 0 ? true : false;
        int index = editInfo.FindIndex(item => item.point == point);

        if (point.x > BlocksCoordinate.coordinate.defaultCoordinate.width - 1 || point.x < 0
            || point.y > BlocksCoordinate.coordinate.defaultCoordinate.height - 1 || point.y < 0)
            return;
        // An existing tile at this point makes the call a no-op, so holding the button over placed
        // tiles adds no duplicates; an obstacle there is replaced by the tile.
        if (editInfo.Count > 0 && index >= 0 && editInfo[index].isHinder == false)
            return;
        if (editInfo.Count > 0 && index >= 0 && editInfo[index].isHinder == true)
            DeleteIndex(index);

        Vector3 boardPosition = BlocksCoordinate.coordinate.defaultCoordinate.PuzzleToWorld(point.x, point.y);
        boardPosition.z = 0;
        BoardWidgetHandler tempBoardWidget = Widget.Create<BoardWidgetHandler>();
        tempBoardWidget.transform.parent = boardBg.transform;
        // Tiles sit at local z -1 while obstacles stay at z 0, so the two kinds are on different
        // depths.
        tempBoardWidget.transform.localPosition = boardPosition + Vector3.back * 1;
        tempBoardWidget.transform.localScale = Vector3.one * BlocksCoordinate.coordinate.defaultCoordinate.size;
        tempBoardWidget.SetData(isColorChange,true);
        tempBoardWidget.name = "board";
        EditInfo editInfoTemp = new EditInfo();
        editInfoTemp.point = point;
        editInfoTemp.isHinder = false;
        editInfoTemp.boardWidget = tempBoardWidget;
        editInfo.Add(editInfoTemp);
        UpdateCurrentTileCount();
    }

    private void OnMouseRightDrag(Vector3 mousePosition)
    {
        Vector3 _mousePosition = viewCamera.ScreenToWorldPoint(mousePosition);
        _mousePosition -= transform.localPosition;
        Point point = BlocksCoordinate.coordinate.defaultCoordinate.WorldToPuzzle(_mousePosition);

        // Needs no bounds check, since it only removes a point that already has an entry.
        if (editInfo.Count <= 0 || editInfo.FindIndex(item => item.point == point) < 0)
            return;
        int index = editInfo.FindIndex(item => item.point == point);
        DeleteIndex(index);
    }

    private void OnMouseWhillDrag(Vector3 mousePosition)
    {
        Vector3 _mousePosition = viewCamera.ScreenToWorldPoint(mousePosition);
        _mousePosition -= transform.localPosition;
        Point point = BlocksCoordinate.coordinate.defaultCoordinate.WorldToPuzzle(_mousePosition);

        int index = editInfo.FindIndex(item => item.point == point);

        if (point.x > BlocksCoordinate.coordinate.defaultCoordinate.width - 1 || point.x < 0
            || point.y > BlocksCoordinate.coordinate.defaultCoordinate.height - 1 || point.y < 0)
            return;
        // Mirror of the left-drag path: an existing obstacle makes this a no-op and an existing
        // tile is replaced.
        if (editInfo.Count > 0 && index >= 0 && editInfo[index].isHinder == true)
            return;
        if (editInfo.Count > 0 && index >= 0 && editInfo[index].isHinder == false)
            DeleteIndex(index);

        Vector3 boardPosition = BlocksCoordinate.coordinate.defaultCoordinate.PuzzleToWorld(point.x, point.y);
        boardPosition.z = 0;
        HinderWidgetHandler tempHinderWidget = Widget.Create<HinderWidgetHandler>();
        tempHinderWidget.transform.parent = boardBg.transform;
        tempHinderWidget.transform.localPosition = boardPosition;
        tempHinderWidget.transform.localScale = Vector3.one * BlocksCoordinate.coordinate.defaultCoordinate.size;
        tempHinderWidget.name = "hinder";
        bool isColorChage = (point.x + point.y) % 2 == 0 ? true : false;
        tempHinderWidget.SetData(isColorChage);
        EditInfo editInfoTemp = new EditInfo();
        editInfoTemp.point = point;
        editInfoTemp.isHinder = true;
        editInfoTemp.hinderWidget = tempHinderWidget;
        editInfo.Add(editInfoTemp);
        UpdateCurrentTileCount();
    }

    /// <summary>
    /// Destroys whichever widget the entry owns before removing it, so no orphaned widget stays
    /// under boardBg; index must be a valid position in editInfo.
    /// </summary>
    private void DeleteIndex(int index)
    {
        if (editInfo[index].boardWidget != null)
        {
            Destroy(editInfo[index].boardWidget.gameObject);
        }
        if (editInfo[index].hinderWidget != null)
        {
            Destroy(editInfo[index].hinderWidget.gameObject);
        }
        editInfo.RemoveAt(index);
        UpdateCurrentTileCount();
    }

	/// <summary>
	/// Builds a faint guide grid (alpha 0.3) covering every default-coordinate cell under
	/// defualtboardBg. These widgets are not recorded in editInfo, so ReSet leaves them and
	/// GetBoard never exports them.
	/// </summary>
	private void DefaultBoardMake()
	{
		for (int i = 0; i < BlocksCoordinate.coordinate.defaultCoordinate.width; i++)
		{
			for (int j = 0; j < BlocksCoordinate.coordinate.defaultCoordinate.height; j++)
			{
				Vector3 boardPosition = BlocksCoordinate.coordinate.defaultCoordinate.PuzzleToWorld(i, j);
				boardPosition.z = 0;
				defaultboardWidgets.Add(Widget.Create<BoardWidgetHandler>());
				defaultboardWidgets[defaultboardWidgets.Count - 1].transform.parent = defualtboardBg.transform;
				defaultboardWidgets[defaultboardWidgets.Count - 1].transform.localPosition = boardPosition;
				defaultboardWidgets[defaultboardWidgets.Count - 1].transform.localScale = Vector3.one * BlocksCoordinate.coordinate.defaultCoordinate.size;
				defaultboardWidgets[defaultboardWidgets.Count - 1].name = "board";
				defaultboardWidgets[defaultboardWidgets.Count - 1].sprite.color = new Color(1, 1, 1, 0.3f);

				bool isColorChange = (i + j) % 2 == 0 ? true : false;
				defaultboardWidgets[defaultboardWidgets.Count - 1].SetData(isColorChange, false);
			}
		}
	}

	/// <summary>
	/// Same guide-grid construction for initCoordinate, fainter (alpha 0.1), with its widgets named
	/// "initBoard" and kept in defaultInitboardWidgets.
	/// </summary>
	private void DefaultInitBoardMake()
	{
		for (int i = 0; i < BlocksCoordinate.coordinate.initCoordinate.width; i++)
		{
			for (int j = 0; j < BlocksCoordinate.coordinate.initCoordinate.height; j++)
			{
				Vector3 boardPosition = BlocksCoordinate.coordinate.initCoordinate.PuzzleToWorld(i, j);
				boardPosition.z = 0;
				defaultInitboardWidgets.Add(Widget.Create<BoardWidgetHandler>());
				defaultInitboardWidgets[defaultInitboardWidgets.Count - 1].transform.parent = defualtboardBg.transform;
				defaultInitboardWidgets[defaultInitboardWidgets.Count - 1].transform.localPosition = boardPosition;
				defaultInitboardWidgets[defaultInitboardWidgets.Count - 1].transform.localScale = Vector3.one * BlocksCoordinate.coordinate.initCoordinate.size;
				defaultInitboardWidgets[defaultInitboardWidgets.Count - 1].name = "initBoard";
				defaultInitboardWidgets[defaultInitboardWidgets.Count - 1].sprite.color = new Color(1, 1, 1, 0.1f);

				bool isColorChange = (i + j) % 2 == 0 ? true : false;
				defaultInitboardWidgets[defaultInitboardWidgets.Count - 1].SetData(isColorChange, false);
			}
		}
	}

    public void LoadLevelDraw(Data.Level loadLevelDraw)
    {
        ReSet();
        // Stored indices are decoded with a TriangleCoordinate sized like the saved level, then
        // drawn on the default coordinate, so a saved cell keeps its grid position rather than its
        // index.
        TriangleCoordinate loadTriangle = new TriangleCoordinate();
        loadTriangle.width = loadLevelDraw.width;
        loadTriangle.height = loadLevelDraw.height;

        // Walks the first blockcount index arrays of level as tiles; there is no duplicate check
        // here, so two indices that decode to one point give two entries.
        for (int i = 0; i < loadLevelDraw.blockcount; i++)
        {
            for (int j = 0; j < loadLevelDraw.level[i].Length; j++)
            {
                Point point = loadTriangle.IndexToPuzzle(loadLevelDraw.level[i][j]);
                // Reversed levels shift every point one column right, so a cell that decodes to
                // (0,0) is drawn at (1,0); the same shift is applied to obstacles below.
                if (loadLevelDraw.isReverse)
                    point.x += 1;

                bool isColorChange = (point.x + point.y) % 2 == 0 ? true : false;
                Vector3 boardPosition = BlocksCoordinate.coordinate.defaultCoordinate.PuzzleToWorld(point.x, point.y);
                boardPosition.z = 0;
                BoardWidgetHandler tempBoardWidget = Widget.Create<BoardWidgetHandler>();
                tempBoardWidget.transform.parent = boardBg.transform;
                tempBoardWidget.transform.localPosition = boardPosition + Vector3.back * 1;
                tempBoardWidget.transform.localScale = Vector3.one * BlocksCoordinate.coordinate.defaultCoordinate.size;
                tempBoardWidget.SetData(isColorChange, true);
                tempBoardWidget.name = "board";
                EditInfo editInfoTemp = new EditInfo();
                editInfoTemp.point = point;
                editInfoTemp.isHinder = false;
                editInfoTemp.boardWidget = tempBoardWidget;
                editInfo.Add(editInfoTemp);
            }
        }
        for (int i = 0; i < loadLevelDraw.hinder.Length; i++)
        {
            Point point = loadTriangle.IndexToPuzzle(loadLevelDraw.hinder[i]);
            if (loadLevelDraw.isReverse)
                point.x += 1;

            bool isColorChange = (point.x + point.y) % 2 == 0 ? true : false;
            Vector3 boardPosition = BlocksCoordinate.coordinate.defaultCoordinate.PuzzleToWorld(point.x, point.y);
            boardPosition.z = 0;
            HinderWidgetHandler tempHinderWidget = Widget.Create<HinderWidgetHandler>();
            tempHinderWidget.transform.parent = boardBg.transform;
            tempHinderWidget.transform.localPosition = boardPosition;
            tempHinderWidget.transform.localScale = Vector3.one * BlocksCoordinate.coordinate.defaultCoordinate.size;
            tempHinderWidget.SetData(isColorChange);
            tempHinderWidget.name = "hinder";
            EditInfo editInfoTemp = new EditInfo();
            editInfoTemp.point = point;
            editInfoTemp.isHinder = true;
            editInfoTemp.hinderWidget = tempHinderWidget;
            editInfo.Add(editInfoTemp);
        }
        // The tile count is reported once, after all tiles and obstacles are placed.
        UpdateCurrentTileCount();
    }

    public void SetRandomBoard(int min, int max, int blockcount)
    {
        ReSet();

        // The integer Random.Range excludes its upper bound, hence the +1; min 3, max 5 and
        // blockcount 2 give between 6 and 10 tiles.
        int boardcount = Random.Range(min * blockcount, max * blockcount + 1);

        int pointX = BlocksCoordinate.coordinate.defaultCoordinate.width / 2;
        int pointY = BlocksCoordinate.coordinate.defaultCoordinate.height / 2;

        // Growth starts at the grid centre, e.g. (4,3) on a 9×7 grid; a boardcount of 1 or less
        // leaves only this tile.
        SetRandomOneBoard(new Point(pointX, pointY));

        // Grows from the centre by attaching to random free neighbours; when a picked tile has
        // none, the step is retried while any tile still has a free neighbour.
        for (int i = 1; i < boardcount; i++)
        {
            // When no tile has a free neighbour, neither branch runs and the loop ends with fewer
            // tiles than boardcount.
            int index = Random.Range(0, editInfo.Count);
            List<Point> points = GetNeighborPoints(editInfo[index].point);
            if (points.Count > 0)
                SetRandomOneBoard(points[Random.Range(0, points.Count)]);
            else if (editInfo.Exists(item => GetNeighborPoints(item.point).Count > 0))
                i--;
        }
        UpdateCurrentTileCount();
    }

    /// <summary>
    /// Places a tile without a duplicate check and without updating the count; callers pass free
    /// points from GetNeighborPoints and report the count themselves.
    /// </summary>
    private void SetRandomOneBoard(Point point)
    {
        bool isColorChange = (point.x + point.y) % 2 == 0 ? true : false;

        Vector3 boardPosition = BlocksCoordinate.coordinate.defaultCoordinate.PuzzleToWorld(point.x, point.y);
        BoardWidgetHandler tempBoardWidget = Widget.Create<BoardWidgetHandler>();
        tempBoardWidget.transform.parent = boardBg.transform;
        tempBoardWidget.transform.localPosition = boardPosition + Vector3.back * 1;
        tempBoardWidget.transform.localScale = Vector3.one * BlocksCoordinate.coordinate.defaultCoordinate.size;
        tempBoardWidget.SetData(isColorChange, true);
        tempBoardWidget.name = "board";
        EditInfo editInfoTemp = new EditInfo();
        editInfoTemp.point = point;
        editInfoTemp.isHinder = false;
        editInfoTemp.boardWidget = tempBoardWidget;
        editInfo.Add(editInfoTemp);
    }

    /// <summary>
    /// Triangular adjacency: each cell joins its left and right cells plus one vertical cell, above
    /// for odd x + y and below for even. For (3,2) the candidates are (3,3), (4,2) and (2,2); only
    /// in-bounds points with no entry of either kind are returned.
    /// </summary>
    private List<Point> GetNeighborPoints(Point point)
    {
        List<Point> tempPoints = new List<Point>();
        bool isColorChange = (point.x + point.y) % 2 == 0 ? true : false;
        if (isColorChange == false && point.y + 1 < BlocksCoordinate.coordinate.defaultCoordinate.height
            && editInfo.FindIndex(item => item.point == new Point(point.x, point.y + 1)) < 0)
            tempPoints.Add(new Point(point.x, point.y + 1));
        if (isColorChange == true && point.y - 1 >= 0
            && editInfo.FindIndex(item => item.point == new Point(point.x, point.y - 1)) < 0)
            tempPoints.Add(new Point(point.x, point.y - 1));
        if (point.x + 1 < BlocksCoordinate.coordinate.defaultCoordinate.width
            && editInfo.FindIndex(item => item.point == new Point(point.x + 1, point.y)) < 0)
            tempPoints.Add(new Point(point.x + 1, point.y));
        if (point.x - 1 >= 0
            && editInfo.FindIndex(item => item.point == new Point(point.x - 1, point.y)) < 0)
            tempPoints.Add(new Point(point.x - 1, point.y));
        return tempPoints;
    }

    /// <summary>
    /// Exports a bounding-box grid: 0 tile, -2 obstacle, -1 empty; with nothing placed the grid
    /// is empty.
    /// </summary>
    public int[][] GetBoard()
    {
        // Works on copies, so the odd-column shift below never moves the editor's own points.
        List<EditInfo> tempEditInfo = new List<EditInfo>();
        for (int i = 0; i < editInfo.Count; i++)
        {
            EditInfo tempInfo = new EditInfo();
            tempInfo.point = new Point(editInfo[i].point.x, editInfo[i].point.y);
            tempInfo.isHinder = editInfo[i].isHinder;
            tempEditInfo.Add(tempInfo);
        }

        int _minx = 9999;
        int _maxx = -9999;
        int _miny = 9999;
        int _maxy = -9999;

        for (int i = 0; i < editInfo.Count; i++)
        {
            if (editInfo[i].point.x < _minx)
                _minx = editInfo[i].point.x;
            if (editInfo[i].point.x > _maxx)
                _maxx = editInfo[i].point.x;
            if (editInfo[i].point.y < _miny)
                _miny = editInfo[i].point.y;
            if (editInfo[i].point.y > _maxy)
                _maxy = editInfo[i].point.y;
        }

        // Compares the world heights of columns _minx and _minx + 1 on row 0; when the left column
        // is higher, odd columns move up one row and the bounds are recomputed. For example, (3,2)
        // becomes (3,3) and (2,2) stays.
        Vector3 top = BlocksCoordinate.coordinate.defaultCoordinate.PuzzleToWorld(_minx, 0);
        Vector3 bottom = BlocksCoordinate.coordinate.defaultCoordinate.PuzzleToWorld(_minx + 1, 0);
        if (top.y > bottom.y)
        {
            for (int i = 0; i < tempEditInfo.Count; i++)
            {
                if (tempEditInfo[i].point.x % 2 != 0)
                {
                    tempEditInfo[i].point = new Point(tempEditInfo[i].point.x, tempEditInfo[i].point.y + 1);
                }
            }
            _minx = 9999;
            _maxx = -9999;
            _miny = 9999;
            _maxy = -9999;

            for (int i = 0; i < tempEditInfo.Count; i++)
            {
                if (tempEditInfo[i].point.x < _minx)
                    _minx = tempEditInfo[i].point.x;
                if (tempEditInfo[i].point.x > _maxx)
                    _maxx = tempEditInfo[i].point.x;
                if (tempEditInfo[i].point.y < _miny)
                    _miny = tempEditInfo[i].point.y;
                if (tempEditInfo[i].point.y > _maxy)
                    _maxy = tempEditInfo[i].point.y;
            }
        }

        width = Mathf.Max(0, _maxx - _minx + 1);
        height = Mathf.Max(0, _maxy - _miny + 1);

        // The grid is column-major: board[i][j] is the cell at (i + _minx, j + _miny), so
        // board[0][0] is the bounding box's lower-left corner.
        board = new int[width][];

        for (int i = 0; i < width; i++)
        {
            board[i] = new int[height];
            for (int j = 0; j < height; j++)
            {
                // Looks each grid cell up by a linear search over all entries.
                int index = tempEditInfo.FindIndex(item => item.point == new Point(i + _minx, j + _miny));
                if (index >= 0 && tempEditInfo[index].isHinder == false)
                    board[i][j] = 0;
                else if (index >= 0 && tempEditInfo[index].isHinder == true)
                    board[i][j] = -2;
                else
                    board[i][j] = -1;
            }
        }

        return board;
    }

    /// <summary>
    /// Reverse is the parity of the smallest x plus the smallest y, taken separately and from
    /// unshifted points; min x 1 and min y 2 give 3, so true. With no entries the sum is 19998, so
    /// false.
    /// </summary>
    public bool IsReverse()
    {
        int minx = 9999;
        int miny = 9999;
        for (int i = 0; i < editInfo.Count; i++)
        {
            if (editInfo[i].point.x < minx)
                minx = editInfo[i].point.x;
            if (editInfo[i].point.y < miny)
                miny = editInfo[i].point.y;
        }

        return (minx + miny) % 2 == 0 ? false : true;
    }

    /// <summary>
    /// Clears only the placed cells; the guide grid from DefaultBoardMake stays.
    /// </summary>
    public void ReSet()
    {
        for (int i = 0; i < editInfo.Count; i++)
        {
            if (editInfo[i].boardWidget != null)
            {
                Destroy(editInfo[i].boardWidget.gameObject);
            }
            if (editInfo[i].hinderWidget != null)
            {
                Destroy(editInfo[i].hinderWidget.gameObject);
            }
        }
        editInfo.Clear();
        UpdateCurrentTileCount();
    }

    public void DebugBoard()
    {
        string debug = string.Empty;
        // Prints the top row first, so the text reads with y increasing upward.
        for (int j = height - 1; j >= 0; j--)
        {
            debug += "\n";
            for (int i = 0; i < width; i++)
            {
                debug += board[i][j] + " ";
            }
        }
        Debug.Log(debug);
    }

    public void UpdateCurrentTileCount()
    {
        int tileCount = 0;
        for (int i = 0; i < editInfo.Count; i++)
        {
            // Only non-obstacle entries count, so a board with 5 tiles and 2 obstacles reports
            // "Tile : 5".
            if (editInfo[i] != null && editInfo[i].isHinder == false)
                tileCount++;
        }
        string tileCountString = "Tile : " + tileCount;

        if (onUpdateTileCount != null)
            onUpdateTileCount(tileCountString);
    }
}
