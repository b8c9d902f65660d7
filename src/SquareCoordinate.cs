/*
 * Maps between a width by height grid of square cells, their row-major indices, and world
 * positions centred on the origin, with each cell size units wide.
 */
using UnityEngine;
using static PriveLio.Context;

public class SquareCoordinate : BlockCoordinate
{
	public int _width = 5;
	
	public int _height = 5;
	public float _size = 2.0f;

	public int width
	{ get { return _width; }
		set { _width = value; }
	}
	public int height
	{ get { return _height; }
		set { _height = value; }
	}
	public float size
	{ get { return _size; }
		set { _size = value; }
	}

	public float SizeX{ get{ return size;} }
	public float SizeY{ get{ return size;} }
	
	public bool Contains(Point point)
	{
		if (point.x < 0)
			return false;
		if (point.x >= width)
			return false;
		if (point.y < 0)
			return false;
		if (point.y >= height)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Indices are row-major: with width 5, index 7 gives (2,1), and PuzzleToIndex(2,1) gives 7
	/// back.
	/// </summary>
	public Point IndexToPuzzle(int index)
	{
		Point result;
		result.x = index % width;
		result.y = index / width;
		
		return result;
	}
	public int PuzzleToIndex(int x, int y)
	{
		return x + y * width;
	}	
	public int PuzzleToIndex(Point point)
	{
		return PuzzleToIndex(point.x, point.y);
	}
	
	public Point WorldToPuzzle(Vector3 position)
	{ 
		Point result;
		// Inverse of PuzzleToWorld with rounding to the nearest cell. The result can fall outside
		// the grid, so check it with Contains.
		result.x = (int)Mathf.Round(position.x / SizeX + width / 2.0f - 0.5f);
		result.y = (int)Mathf.Round(position.y / SizeY + height / 2.0f - 0.5f);
		
		return result;
	}
	
	public Vector3 PuzzleToWorld(Point point)
	{
		return PuzzleToWorld(point.x, point.y);
	}
	public Vector3 PuzzleToWorld(float x, float y)
	{
		Vector3 result = Vector3.zero;
		// Centres the grid: with width 5 and size 2, column 0 sits at x -4 and column 4 at x 4.
		result.x = (x - width / 2.0f + 0.5f) * SizeX;
		result.y = (y - height / 2.0f + 0.5f) * SizeY;
		result.z = 0.0f;
		return result;
	}
}
