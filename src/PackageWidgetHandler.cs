/*
 * Shows one package button from a Data.Package and plays its one-time unlock and clear animations.
 * SetData picks sprites and fonts by style (rotate mode, iap or basic) and overrides them for
 * locked or cleared packages. It fills in the name, the description and a cleared/total count, and
 * starts the clear animation the first time a cleared package is shown. The isClearAnimation and
 * isUnlockAnimation flags are saved right after their coroutines start, so each animation plays
 * once. A click sends OnClick_package to the scene root and clears the isNew and isNewUnlock
 * flags.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Data;

public class PackageWidgetHandler : MonoBehaviour, IWidget
{
	private GameObject parent;

	public Package data;
	
	public tk2dTextMesh nameText;
	public tk2dTextMesh desc;
	public tk2dTextMesh clearText;
	public tk2dSprite clearbg;
	
	public tk2dSprite sprite;
	public tk2dSprite icon;
	public tk2dSprite icon2;
	public GameObject textLocked;
	public GameObject iapLock;
	public tk2dTextMesh coinCount;
	public GameObject shine;
	public ParticleSystem crossParticle;
	
	public tk2dFontData pinkFont;
	public tk2dFontData greyFont;
	public tk2dFontData violetFont;
	public tk2dFontData blueFont;
	public tk2dFontData yellowFont;
	
	public void SetData (Data.Package _data)
	{
		PriveLio.Diagnostics.Debugger.Assert (_data != null, "PackageWidgetHandler _data != null");
		data						= _data;
		
		// On a first-version profile, the new flag is dropped and saved on first display.
		if (DataContainer<Data.Root>.Data.userdata.record.isFirstVersion && data.record.isNew)
		{
			data.record.isNew		= false;
			data.SaveContext ();
		}
		
		textLocked.SetActive(false);
		iapLock.SetActive(false);
		clearText.gameObject.SetActive(true);
		shine.SetActive(false);
		
		// Packages with 100 or more levels, whose count reads like 45/120, show the count text at
		// 75% scale.
		if (data.levels.Length >= 100)
		{
			clearText.gameObject.transform.localScale = Vector3.one * 0.75f;
		}
		else
		{
			clearText.gameObject.transform.localScale = Vector3.one;
		}
		
		if(data.isRotateMode)
		{
			sprite.spriteName = "btn_package_rotate";
			clearbg.spriteName = "bg_package_rotate_count";
			desc.font = blueFont;
			clearText.font = blueFont;
		}
		else if(data.iap != null)
		{
			sprite.spriteName = "btn_package_premium";
			clearbg.spriteName = "bg_package_premium_count";
			desc.font = violetFont;
			clearText.font = violetFont;
		}
		else
		{
			sprite.spriteName = "btn_package_basic";
			clearbg.spriteName = "bg_package_basic_count";
			desc.font = pinkFont;
			clearText.font = pinkFont;
		}
		
		icon.gameObject.SetActive (false);
		icon2.gameObject.SetActive (false);
		icon.gameObject.transform.localScale = Vector3.one;
		icon2.gameObject.transform.localScale = Vector3.one;
		
		// A locked package shows the iap string on iapLock when one exists and the locked text
		// otherwise, and hides the count.
		if (data.record.isLocked)
		{
			desc.font = greyFont;
			
			if(data.iap != null)
			{
				iapLock.SetActive(true);
				coinCount.text = data.iap;
				coinCount.Commit();
			}
			else
			{
				textLocked.SetActive(true);
			}
			
			clearText.gameObject.SetActive(false);
			sprite.spriteName				= "btn_package_lock";
			clearbg.spriteName = "bg_package_locked_count";
			
			icon.gameObject.SetActive (true);
			icon.spriteName = "icon_locked";
		}
		else if (data.record.isClear)
		{
			icon2.gameObject.SetActive (true);
			icon.spriteName = "icon_crown";
			clearbg.spriteName = "bg_package_completed_count";
			sprite.spriteName = "btn_quest_completed";
			desc.font = yellowFont;
			clearText.font = yellowFont;
			shine.SetActive (true);
		}
		else
		{
			icon.gameObject.SetActive (true);
			
			// A newly unlocked package keeps the lock icon until UnLockAnimation swaps it for a
			// star.
			if (data.record.isNewUnlock && !data.record.isUnlockAnimation)
			{
				icon.spriteName = "icon_locked";
			}
			else
			{
				icon.spriteName = "icon_star";
			}
		}
		
		nameText.text					= data.display;
		nameText.Commit();
		desc.text						= data.desc;
		desc.Commit();
		clearText.text					= string.Format ("{0}/{1}", data.ClearCount (), data.levels.Length);
		clearText.Commit();

		if (data.record.isClear && !data.record.isClearAnimation)
		{
			StartCoroutine(coClearPopupAnimation());
			data.record.isClearAnimation = true;
			data.SaveContext();
		}
		
		DoDataExchange ();
	}
	
	public void DoDataExchange()
	{}

	/// <summary>
	/// Shows the star and waits 0.5 s, shrinks it over 0.3 s, then bursts the particles and pops
	/// icon2 in from zero scale with an overshoot ease, about 1.1 s in total.
	/// </summary>
	IEnumerator coClearPopupAnimation()
	{
		icon.gameObject.SetActive(true);
		icon2.gameObject.SetActive(false);
		icon.spriteName = "icon_star";

		yield return new WaitForSeconds (0.5f);

		HOTween.To(icon.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.zero));

		yield return new WaitForSeconds (0.3f);

		crossParticle.Play ();
		icon.gameObject.SetActive(false);
		icon2.gameObject.SetActive (true);
		icon2.gameObject.transform.localScale = Vector3.zero;
		HOTween.To(icon2.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
		BMSoundHelper.Play ("se_hintin");
	}

	/// <summary>
	/// Starts the unlock animation only for a newly unlocked package that has not played it yet,
	/// and saves the flag at once.
	/// </summary>
	public void UnLockAnimation()
	{
		if (data.record.isNewUnlock && !data.record.isUnlockAnimation)
		{
			StartCoroutine(coUnlockPopupAnimation());
			data.record.isUnlockAnimation = true;
			data.SaveContext();
		}
	}
	
	/// <summary>
	/// Uses the same timing as the clear animation, but the lock icon itself shrinks and grows back
	/// as a star.
	/// </summary>
	IEnumerator coUnlockPopupAnimation()
	{
		icon.gameObject.SetActive(true);
		icon.spriteName = "icon_locked";

		yield return new WaitForSeconds (0.5f);

		HOTween.To(icon.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.zero));

		yield return new WaitForSeconds (0.3f);

		crossParticle.Play ();
		icon.spriteName = "icon_star";
		HOTween.To(icon.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
		BMSoundHelper.Play ("se_hintin");
	}
	
	public void OnClick_Self (tk2dUIItem obj)
	{
		BMSoundHelper.Play ("se_btnclick");
		
		// Finishes the tweens registered under this widget's name joined with the package name
		// before the scene is notified.
		HOTween.Complete (name + string.Empty + data.name);
		
		parent = Scene.FindSceneRoot (obj.transform.parent.gameObject);
		parent.SendMessage ("OnClick_package", this);
		
		// Each flag is saved separately as it is cleared.
		if (data.record.isNew)
		{
			data.record.isNew = false;
			data.SaveContext ();
		}
		
		if (data.record.isNewUnlock)
		{
			data.record.isNewUnlock = false;
			data.SaveContext ();
		}
	}
}
