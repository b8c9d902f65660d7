global using blocktrianglepuzzletangram;

namespace blocktrianglepuzzletangram
{
	/// <summary>
	/// A cell of a board grid: column x and row y, compared by value.
	/// </summary>
	public struct Point
	{
		public int x;
		public int y;

		public Point(int _x, int _y) { x = _x; y = _y; }
		public Point(Point p) { x = p.x; y = p.y; }

		public static bool operator ==(Point a, Point b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(Point a, Point b) { return !(a == b); }
		public static Point operator -(Point a, Point b) { return new Point(a.x - b.x, a.y - b.y); }

		public override bool Equals(object obj) { return obj is Point && this == (Point)obj; }
		public override int GetHashCode() { return x * 7919 + y; }
	}
}
