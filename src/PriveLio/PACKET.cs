/*
 * Multiplayer packet identifiers numbered one to five, so zero matches none of them.
 */
namespace PriveLio{
namespace MultiPlayer{
	public enum PACKET
	{
		READY = 1,
		PLAY = 2,
		FIN = 3,
		REQFIN = 4,
		REMATCH = 5,
	}
	
}
}
