namespace Data
{
	/// <summary>
	/// A board of width x height cells, cell index = x + y * width. level holds each piece's cell
	/// indices; the first blockcount pieces cover the board exactly, any after them are decoys.
	/// hinder cells are obstacles, index is the tray order of the pieces, isReverse flips which
	/// triangles point up, rotateIndex is each piece's starting turn count in rotate mode.
	/// </summary>
	public class Level : DataContext<LevelRecord>
	{
		public int num;
		public int width;
		public int height;
		public int blockcount;
		public byte[][] level;
		public byte[] hinder = new byte[0];
		public byte[] index;
		public int[] rotateIndex;
		public bool isReverse;
		public bool isRotate;
		public bool isDouble;
		public bool isFake;
	}

	public class LevelRecord
	{
		public bool locked = true;
		public bool isClear = false;
		/// <summary>Best (fewest) moves; high until the first clear.</summary>
		public int moveCount = 9999;
		/// <summary>Best play time in seconds from load to clear; high until the first clear.</summary>
		public float playTime = 9999f;
	}
}
