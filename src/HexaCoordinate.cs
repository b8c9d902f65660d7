/*
 * Maps between cell indices, grid points and world positions for a hex grid centred on the origin.
 * Columns are spaced three quarters of the size apart and rows sqrt(3)/2 of it, and odd columns
 * sit half a row higher. The world-to-grid conversion therefore picks the column first, then
 * removes that offset. Indices run row by row as x + y * width.
 */
using UnityEngine;

public class HexaCoordinate : BlockCoordinate
{
	public int _width = 5;
	public int _height = 5;
	public float _size = 2;

	public int width
	{
		get
		{
			return _width;
		}
		set
		{
			_width = value;
		}
	}
	
	public int height
	{
		get
		{
			return _height;
		}
		set
		{
			_height = value;
		}
	}
	
	public float size
	{
		get
		{
			return _size;
		}
		set
		{
			_size = value;
		}
	}

	public float SizeX
	{
		get
		{
			return size;
		}
	}

	public float SizeY
	{
		get
		{
			return size * 0.866f; //sqrt(3)/2
		}
	}

	public bool Contains (Point point)
	{
		if (point.x < 0)
		{
			return false;
		}
		if (point.x >= width)
		{
			return false;
		}
		if (point.y < 0)
		{
			return false;
		}
		if (point.y >= height)
		{
			return false;
		}
		
		return true;
	}

	public Point IndexToPuzzle (int index)
	{
		Point point = new Point();
		// Row-major order: with width 9, index 20 gives x 2, y 2.
		point.x = index % width;
		point.y = index / width;
		return point;
	}

	public Point IndexToPuzzle (int _index, int _width, int _height)
	{
		Point point = new Point();
		point.x = _index % _width;
		point.y = _index / _width;
		return point;
	}

	public int PuzzleToIndex (int x, int y)
	{
		return x + y * width;
	}
	
	public int PuzzleToIndex (Point point)
	{
		return this.PuzzleToIndex(point.x, point.y);
	}

	public Point WorldToPuzzle (Vector3 position)
	{
		Point	point	=	new Point ();
		// Example: with width 9, world x 0 maps to column round(0 + 4.5 - 0.5) = 4, the middle
		// column.
		point.x = (int)Mathf.Round (position.x / (this.SizeX * 0.75f) + this.width / 2f - 0.5f);

		if (point.x % 2 == 0)
		{
			point.y = (int)Mathf.Round (position.y / this.SizeY + this.height / 2f - 0.5f);
		}
		else
		{
			point.y = (int)Mathf.Round ((position.y - this.SizeY / 2f) / this.SizeY + this.height / 2f - 0.5f);
		}

		return point;
	}
	
	public Vector3 PuzzleToWorld (Point point)
	{
		return PuzzleToWorld (point.x, point.y);
	}

	public Vector3 PuzzleToWorld (float x, float y)
	{
		Vector3	position	= Vector3.zero;
								
		position.x = (x - this.width / 2f + 0.5f) * this.SizeX * 0.75f;

		// x % 2 on a float matches integer columns; any fractional x takes the odd-column branch.
		if (x % 2 == 0)
		{
			position.y = (y - this.height / 2f + 0.5f) * this.SizeY;
		}
		else
		{
			position.y = (y - this.height / 2f + 0.5f) * this.SizeY + this.SizeY / 2f;
		}

		position.z = 0;

		return position;
	}

	public Vector3 PuzzleToWorld (int _x, int _y, int _width, int _height)
	{
		Vector3	position	= Vector3.zero;
		
		// Same mapping as PuzzleToWorld, but centred on the given width and height instead of this
		// grid's own.
		position.x = (_x - _width / 2f + 0.5f) * this.SizeX * 0.75f;
		
		if (_x % 2 == 0)
		{
			position.y = (_y - _height / 2f + 0.5f) * this.SizeY;
		}
		else
		{
			position.y = (_y - _height / 2f + 0.5f) * this.SizeY + this.SizeY / 2f;
		}
		
		position.z = 0;
		
		return position;
	}
}
