/*
 * Holds fixed hexagonal grid layouts behind the Coordinate interface: a 9x6 coordinate, a 17x6
 * init grid, a 13x7 default grid, and three candidate init grids of 17x6, 20x7 and 23x8 whose
 * cells shrink from 0.96 to 0.73 as they grow. Each getter returns the stored instance, so changes
 * made through it persist for every caller.
 */
using UnityEngine;

public class BlockHexaCoordinate : Coordinate 
{
	private HexaCoordinate		_coordinate;
	private HexaCoordinate		_initCoordinate;
	private HexaCoordinate		_defaultCoordinate;
	private HexaCoordinate[]	_vaildInitCoordinates;

	public BlockHexaCoordinate()
	{
		_coordinate = new HexaCoordinate();
		_coordinate.width = 9;
		_coordinate.height = 6;
		_coordinate.size = 1.78f;
		_initCoordinate = new HexaCoordinate();
		_initCoordinate.width = 17;
		_initCoordinate.height = 6;
		_initCoordinate.size = 0.96f;
		_defaultCoordinate = new HexaCoordinate();
		_defaultCoordinate.width = 13;
		_defaultCoordinate.height = 7;
		_defaultCoordinate.size = 1.78f;

		_vaildInitCoordinates = new HexaCoordinate[3];
		_vaildInitCoordinates[0] = new HexaCoordinate();
		_vaildInitCoordinates[0].width = 17;
		_vaildInitCoordinates[0].height = 6;
		_vaildInitCoordinates[0].size = 0.96f;

		_vaildInitCoordinates[1] = new HexaCoordinate();
		_vaildInitCoordinates[1].width = 20;
		_vaildInitCoordinates[1].height = 7;
		_vaildInitCoordinates[1].size = 0.85f;

		_vaildInitCoordinates[2] = new HexaCoordinate();
		_vaildInitCoordinates[2].width = 23;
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
