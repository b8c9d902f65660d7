/*
 * Finds and reserves a place on a board for a block whose cells arrive as byte indices. SetData
 * turns the indices into puzzle points, with the first point as the root, and records the root's
 * triangle orientation. IsValidPosition shifts every point so the root lands on a candidate board
 * point, then checks that each target cell exists and is free. PixBlockPosition scans candidates
 * row by row for the first fit. SetInitValidPosition then stamps the block's cells and their
 * neighbours with rootIndex, or clears them to -1. The boardInfos list is shared state: a cell
 * with a non-negative index blocks later placements.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One board cell: its puzzle point, its triangle orientation, and in index either -1 for free or
/// the rootIndex of the block that occupies or borders it.
/// </summary>
public class BoardInfo
{
	public bool isUp = false;
	public Point point = new Point();
	public int index = -1;
}

public class CheckVaildInitPosition
{
	public byte[] subBlock;
	/// <summary>
	/// Puzzle points of subBlock in the same order; points[0] is the root that every offset is
	/// measured from.
	/// </summary>
	public List<Point> points = new List<Point>();

	bool isReverse = false;
	/// <summary>
	/// Orientation the root cell needs in TRIANGLE mode, set by SetData from the first point.
	/// </summary>
	bool isUp = false;
	int rootIndex = 0;

	public void SetData( byte[] _subBlock, int _index, bool _isReverse )
	{
		points.Clear();

		subBlock = _subBlock;
		isReverse = _isReverse;
		rootIndex = _index;

		for( int i = 0; i < subBlock.Length; i++ )
		{
			Point p = BlocksCoordinate.coordinate.coordinate.IndexToPuzzle(subBlock[i]);
			
			if( i == 0 )
			{
				if( _isReverse )
				{
					// Even x+y means an up cell unless the block is reversed; e.g. (3,1) sums to
					// 4, so isUp is true normally and false when reversed.
					isUp = ( p.x + p.y ) % 2 == 0 ? false : true;
				}
				else
				{
					isUp = ( p.x + p.y ) % 2 == 0 ? true : false;
				}
			}
			
			points.Add( p );
		}
	}

	/// <summary>
	/// Returns false as soon as a shifted cell falls off the board or lands on a cell with a
	/// non-negative index. Only the root's orientation is tested: in TRIANGLE mode every cell moves
	/// by the same gap, so each keeps its x+y parity relative to the root.
	/// </summary>
	public bool IsValidPosition( List<BoardInfo> boardInfos, Point currentRootPoint )
	{
		for( int i = 0; i < points.Count; i++ )
		{
			Point gapPoint;
			int index = GetItemIndex( out gapPoint, boardInfos, currentRootPoint, i );
			
			if( index < 0 )
			{
				return false;
			}
			
			if( boardInfos[ index ].index >= 0 )
			{
				return false;
			}

			if( i == 0 )
			{
				if( boardInfos[ index ].isUp != isUp && GameMode.gameMode == GameType.TRIANGLE )
				{
					return false;
				}
			}
		}

		return true;
	}

    private int GetItemIndex( out Point gapPoint, List<BoardInfo> boardInfos, Point currentRootPoint, int index )
    {
		// Gap that carries the root onto currentRootPoint, applied to every point; e.g. root (2,3)
		// and target (5,3) give a gap of (3,0).
		int startGap_x = currentRootPoint.x - points[ 0 ].x;
		int startGap_y = currentRootPoint.y - points[ 0 ].y;

		// On hex offset columns, an odd column shift moves the cells whose column parity differs
		// from the root's by one row, as BoxRootWidgetHandler.GetItemIndex does.
		if( GameMode.gameMode == GameType.HEXA && startGap_x % 2 != 0 && points[ index ].x % 2 != points[ 0 ].x % 2 )
		{
			// E.g. root in column 2 shifted by 3: a cell in column 3 gets one added to its row.
			startGap_y += ( points[ 0 ].x % 2 == 0 ) ? 1 : -1;
		}

        gapPoint = new Point(points[index].x + startGap_x, points[index].y + startGap_y);
		
		Point point = new Point( gapPoint.x, gapPoint.y);

		// Linear search by point; the result is -1 when the shifted cell is not on the board.
		return boardInfos.FindIndex ( ( BoardInfo item ) =>
        {
			return item.point == point;
        });
    }

    /// <summary>
    /// Writes rootIndex when isSet, else -1, into each on-board cell of the block placed at
    /// currentRootPoint and into each of its on-board neighbours, so later IsValidPosition calls
    /// also reject cells touching this block. Game types other than the three listed get no
    /// neighbours, and cells off the board are skipped.
    /// </summary>
    public void SetInitValidPosition( List<BoardInfo> boardInfos, Point currentRootPoint, bool isSet)
    {
        for (int i = 0; i < points.Count; i++)
        {
            Point gapPoint;
            int index = GetItemIndex(out gapPoint, boardInfos, currentRootPoint, i);

            if (index >= 0)
            {
				boardInfos[ index ].index = (isSet) ? rootIndex : -1;

                List<Point> neighborPoints = new List<Point>();

				if(GameMode.gameMode == GameType.TRIANGLE)
                {
					neighborPoints = GetNeighborPoints(gapPoint);
				}
				else if(GameMode.gameMode == GameType.SQUARE)
				{
					neighborPoints = GetSquareNeighborPoints(gapPoint);
				}
				else if(GameMode.gameMode == GameType.HEXA)
				{
					neighborPoints = GetHexaNeighborPoints(gapPoint);
				}

                for (int j = 0; j < neighborPoints.Count; j++)
                {
					int neighborIndex = boardInfos.FindIndex ( ( BoardInfo item ) =>
                    {
						return item.point == neighborPoints[ j ];
                    });
                    
					if( neighborIndex >= 0 )
					{
						boardInfos[ neighborIndex ].index = (isSet) ? rootIndex : -1;
					}
                }
            }
        }
    }

	/// <summary>
	/// Tries roots in row-major order over initCoordinate's width and height and returns the first
	/// one that passes IsValidPosition; (-100,-100) means no root fits.
	/// </summary>
	public Point PixBlockPosition( List<BoardInfo> boardInfos )
	{
		for (int y = 0; y < BlocksCoordinate.coordinate.initCoordinate.height; y++)
		{
			for (int x = 0; x < BlocksCoordinate.coordinate.initCoordinate.width; x++ )
			{
				if( IsValidPosition( boardInfos, new Point( x , y ) ) )
				{
					return new Point( x, y );
				}
			}
		}
		
		return new Point(-100, -100);
	}

    /// <summary>
    /// Twelve triangle-grid neighbours: ten fixed offsets plus two more, two columns away, whose
    /// row depends on the cell's orientation.
    /// </summary>
    private List<Point> GetNeighborPoints( Point point )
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

		// point is a tray point, where an even x+y points up whatever the level's isReverse (the
		// root was matched to it), as in BoxRootWidgetHandler.GetNeighborPoints.
		bool isUpCell = ( point.x + point.y ) % 2 == 0 ? true : false;

        if ( isUpCell )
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
	/// All eight surrounding cells, diagonals included.
	/// </summary>
	private List<Point> GetSquareNeighborPoints( Point point )
    {
        List<Point> points = new List<Point>();
        
        points.Add(new Point(point.x - 1, point.y));
        points.Add(new Point(point.x + 1, point.y));
        points.Add(new Point(point.x, point.y + 1));
        points.Add(new Point(point.x, point.y - 1));
        points.Add(new Point(point.x - 1, point.y - 1));
        points.Add(new Point(point.x - 1, point.y + 1));
        points.Add(new Point(point.x + 1, point.y - 1));
        points.Add(new Point(point.x + 1, point.y + 1));
        
        return points;
    }

	/// <summary>
	/// Six neighbours in offset columns, where the column's parity picks which two rows count on
	/// each side; e.g. x=2 gives (1,y) and (1,y-1), and x=3 gives (2,y+1) and (2,y).
	/// </summary>
	private List<Point> GetHexaNeighborPoints(Point point)
	{
		List<Point> points = new List<Point>();
		
		points.Add( new Point( point.x - 1, point.y + ( point.x % 2 == 0 ? 0 : 1 ) ) );
		points.Add( new Point( point.x - 1, point.y - ( point.x % 2 == 0 ? 1 : 0 ) ) );

		points.Add( new Point( point.x + 1, point.y + ( point.x % 2 == 0 ? 0 : 1 ) ) );
		points.Add( new Point( point.x + 1, point.y - ( point.x % 2 == 0 ? 1 : 0 ) ) );

		points.Add( new Point( point.x, point.y + 1 ) );
		points.Add( new Point( point.x, point.y - 1 ) );

		return points;
	}
}
