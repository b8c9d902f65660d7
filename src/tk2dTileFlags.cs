/// <summary>
/// Bit flags in the top byte of a tile value that can be combined for flipping and rotation.
/// </summary>
[System.Flags]
public enum tk2dTileFlags
{
	None	= 0x00000000,
	FlipX	= 0x01000000,
	FlipY	= 0x02000000,
	Rot90	= 0x04000000,
}
