/*
 * Exposes the current, initial and default block coordinates plus an array of further initial
 * ones.
 */
using UnityEngine;

public interface Coordinate
{
	BlockCoordinate coordinate			{ get; }
	BlockCoordinate initCoordinate		{ get; }
	BlockCoordinate defaultCoordinate	{ get; }
	BlockCoordinate[] vaildInitCoordinates	{ get; }
}
