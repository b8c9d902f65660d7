/*
 * Runs the settings popup, which also serves as the pause popup, with toggles for music, sound
 * effects and notifications. The bool passed to OnEnterPopup picks the pause layout or the
 * settings layout. Each toggle inverts its flag in the stored options record, saves it, applies
 * the change, and then calls SetBtn. SetBtn redraws every button from the stored record alone, so
 * the buttons always show what was saved. Close and Escape close with "CLOSE", while Back closes
 * with "BACK".
 */
using UnityEngine;

public class SettingPopupHandler : MonoBehaviour, IPopupWnd {
	[SerializeField] private Camera cam = null;
	[SerializeField] private GameObject curtain = null;
	public tk2dSlicedSprite bgm = null;
	public tk2dSlicedSprite sfx = null;
	public tk2dSlicedSprite notice = null;
	public tk2dSprite bgmIcon = null;
	public tk2dSprite sfxIcon = null;
	public tk2dSprite noticeIcon = null;
	public tk2dSprite bgmLabel = null;
	public tk2dSprite sfxLabel = null;
	public tk2dSprite noticeLabel = null;
	public GameObject btnLevel = null;
	public GameObject bg1 = null;
	public GameObject bg2 = null;
	public GameObject rootObj = null;
	public tk2dTextMesh title = null;
	
	bool isPlay = false;
	
	public void DoDataExchange () {
	}
	
	public void OnEnterPopup (object param) {
		// param must be a boxed bool. true gives the "Paused" layout with the level button, false
		// the plain "Settings" layout.
		isPlay = (bool)param;
		
		btnLevel.SetActive(isPlay);
		bg1.SetActive(!isPlay);
		bg2.SetActive(isPlay);
		title.text = isPlay ? "Paused" : "Settings";
		title.Commit();
		
		// In pause layout the whole content is shifted up by 0.92.
		float posY = isPlay ? 0.92f : 0f;
		rootObj.transform.localPosition = new Vector3(0,posY,0);
		
		SetBtn();
	}
	
	public void OnLeavePopup () {
	}
	
	void Close () {
		BMSoundHelper.Play("se_btnclick");
		Scene.ClosePopup("SettingPopup", "CLOSE");
	}
	
	void OnClickSupport () {
		BMSoundHelper.Play("se_btnclick");
		PriveLio.Platform.SetRecoverPoint("help");
		SeltaVex.Share.SendFeedback();
	}
	
	void OnClickSettingBgm () {
		// The stored flag and the live BMSoundHelper switch are each inverted. They stay in step
		// as long as they were equal before the click.
		DataContainer<Data.Root>.Data.options.record.bgm = !DataContainer<Data.Root>.Data.options.record.bgm;
		
		BMSoundHelper.EnableBGM = !BMSoundHelper.EnableBGM;
		
		// The options are saved before Director applies the music setting.
		DataContainer<Data.Root>.Data.options.SaveContext();
		
		Director.Instance.BGMSetting();
		
		BMSoundHelper.Play("se_btnclick");
		
		SetBtn();
	}
	
	void OnClickSettingSfx () {
		// Follows the same order as the music toggle: invert the stored flag, invert the live
		// switch, save, apply through Director, then redraw.
		DataContainer<Data.Root>.Data.options.record.sfx = !DataContainer<Data.Root>.Data.options.record.sfx;
		
		BMSoundHelper.EnableSFX = !BMSoundHelper.EnableSFX;
		
		DataContainer<Data.Root>.Data.options.SaveContext();
		
		Director.Instance.SFXSetting();
		
		BMSoundHelper.Play("se_btnclick");
		
		SetBtn();
	}
	
	void OnClickNotice()
	{
		BMSoundHelper.Play("se_btnclick");
		
		DataContainer<Data.Root>.Data.options.record.notice = !DataContainer<Data.Root>.Data.options.record.notice;
		
		DataContainer<Data.Root>.Data.options.SaveContext();
		
		// Turning notices on registers the alarms, and turning them off removes every registered
		// alarm.
		if(DataContainer<Data.Root>.Data.options.record.notice)
			BlockAlarm.RegisterAlarm();
		else
			BlockAlarm.AllUnRegister();
		
		SetBtn();
	}
	
	void OnClickBack () {
		BMSoundHelper.Play("se_btnclick");
		Scene.ClosePopup("SettingPopup", "BACK");
	}
	
	/// <summary>
	/// Each option has three sprites: the button background (pink or gray), an icon (on or off) and
	/// a label (on or off).
	/// </summary>
	void SetBtn () {
		bgm.spriteName = DataContainer<Data.Root>.Data.options.record.bgm ? "btn_pink" : "btn_gray";
		sfx.spriteName = DataContainer<Data.Root>.Data.options.record.sfx ? "btn_pink" : "btn_gray";
		notice.spriteName = DataContainer<Data.Root>.Data.options.record.notice ? "btn_pink" : "btn_gray";
		
		bgmIcon.spriteName = DataContainer<Data.Root>.Data.options.record.bgm ? "icon_bgm_on" : "icon_bgm_off";
		sfxIcon.spriteName = DataContainer<Data.Root>.Data.options.record.sfx ? "icon_sfx_on" : "icon_sfx_off";
		noticeIcon.spriteName = DataContainer<Data.Root>.Data.options.record.notice ? "icon_noti_on" : "icon_noti_off";
		
		bgmLabel.spriteName = DataContainer<Data.Root>.Data.options.record.bgm ? "icn_on" : "icn_off";
		sfxLabel.spriteName = DataContainer<Data.Root>.Data.options.record.sfx ? "icn_on" : "icn_off";
		noticeLabel.spriteName = DataContainer<Data.Root>.Data.options.record.notice ? "icn_on" : "icn_off";
	}
	
	void OnEscape () {
		BMSoundHelper.Play("se_btnclick");
		Scene.ClosePopup("SettingPopup", "CLOSE");
	}
}
