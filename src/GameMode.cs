/*
 * Static game type and daily flag, starting as TRIANGLE and not daily.
 */
using UnityEngine;

public static class GameMode
{

	public static GameType gameMode;
	public static bool isDaily;

	static GameMode ()
	{
		gameMode = GameType.TRIANGLE;
		isDaily = false;
	}
}
