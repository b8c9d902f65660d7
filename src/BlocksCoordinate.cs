/*
 * Shared global Coordinate, set to the triangle layouts when the class is first used.
 */
using UnityEngine;

public static class BlocksCoordinate
{

	public static Coordinate	coordinate;

	static BlocksCoordinate()
	{
		coordinate = new BlockTriangleCoordinate();
	}
}
