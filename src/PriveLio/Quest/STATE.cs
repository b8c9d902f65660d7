/*
 * Three quest states, TRACKING through REWARDED, valued zero to two.
 */
namespace PriveLio.Quest
{
	public enum STATE
	{
		TRACKING,
		ACHIEVED,
		REWARDED,
	}
}
