/*
 * Builds and manages one multi-cell puzzle piece. SetData turns each byte of subBlock into a
 * puzzle point, places a pooled BoxWidgetHandler at that point's world position, trims surplus
 * boxes and picks the cell nearest the centroid as the rotation pivot. The points and boxWidgets
 * lists stay index-aligned, and points[0] is the anchor for every board query. The board methods
 * translate the piece so that points[0] lands on a given board point, then read or write
 * BoardInfo.index: rootIndex marks cells this piece owns and -1 marks a free cell. SetPoints
 * re-reads cell coordinates from the boxes' transforms after they move.
 */
using UnityEngine;
using System.Collections.Generic;
using SeltaVex;
using PriveLio.Diagnostics;

public class BoxRootWidgetHandler : MonoBehaviour, IWidget
{
	/// <summary>
	/// Puzzle cell indices for this piece, which SetData converts to points with IndexToPuzzle; one
	/// box is built per byte.
	/// </summary>
	[HideInInspector] public byte[] subBlock;
	/// <summary>
	/// Pool of child boxes reused across SetData calls; entry i draws points[i].
	/// </summary>
	[HideInInspector] public List<BoxWidgetHandler> boxWidgets	= new List<BoxWidgetHandler>();
	[HideInInspector] public bool usedHint						= false;
	[HideInInspector] public BoxWidgetHandler rotateRoot;
	[HideInInspector] public bool isSet							= false;
	
	/// <summary>
	/// Puzzle coordinates of the cells, index-aligned with boxWidgets; points[0] is the anchor that
	/// GetItemIndex moves onto a board point.
	/// </summary>
	public List<Point> points	= new List<Point>();

	[HideInInspector] public bool isPermitClick = true;

	private BlockType blockType;
	/// <summary>
	/// When true, SetData inverts the parity test that decides whether a cell is upright or
	/// flipped.
	/// </summary>
	private bool isReverse;
	private int colorIndex;
	private GameObject parent;
	/// <summary>
	/// Identifier written into BoardInfo.index for the cells this piece occupies; elsewhere, -1
	/// means a free cell.
	/// </summary>
	[HideInInspector] public int rootIndex	= -1;
		
	public void SetData (GameObject _parent, byte[] _subBlock, int _index, int _colorIndex, bool _isReverse, BlockType _blockType)
	{
		Debugger.Assert (_parent != null, "BoxRootWidgetHandler _parent != null");
		Debugger.Assert (_subBlock != null, "BoxRootWidgetHandler _subBlock != null");
		Debugger.Assert (colorIndex >= 0, "BoxRootWidgetHandler colorIndex >= 0");

		points.Clear();
		usedHint = false;

		rootIndex		= _index;
		
		subBlock		= _subBlock;
		parent			= _parent;
		isSet			= false;
		isPermitClick   = true;
		isReverse		= _isReverse;
		blockType		= _blockType;
		colorIndex		= _colorIndex;
		
		int count = 0;
		for (int i = 0; i < subBlock.Length; i++)
		{
			Point point = BlocksCoordinate.coordinate.coordinate.IndexToPuzzle (subBlock[i]);
			bool isUp = false;

			// Triangle orientation comes from coordinate parity. Normally an even x+y is upright,
			// so (2,2) is upright and (2,3) is flipped; reversed pieces swap this.
			if (_isReverse)
			{
				isUp = (point.x + point.y) % 2 != 0 ? true : false;
			}
			else
			{
				isUp = (point.x + point.y) % 2 == 0 ? true : false;
			}

			var blockPos = BlocksCoordinate.coordinate.coordinate.PuzzleToWorld(point.x, point.y);
			blockPos.z = -2;

			points.Add(point);
			
			// A new box is created only when the pool is shorter than the current cell count;
			// otherwise the existing box at this slot is reused.
			if (boxWidgets.Count - 1 < count)
			{
				var box	= Widget.Create<BoxWidgetHandler> ();
				boxWidgets.Add (box);
			}
			
			// The box is positioned in the parent's local space first and then reparented to this
			// root. Unity keeps the world position when reparenting, so the box stays where the
			// parent's coordinates put it.
			boxWidgets[count].transform.parent			= parent.transform;
			boxWidgets[count].transform.localPosition	= blockPos;
			boxWidgets[count].transform.localScale		= Vector3.one * BlocksCoordinate.coordinate.coordinate.size;
			// Only NORMAL boxes carry the "_box" tag; untagged boxes have their collider shrunk to
			// zero in BoxWidgetHandler.DoDataExchange.
			boxWidgets[count].tag						= blockType == BlockType.NORMAL ? "_box" : "Untagged";

			boxWidgets[count].SetData (colorIndex, isUp, blockType);
			
			boxWidgets[count].transform.parent			= transform;
			
			count++;
		}
		
		// Destroys the pooled boxes beyond the cell count. This must run before SetRotateRoot,
		// which indexes boxWidgets.
		ClearBox (count);
		SetOutline (false);
		SetRotateRoot ();
		DoDataExchange ();
		

	}
	
