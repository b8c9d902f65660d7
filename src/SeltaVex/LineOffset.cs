/*
 * Line offset modes Centered, Inner and Outer, valued zero to two.
 */
namespace SeltaVex
{
	public enum LineOffset
	{
		Centered = 0,
		Inner = 1,
		Outer = 2,
	}
}
