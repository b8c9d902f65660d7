/*
 * Draws and animates one cell of a piece. SetData resets the cell's tween, rotation and fall state
 * and picks a sprite by game mode, color index and orientation. It then attaches a sub-widget for
 * NORMAL cells, fades SHADOW and HINT cells and blanks INIT cells, after which DoDataExchange
 * chooses a random launch velocity. Once isClear is set, Update applies that velocity with growing
 * gravity until the cell drops below a local y of -20.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using SeltaVex;

public class BoxWidgetHandler : MonoBehaviour, IWidget
{
	public tk2dSprite sprite;
	public BoxCollider boxCollider;
	
	/// <summary>
	/// Triangle sprite names indexed by the color index; each of the three arrays holds 14 entries,
	/// so valid indexes run from 0 to 13.
	/// </summary>
	public static string[] BlockName = new string[14] 
	{
		"block_pink", 
		"block_sky", 
		"block_yellow", 
		"block_green", 
		"block_orange",
		"block_purple", 
		"block_brown", 
		"block_mint",
		"block_water", 
		"block_violet", 
		"block_gold", 
		"block_red", 
		"block_gray",
		"block_black",
	};

	public static string[] SquareBlockName = new string[14] 
	{
		"square_block_pink", 
		"square_block_sky", 
		"square_block_yellow", 
		"square_block_mint", 
		"square_block_orange",
		"square_block_lime", 
		"square_block_purple", 
		"square_block_navy",
		"square_block_white", 
		"square_block_purple2", 
		"square_block_gray", 
		"square_block_coral", 
		"square_block_blue",
		"square_block_black",
	};

	public static string[] HexaBlockName = new string[14] 
	{
		"hexa_block_pink", 
		"hexa_block_sky", 
		"hexa_block_yellow", 
		"hexa_block_green", 
		"hexa_block_orange",
		"hexa_block_purple", 
		"hexa_block_brown", 
		"hexa_block_mint",
		"hexa_block_water", 
		"hexa_block_violet", 
		"hexa_block_gold", 
		"hexa_block_red", 
		"hexa_block_grey",
		"hexa_block_black",
	};

	private float time;
	/// <summary>
	/// Gravity added to velocity.y each frame, scaled by the elapsed time.
	/// </summary>
	private float g				= -0.1f;
	private Vector3 velocity		= Vector3.one;
	public bool isClear	= false;
	private bool rotation			= false;
	
	public bool isUp;
	
	private BlockType blockType;
	
	private SubBoxWidgetHandler subBoxWidget; 

	private void Update()
	{
		if (!isClear)
			return;
		
		if (gameObject.transform.localPosition.y < -20)
		{
			return;
		}
		
		// A single random spin direction is started on the first frame of clearing.
		if (!rotation)
		{
			gameObject.Rotate(UnityEngine.Random.Range (0, 2) == 0 ? -960 : 960, 2);
			rotation		= true;
		}
		
		// Because time accumulates, both the gravity step and the movement grow each frame. At
		// 0.02 s per frame, the first frame lowers velocity.y by 0.002 and moves by velocity*0.02;
		// the second lowers it by 0.004 and moves by velocity*0.04.
		time							+= Time.deltaTime;
		velocity.y						+= g * time;
		gameObject.transform.localPosition		+= velocity * time;
	}

	public void SetData (int index, bool _isUp, BlockType _blockType)
	{
		PriveLio.Diagnostics.Debugger.Assert (index >= 0, "BoxWidgetHandler index >= 0");

		// Finishes any tween still running on this transform before the cell is reused.
		HOTween.Complete (gameObject.transform);
		transform.eulerAngles				= Vector3.zero;

		time								= 0;
		velocity							= Vector3.one;
		rotation							= false;
		isClear								= false;
		isUp								= _isUp;
		blockType							= _blockType;
	
		if(GameMode.gameMode == GameType.TRIANGLE)
		{
			// Flipped triangle cells use the same name with a _flip suffix.
			sprite.spriteName					= isUp ? BlockName[index] : string.Format ("{0}_flip", BlockName[index]);
		}
		else if(GameMode.gameMode == GameType.SQUARE)
		{
			sprite.spriteName					= SquareBlockName[index];
		}
		else if(GameMode.gameMode == GameType.HEXA)
		{
			sprite.spriteName					= HexaBlockName[index];
		}

		if (blockType == BlockType.NORMAL)
		{
			// The sub-widget is created once and reused across SetData calls.
			if (subBoxWidget != null)
			{
				subBoxWidget.SetData (isUp);
			}
			else
			{
				subBoxWidget					= Widget.Create<SubBoxWidgetHandler> ();
				subBoxWidget.transform.parent	= transform;
				subBoxWidget.transform.localScale = Vector3.one;
				subBoxWidget.transform.localPosition = Vector3.zero;
				subBoxWidget.SetData (isUp);
			}
		}
		
		if (blockType == BlockType.SHADOW || blockType == BlockType.HINT)
		{
			var color						= sprite.color;
			color.a						= 0.4f;
			sprite.color					= color;
		}
			
		// For INIT cells, the blank sprite replaces the colored one chosen above.
		if (blockType == BlockType.INIT)
		{
			if(GameMode.gameMode == GameType.TRIANGLE)
			{
				sprite.spriteName = isUp ? "block_blank" : "block_blank_flip";
			}
			else if (GameMode.gameMode == GameType.SQUARE)
			{
				sprite.spriteName = "square_block_blank";
			}
			else if (GameMode.gameMode == GameType.HEXA)
			{
				sprite.spriteName = "hexa_block_blank";
			}
		}
		
		DoDataExchange ();
	}
	
	public void DoDataExchange ()
	{
		if (!gameObject.CompareTag ("_box"))
		{
			boxCollider.size		= Vector3.zero;
		}
		
		// Random launch velocity used by Update, with x in [-0.4, 0.4] and y in [0.5, 1]. It
		// replaces the Vector3.one set in SetData.
		velocity					= new Vector3(UnityEngine.Random.Range (-0.4f, 0.4f), UnityEngine.Random.Range (0.5f, 1f), 0);
	}
		
	/// <summary>
	/// Only NORMAL boxes have a subBoxWidget, so other types return first to avoid a null reference.
	/// </summary>
	public void SetOutline (bool isSet)
	{
		if (blockType != BlockType.NORMAL)
			return;
		
		subBoxWidget.SetOutline (isSet);
	}
	
	public void ClearAnimation ()
	{
		if (blockType != BlockType.NORMAL)
			return;
		
		subBoxWidget.ClearAnimation ();
	}
}