	public void DoDataExchange ()
	{
		
	}
	
	/// <summary>
	/// Picks as pivot the cell with the smallest Manhattan distance to the mean of all points. For
	/// (0,0),(1,0),(2,0) the mean is (1,0), so index 1 wins. Ties keep the earlier cell because the
	/// comparison is strict.
	/// </summary>
	private void SetRotateRoot ()
	{
		int sumX = 0;
		int sumY = 0;
		for (int i = 0; i < points.Count; i++)
		{
			sumX += points[i].x;
			sumY += points[i].y;
		}

		float avgX = sumX / (float)points.Count;
		float avgY = sumY / (float)points.Count;

		float distance = 9999;
		int index = 0;
		
		for (int i = 0; i < points.Count; i++)
		{
			float value = Mathf.Abs (points[i].x - avgX) + Mathf.Abs (points[i].y - avgY);
			if (distance > value)
			{
				distance = value;
				index = i;
			}
		}

		rotateRoot = boxWidgets[index];
	}
	
	/// <summary>
	/// Returns the pivot's world position shifted half a cell height up for an upright box and down
	/// for a flipped one.
	/// </summary>
	public Vector3 GetRotatePosition()
	{
		Vector3 rotatePos = rotateRoot.transform.position;

		if(rotateRoot.isUp)
			rotatePos.y += (BlocksCoordinate.coordinate.initCoordinate.SizeY / 2);
		else
			rotatePos.y -= (BlocksCoordinate.coordinate.initCoordinate.SizeY / 2);

		return rotatePos;
	}
	
	/// <summary>
	/// Destroys the boxes from index onward and drops them from the pool; the default of 0 removes
	/// every box. The points list is not trimmed here.
	/// </summary>
	public void ClearBox (int index = 0)
	{
		for (int i = index; i < boxWidgets.Count; i++)
		{
			Destroy (boxWidgets[i].gameObject);
		}
		
		boxWidgets.RemoveRange (index, boxWidgets.Count - index);
	}
	
