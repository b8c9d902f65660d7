/*
 * Sets a locked-cell sprite for the current game mode; only triangle mode uses isUp, picking the
 * flipped sprite for downward cells.
 */
using UnityEngine;
using Holoville.HOTween;

public class HinderWidgetHandler : MonoBehaviour
{
	public tk2dSprite sprite;
	
	public bool isUp;
	
	public void SetData (bool _isUp)
	{
		isUp			= _isUp;

		if(GameMode.gameMode == GameType.TRIANGLE)
		{
			sprite.spriteName		= isUp ? "block_locked" : "block_locked_flip";
		}
		else if(GameMode.gameMode == GameType.SQUARE)
		{
			sprite.spriteName		= "square_block_locked";
		}
		else if(GameMode.gameMode == GameType.HEXA)
		{
			sprite.spriteName		= "hexa_block_locked";
		}
	}
}
