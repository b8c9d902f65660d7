/*
 * Holds fixed triangle grid layouts behind the Coordinate interface, the set BlocksCoordinate
 * selects initially: a 9x6 coordinate and a 13x7 default with 1.78 cells, a 24x6 init grid of size
 * 1, and three candidate init grids of 24x6, 27x7 and 34x8 sized 1, 0.85 and 0.73. Getters return
 * the stored instances, so changes made through them persist for every caller.
 */
using UnityEngine;

public class BlockTriangleCoordinate : Coordinate 
{
	private TriangleCoordinate	_coordinate;
	private TriangleCoordinate	_initCoordinate;
	private TriangleCoordinate	_defaultCoordinate;
	private TriangleCoordinate[]	_vaildInitCoordinates;

	public BlockTriangleCoordinate()
	{
		_coordinate = new TriangleCoordinate();
		_coordinate.width = 9;
		_coordinate.height = 6;
		_coordinate.size = 1.78f;
		_initCoordinate = new TriangleCoordinate();
		_initCoordinate.width = 24;
		_initCoordinate.height = 6;
		_initCoordinate.size = 1.0f;
		_defaultCoordinate = new TriangleCoordinate();
		_defaultCoordinate.width = 13;
		_defaultCoordinate.height = 7;
		_defaultCoordinate.size = 1.78f;

		_vaildInitCoordinates = new TriangleCoordinate[3];
		_vaildInitCoordinates[0] = new TriangleCoordinate();
		_vaildInitCoordinates[0].width = 24;
		_vaildInitCoordinates[0].height = 6;
		_vaildInitCoordinates[0].size = 1;

		_vaildInitCoordinates[1] = new TriangleCoordinate();
		_vaildInitCoordinates[1].width = 27;
		_vaildInitCoordinates[1].height = 7;
		_vaildInitCoordinates[1].size = 0.85f;

		_vaildInitCoordinates[2] = new TriangleCoordinate();
		_vaildInitCoordinates[2].width = 34;
		_vaildInitCoordinates[2].height = 8;
		_vaildInitCoordinates[2].size = 0.73f;
	}
	
	public BlockCoordinate coordinate
	{
		get
		{
			return _coordinate;
		}
	}

	public BlockCoordinate initCoordinate
	{
		get
		{
			return _initCoordinate;
		}
	}

	public BlockCoordinate defaultCoordinate
	{
		get
		{
			return _defaultCoordinate;
		}
	}

	public BlockCoordinate[] vaildInitCoordinates
	{
		get {
			return _vaildInitCoordinates;
		}
	}
}