	/// <summary>
	/// Marks each on-board cell of the piece placed at currentRootPoint, plus that cell's neighbors
	/// for the current game mode. Cells get rootIndex when isSet is true and -1 otherwise. A cell
	/// that falls off the board is skipped together with its neighbors, and a game mode not listed
	/// here marks no neighbors.
	/// </summary>
	public void SetInitValidPosition (List<BoardInfo> boardInfos, Point currentRootPoint, bool isSet)
	{
		Debugger.Assert (boardInfos != null, "BoxRootWidgetHandler boardInfos != null");
		
		for (int i = 0; i < points.Count; i++)
		{
			Point point;
			int index = GetItemIndex (out point, boardInfos, currentRootPoint, i);

			if (index >= 0)
			{
				if (isSet)
				{
					boardInfos[index].index = rootIndex;
				}
				else
				{
					boardInfos[index].index = -1;
				}

				List<Point> neighborPoints = new List<Point>();

				if (GameMode.gameMode == GameType.TRIANGLE)
				{
					neighborPoints = GetNeighborPoints(point);
				}
				else if (GameMode.gameMode == GameType.SQUARE)
				{
					neighborPoints = GetSquareNeighborPoints(point);
				}
				else if (GameMode.gameMode == GameType.HEXA)
				{
					neighborPoints = GetHexaNeighborPoints(point);
				}

				
				for (int j = 0; j < neighborPoints.Count; j++)
				{
					Point neighborPoint = neighborPoints[j];
					// Neighbors missing from boardInfos, such as those past an edge, are ignored.
					int neighborIndex = boardInfos.FindIndex(item => item.point == neighborPoint);

					if(neighborIndex >= 0)
					{
						if (isSet)
						{
							boardInfos[neighborIndex].index = rootIndex;
						}
						else
						{
							boardInfos[neighborIndex].index = -1;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Triangle neighbors are ten fixed offsets plus two more at x±2: on the row below for an
	/// upright cell (even x+y) or on the row above for a flipped one, twelve points in all. Parity
	/// here is not adjusted for reversed pieces.
	/// </summary>
	private List<Point> GetNeighborPoints (Point point)
	{
		List<Point> points = new List<Point>();
		points.Add(new Point(point.x - 1, point.y));
		points.Add(new Point(point.x + 1, point.y));
		points.Add(new Point(point.x - 2, point.y));
		points.Add(new Point(point.x + 2, point.y));
		points.Add(new Point(point.x, point.y + 1));
		points.Add(new Point(point.x, point.y - 1));
		points.Add(new Point(point.x - 1, point.y - 1));
		points.Add(new Point(point.x - 1, point.y + 1));
		points.Add(new Point(point.x + 1, point.y - 1));
		points.Add(new Point(point.x + 1, point.y + 1));

		bool isUp = (point.x + point.y) % 2 == 0 ? true : false;

		if (isUp)
		{
			points.Add(new Point(point.x - 2, point.y - 1));
			points.Add(new Point(point.x + 2, point.y - 1));
		}
		else
		{
			points.Add(new Point(point.x - 2, point.y + 1));
			points.Add(new Point(point.x + 2, point.y + 1));
		}
		return points;
	}

	/// <summary>
	/// Square neighbors are the eight cells around point, diagonals included.
	/// </summary>
	private List<Point> GetSquareNeighborPoints(Point point)
	{
		return new List<Point>()
		{
			new Point(point.x - 1, point.y),
			new Point(point.x + 1, point.y),
			new Point(point.x, point.y + 1),
			new Point(point.x, point.y - 1),
			new Point(point.x - 1, point.y - 1),
			new Point(point.x - 1, point.y + 1),
			new Point(point.x + 1, point.y - 1),
			new Point(point.x + 1, point.y + 1)
		};
	}

	/// <summary>
	/// Hex neighbors in a column-offset layout: even columns take side neighbors at rows y and y-1,
	/// odd columns at rows y and y+1, plus the cells directly above and below. For (2,5) the side
	/// neighbors are (1,5),(1,4),(3,5),(3,4).
	/// </summary>
	private List<Point> GetHexaNeighborPoints(Point point)
	{
		List<Point> points = new List<Point>();
		
		points.Add(new Point(point.x - 1, point.y + (point.x % 2 == 0 ? 0 : 1)));
		points.Add(new Point(point.x - 1, point.y - (point.x % 2 == 0 ? 1 : 0)));
		points.Add(new Point(point.x + 1, point.y + (point.x % 2 == 0 ? 0 : 1)));
		points.Add(new Point(point.x + 1, point.y - (point.x % 2 == 0 ? 1 : 0)));
		points.Add(new Point(point.x, point.y + 1));
		points.Add(new Point(point.x, point.y - 1));
		
		return points;
	}
	
	/// <summary>
	/// Marks only the covered on-board cells with rootIndex; neighbors and off-board cells are left
	/// untouched.
	/// </summary>
	public void SetValidPosition (List<BoardInfo> boardInfos, Point currentRootPoint)
	{
		Debugger.Assert (boardInfos != null, "BoxRootWidgetHandler boardInfos != null");

		for (int i = 0; i < points.Count; i++)
		{
			Point point;
			int index = GetItemIndex (out point, boardInfos, currentRootPoint, i);
			
			if (index >= 0)
			{
				boardInfos[index].index = rootIndex;
			}
		}
	}
	
	/// <summary>
	/// Frees every board cell holding rootIndex, which also clears the neighbor marks written by
	/// SetInitValidPosition.
	/// </summary>
	public void RemoveLastPosition (List<BoardInfo> boardInfos)
	{
		boardInfos.ForEach (item => {	if (item.index == rootIndex) item.index = -1; });
	}
	
	/// <summary>
	/// Returns false as soon as a cell lands off the board or on a cell whose index is 0 or more.
	/// In triangle mode the anchor cell's orientation must also match the board cell's isUp.
	/// </summary>
	public bool IsValidPosition (List<BoardInfo> boardInfos, Point currentRootPoint)
	{
		Debugger.Assert (boardInfos != null, "BoxRootWidgetHandler boardInfos != null");

		for (int i = 0; i < points.Count; i++)
		{
			Point point;
			int index = GetItemIndex (out point, boardInfos, currentRootPoint, i);
			
			if (index < 0)
			{
				return false;
			}
			
			if (boardInfos[index].index >= 0)
			{
				return false;
			}

			if(i == 0 && boardInfos[index].isUp != boxWidgets[0].isUp)
			{
				if(GameMode.gameMode == GameType.TRIANGLE)
				{
					return false;
				}
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Moves points[index] by the offset that takes points[0] onto currentRootPoint and returns the
	/// matching boardInfos index, or -1 if there is none. The moved point is also returned through
	/// gapPoint.
	/// </summary>
	private int GetItemIndex (out Point gapPoint, List<BoardInfo> boardInfos, Point currentRootPoint, int index)
	{
		int gapX = currentRootPoint.x - points[0].x;
		int gapY = currentRootPoint.y - points[0].y;
		
		// In hex mode, shifting by an odd number of columns changes the row offset between
		// columns. With points[0]=(2,3) and currentRootPoint=(5,4), the gap is (3,1). A cell at
		// (3,3) is in an odd column under an even anchor, so it gains one row and maps to (6,5),
		// while a cell at (2,4) maps to (5,5).
		if (GameMode.gameMode == GameType.HEXA)
		{
			int dY = gapY;

			if (points[0].x % 2 == 0)
			{
				if (points[index].x % 2 != 0 && gapX % 2 != 0)
				{
					dY++;
				}
			}

			if (points[0].x % 2 != 0)
			{
				if (points[index].x % 2 == 0 && gapX % 2 != 0)
				{
					dY--;
				}
			}

		
			gapPoint = new Point (points[index].x + gapX, points[index].y + dY);
		}
		else
		{
			gapPoint = new Point (points[index].x + gapX, points[index].y + gapY);
		}

		Point point						= new Point (gapPoint.x, gapPoint.y);
		return boardInfos.FindIndex (item => item.point == point);
	}
	
	public void SetOutline (bool isShow)
	{
		for (int i = 0; i < boxWidgets.Count; i++)
		{
			boxWidgets[i].SetOutline (isShow);
		}
	}
	
	/// <summary>
	/// Recomputes each point from its box's position relative to initPoint. The box is briefly
	/// reparented there so that localPosition is in initPoint's space for WorldToPuzzle, then
	/// returned to this root. With isRotate, each box's orientation is flipped through SetData,
	/// which also resets that box's fall state.
	/// </summary>
	public void SetPoints (GameObject initPoint, bool isRotate = false)
	{
		for (int i = 0; i < boxWidgets.Count; i++)
		{
			boxWidgets[i].transform.parent			= initPoint.transform;
			Point point								= BlocksCoordinate.coordinate.initCoordinate.WorldToPuzzle (boxWidgets[i].transform.localPosition);
			points[i] 								= new Point (point.x, point.y);
			boxWidgets[i].transform.parent			= transform;

			if(isRotate)
			{
				boxWidgets[i].SetData (colorIndex, !boxWidgets[i].isUp, blockType);
			}
		}
	}
	
	/// <summary>
	/// Dims each box whose point equals any point of targetWidget to white at alpha 100 of 255; the
	/// inner loop stops at the first match.
	/// </summary>
	public void SetOverlapColor (BoxRootWidgetHandler targetWidget)
	{
		Debugger.Assert (targetWidget != null, "BoxRootWidgetHandler targetWidget != null");

		for (int i = 0; i < points.Count; i++)
		{
			for (int j = 0; j < targetWidget.points.Count; j++)
			{
	
				if(targetWidget.points[j] == points[i])
				{
					boxWidgets[i].sprite.color = new Color32(255, 255, 255, 100);
					break;
				}
			}
		}
	}
}
