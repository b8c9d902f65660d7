/*
 * Uses the same grid, index and centred world mapping as the square layout, but columns are spaced
 * half a size apart and rows 0.866 of a size apart.
 */
using UnityEngine;

using static PriveLio.Context;

public class TriangleCoordinate : BlockCoordinate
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

	/// <summary>
	/// With size 2, SizeX is 1 and SizeY is 1.732.
	/// </summary>
	public float SizeX{ get{ return size*0.5f;} }
	public float SizeY{ get{ return size*0.866f;} }	
	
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
		// Rounds to the nearest column and row, and points off the grid are not clamped, so check
		// the result with Contains.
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
		// With width 5 and size 2, column 0 sits at x -2 and column 4 at x 2.
		result.x = (x - width / 2.0f + 0.5f) * SizeX;
		result.y = (y - height / 2.0f + 0.5f) * SizeY;
		result.z = 0.0f;
		return result;
	}
}
