/*
 * Holds fixed square grid layouts behind the Coordinate interface: a 9x6 coordinate with 1.2
 * cells, an 18x8 init grid of 0.7, a 13x7 default of 1, and three candidate init grids of 18x8,
 * 21x10 and 25x14 with cells of 0.66, 0.60 and 0.50. The init grid and the first candidate share
 * dimensions but differ in cell size. Getters return the stored instances, so changes made through
 * them persist.
 */
using UnityEngine;

public class BlockSquareCoordinate : Coordinate
{
	private SquareCoordinate	_coordinate;
	private SquareCoordinate	_initCoordinate;
	private SquareCoordinate	_defaultCoordinate;
	private SquareCoordinate[]	_vaildInitCoordinates;

	public BlockSquareCoordinate()
	{
		_coordinate = new SquareCoordinate();
		_coordinate.width = 9;
		_coordinate.height = 6;
		_coordinate.size = 1.2f;
		_initCoordinate = new SquareCoordinate();
		_initCoordinate.width = 18;
		_initCoordinate.height = 8;
		_initCoordinate.size = 0.7f;
		_defaultCoordinate = new SquareCoordinate();
		_defaultCoordinate.width = 13;
		_defaultCoordinate.height = 7;
		_defaultCoordinate.size = 1f;

		_vaildInitCoordinates = new SquareCoordinate[3];
		_vaildInitCoordinates[0] = new SquareCoordinate();
		_vaildInitCoordinates[0].width = 18;
		_vaildInitCoordinates[0].height = 8;
		_vaildInitCoordinates[0].size = 0.66f;

		_vaildInitCoordinates[1] = new SquareCoordinate();
		_vaildInitCoordinates[1].width = 21;
		_vaildInitCoordinates[1].height = 10;
		_vaildInitCoordinates[1].size = 0.60f;

		_vaildInitCoordinates[2] = new SquareCoordinate();
		_vaildInitCoordinates[2].width = 25;
		_vaildInitCoordinates[2].height = 14;
		_vaildInitCoordinates[2].size = 0.50f;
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
