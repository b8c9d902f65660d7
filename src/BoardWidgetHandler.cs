using UnityEngine;

/// <summary>
/// One board cell background, drawn for the current shape mode.
/// </summary>
public class BoardWidgetHandler : MonoBehaviour, IWidget {

	public tk2dSprite sprite = null;
	public tk2dSprite sprite_outline = null;
	
	public void DoDataExchange () {
	}

	/// <summary>
	/// isUp picks the upright or flipped sprite; isEdit swaps in gray cells.
	/// </summary>
	public void SetData (bool isUp, bool isEdit = false) {
		if(isEdit)
		{
			sprite.spriteName = isUp ? "block_gray" : "block_gray_flip";
		}
		else
		{
			sprite.spriteName = isUp ?  "bg_block-in" : "bg_block-in_flip";
		}
		
		// Only triangle mode flips, with a small outline offset up or down; square and hexa overwrite
		// the fill, so isUp and isEdit have no effect there.
		if(GameMode.gameMode == GameType.TRIANGLE)
		{
			if(isUp)
			{
				sprite_outline.spriteName = "bg_block-out";
				sprite_outline.transform.localPosition = new Vector3(0,0.01f,0.1f);
			}
			else
			{
				sprite_outline.spriteName = "bg_block-out_flip";
				sprite_outline.transform.localPosition = new Vector3(0,-0.01f,0.1f);
			}
		}
		else if(GameMode.gameMode == GameType.SQUARE)
		{
			sprite.spriteName = "square_bg_block-in";
			sprite_outline.spriteName = "square_bg_block-out";
			sprite_outline.transform.localPosition = new Vector3(0,0,0.1f);
		}
		else if(GameMode.gameMode == GameType.HEXA)
		{
			sprite.spriteName = "hexa_bg_block-in";
			sprite_outline.spriteName = "hexa_bg_block-out";
			sprite_outline.transform.localPosition = new Vector3(0,0,0.1f);
		}

		DoDataExchange();
	}
}
