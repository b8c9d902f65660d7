/*
 * Shows the reward popup for one claimed quest or for a batch, then pays the coins when the player
 * confirms. OnEnterPopup reads an object[] whose first entry is "self" (with a Quest) or "all"
 * (with an array of QuestCompleteWidgetHandler), fills the texts, caches the reward name and
 * total, and starts the reveal coroutine and two star fades. OnClickOk credits the wallet, marks
 * each covered quest as received, saves, and closes the popup from CoinAnimation's completion
 * callback. OnLeavePopup stops the fades that OnEnterPopup started.
 */
using System.Collections;
using System.Collections.Generic;
using SeltaVex;
using PriveLio.Diagnostics;
using Data;
using Holoville.HOTween;
using UnityEngine;

public class QuestCompletePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private tk2dCamera cam = null;

	[SerializeField]
	private GameObject curtain = null;

	
	public GameObject title;
	public GameObject desc;
	public GameObject hint;
	public GameObject gift;
	public GameObject ribbon;
	public GameObject btnRoot;
    
	public tk2dSprite clearstarbg;
    public tk2dSprite clearstarbg2;
	public GameObject coloredPaper;
	
	public tk2dTextMesh message1;
	public tk2dTextMesh message3;
	
	public GameObject ribbonRoot;
	public GameObject messageRoot;

	public GameObject particle;
	public GameObject particleRoot;
	
	public tk2dTextMesh hintAnimationText;
	
	public GameObject hintAnimationPosition;
	
	public TopOverlayHandler coinInfo;

    /// <summary>
    /// Cached by OnEnterPopup so OnClickOk can credit the wallet without recomputing; in "all" mode
    /// the count is the summed total.
    /// </summary>
    private string rewardName = string.Empty;
    private int rewardCount = 0;
	/// <summary>
	/// Chooses which of quest or quests OnClickOk marks as received; only the one matching the last
	/// OnEnterPopup tag is set.
	/// </summary>
	private bool isAll = false;
	
	private Quest quest;
    private QuestCompleteWidgetHandler[] quests;
	/// <summary>
	/// Blockcoin balance snapshot taken on entry, before OnClickOk adds the reward.
	/// </summary>
	[HideInInspector]
	public int animationCount;

	public void DoDataExchange()
    {

	}
	
	public void OnEnterPopup(object param)
    {
		// OnClickOk hides the buttons, so they are shown again on every entry.
		btnRoot.gameObject.SetActive(true);
		
		object[] args = param as object[];
		if (((string)args[0]).Equals("self")) {
			this.isAll = false;
			this.quest = args[1] as Quest;
			this.message1.text = string.Format("Completed the \"{0}\" Quest", this.quest.title);
			this.message1.Commit();
			// Singular only for exactly one: 1 gives "1 Coin", 3 gives "3 Coins", 0 gives "0
			// Coin".
			this.message3.text = this.quest.rewardCount > 1 ? this.quest.rewardCount + " Coins" : this.quest.rewardCount + " Coin";
			this.message3.Commit();
			animationCount = PriveLio.Wallet.GetItemCount("blockcoin");
			this.hintAnimationText.text = "x" + this.quest.rewardCount;
			this.hintAnimationText.Commit();
            this.rewardName = this.quest.reward;
            this.rewardCount = this.quest.rewardCount;
		}
		else if (((string)args[0]).Equals("all")) {
			this.isAll = true;
			this.quests = args[1] as QuestCompleteWidgetHandler[];

            this.message1.text = string.Format("Completed the {0} Quests", this.quests.Length);
            this.message1.Commit();
            int totalReward = 0;
            // Sums every quest's reward; for rewards 10, 20 and 5 the texts read "35 Coins" and
            // "x35".
            for (int i = 0; i < this.quests.Length; i++)
                totalReward += this.quests[i].data.rewardCount;
			this.message3.text = totalReward > 1 ? totalReward + " Coins" : totalReward + " Coin";
			this.message3.Commit();
			animationCount = PriveLio.Wallet.GetItemCount("blockcoin");
			this.hintAnimationText.text = "x" + totalReward;
			this.hintAnimationText.Commit();
            // The whole total is credited under the first quest's reward name, so this reads
            // quests[0] and an empty array throws here.
            this.rewardName = this.quests[0].data.reward;
            this.rewardCount = totalReward;
		}
		
		StartCoroutine(coClearPopupAnimation());
		CommonAnimation.StartFadeInOutAnimation(this.clearstarbg, 1.0f);
        CommonAnimation.StartFadeInOutAnimation(this.clearstarbg2, 1.2f);
	}

	public void OnLeavePopup()
    {
		CommonAnimation.StopFadeInOutAnimation(this.clearstarbg);
        CommonAnimation.StopFadeInOutAnimation(this.clearstarbg2);
	}

	private void OnClickClose()
    {
		BMSoundHelper.Play("se_btnclick");
		Scene.ClosePopup("QuestCompletePopup", null);
	}

    private void OnClickOk()
    {
		BMSoundHelper.Play("se_btnclick");
		
		// Hiding the buttons first stops a second tap from crediting the reward again while the
		// coin animation runs.
		this.btnRoot.gameObject.SetActive(false);
        
        PriveLio.Wallet.Gain(this.rewardName, this.rewardCount);
        PriveLio.Wallet.Save();
        
		if (isAll) {
			for (int i = 0; i < this.quests.Length; i++) {
    			quests[i].data.record.isRecive = true;
    			quests[i].data.SaveContext();
    		}
		}else{
			quest.record.isRecive = true;
			quest.SaveContext();
		}

        // The coins start from hintAnimationPosition, converted into the camera's local space, and
        // the popup closes only once they finish.
        this.coinInfo.CoinAnimation(this.cam.transform.InverseTransformPoint(hintAnimationPosition.transform.position), this.rewardCount,
        delegate {
            Scene.ClosePopup("QuestCompletePopup", null);
        });
    }
	
	private IEnumerator coClearPopupAnimation()
    {
		BMSoundHelper.Play("se_questreward");
		// Every animated value is reset first so each run starts from the same pose: ribbon row at
		// y 0, message, gift and stars at zero scale, hint hidden.
		ribbonRoot.transform.localPosition = new Vector3(ribbonRoot.transform.localPosition.x , 0, ribbonRoot.transform.localPosition.z);
		messageRoot.transform.localScale = Vector3.zero;
		
		this.gift.gameObject.transform.localScale = Vector3.zero;

        this.clearstarbg.gameObject.transform.localScale = Vector3.zero;
        this.clearstarbg2.gameObject.transform.localScale = Vector3.zero;
		
		this.coloredPaper.SetActive(false);
		gift.gameObject.SetActive(true);
		hint.gameObject.SetActive(false);
		
		this.ribbon.gameObject.transform.localScale = new Vector3(0f, 0.5f, 1f);
		
		HOTween.To(this.ribbon.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))
					.Ease(EaseType.EaseOutBack));

		// Timeline from the start: ribbon grows over 0.3 s, gift pops at 0.2 s, stars at 0.3 s,
		// gift bounces and shakes at 0.8 s, bursts at 1.2 s, turns into the hint at 1.3 s, and
		// ribbon row and message come in at 1.5 s.
		yield return new WaitForSeconds(0.2f);
		
		gift.gameObject.Popup(0.5f);
        
		yield return new WaitForSeconds(0.1f);
        
		this.clearstarbg.gameObject.Popup(0.5f);
        this.clearstarbg2.gameObject.Popup(0.5f);
        
        yield return new WaitForSeconds(0.5f);
        
        Sequence seq = new Sequence();
				seq.Insert(0f, gift.gameObject.Bounce(0.2f, 2, 0.2f));
				seq.Insert(0f, gift.gameObject.ShakeRot(1f, 7f));
				// Rotation is zeroed before Play so the shake starts upright.
				gift.transform.localRotation = Quaternion.identity;
				seq.Play();	
				
		yield return new WaitForSeconds(0.4f);
        
		HOTween.To(this.gift.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f))
					.Ease(EaseType.EaseInBack));
	
		// A new copy of the particle prefab is parented under particleRoot at its origin and set
		// emitting on each run.
		GameObject particleObject = GameObject.Instantiate(particle);
		particleObject.transform.parent = particleRoot.gameObject.transform;
		particleObject.transform.localPosition = Vector3.zero;
		particleObject.GetComponent<ParticleEmitter>().emit = true;
		
		BMSoundHelper.Play("se_gethint");
		
		coloredPaper.SetActive(true);
		
		yield return new WaitForSeconds(0.1f);
		
		gift.gameObject.SetActive(false);
		hint.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(0.2f);
		
		HOTween.To(this.ribbonRoot.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(ribbonRoot.transform.localPosition.x , 3.25f, ribbonRoot.transform.localPosition.z))
					.Ease(EaseType.EaseOutBack));
		
		HOTween.To(this.messageRoot.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one)
					.Ease(EaseType.EaseOutBack));
	}


    private void OnEscape()
    {
		Scene.ClosePopup("QuestCompletePopup", null);
    }

}
