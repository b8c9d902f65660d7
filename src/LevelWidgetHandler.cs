/*
 * Shows one level button from a Data.Level record. The button sprite, number font and two icons
 * depend on whether the level is locked, is cleared or is the package's last level, and on whether
 * the current package is in rotate mode or has an iap. A click is forwarded to the enclosing
 * LevelSceneHandler.
 */
using UnityEngine;

public class LevelWidgetHandler : MonoBehaviour, IWidget
{
	public Data.Level data;

	public tk2dTextMesh text;
	
	public tk2dSprite sprite;
	public tk2dUIChildColorUpDown childColorUpDown;

	public tk2dUITweenItem tweenItem;

	public tk2dSprite icon;
	public tk2dSprite icon2;

	public tk2dFontData pinkFont;
	public tk2dFontData yellowFont;
	public tk2dFontData violetFont;
	public tk2dFontData blueFont;

	public void SetData (Data.Level _data)
	{
		PriveLio.Diagnostics.Debugger.Assert(_data != null, "LevelWidgetHandler _data != null");
		
		data                                            = _data;
		
		DoDataExchange ();
	}

	public void DoDataExchange ()
	{
		icon.gameObject.SetActive(false);

		if(data.record.isClear)
		{
			icon.gameObject.SetActive(true);
			icon.spriteName = "icon_star";
		}
		else if(data.num + 1 == DataContainer<Data.Root>.Data.currentPackage.levels.Length)
		{
			if (!data.record.locked)
			{
				icon.gameObject.SetActive(true);
				icon.spriteName = "icon_crown";
			}
			icon2.spriteName = "icon_crown";
		}
		else
		{
			icon2.spriteName = "icon_locked";
		}

		if (data.record.locked)
		{
			tweenItem.enabled				= false;
			childColorUpDown.enabled		= false;
			text.gameObject.SetActive(false);
			sprite.spriteName				= "btn_level_locked";
			icon2.gameObject.SetActive(true);
		}
		else
		{
			tweenItem.enabled				= true;
			childColorUpDown.enabled		= true;
			text.gameObject.SetActive(true);
			// Level numbers are 1-based and zero-padded to two digits: num 0 shows "01" and num 11
			// shows "12".
			text.text						= string.Format ("{0:D2}", data.num + 1);	
			text.Commit();

			if(data.record.isClear)
			{
				text.font = yellowFont;
				sprite.spriteName				= "btn_level_clear";
			}
			else 
			{
				// Style priority for playable levels is rotate mode first, then packages with an
				// iap, then the basic style.
				if(DataContainer<Data.Root>.Data.currentPackage.isRotateMode)
				{
					text.font = blueFont;
					sprite.spriteName				= "btn_level_play_rotate";
				}
				else if(DataContainer<Data.Root>.Data.currentPackage.iap != null)
				{
					text.font = violetFont;
					sprite.spriteName				= "btn_level_play_premium";
				}
				else
				{
					text.font = pinkFont;
					sprite.spriteName				= "btn_level_play_basic";
				}
			}
			
			icon2.gameObject.SetActive(false);
		}
	}
    
	private void OnClick_Self ()
	{
		// A locked level passes through only when the profile enables cheats.
		if(!PriveLio.Profile.IsEnableCheat && data.record.locked)
		{
			return;
		}
		
		BMSoundHelper.Play ("se_btnclick");
		
		LevelSceneHandler scene			= Scene.FindSceneRoot (transform.parent.gameObject).GetComponent<LevelSceneHandler> ();
		scene.OnClick_stage (this);
	}
}
