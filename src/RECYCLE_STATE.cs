/// <summary>
/// Recycle states ABANDONED, PREPARED and OCCUPIED, valued zero to two.
/// </summary>
public enum RECYCLE_STATE
{
	ABANDONED	= 0,
	PREPARED	= 1,
	OCCUPIED	= 2,
}
