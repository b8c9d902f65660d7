/*
 * Shows the coin balance in the top bar, opens the store, and plays the coin-reward animation.
 * While enabled, it listens to Wallet.itemChangedCallback. Any item change rewrites the balance
 * and bounces the coin icon. CoinAnimation first shows the balance without the reward, flies five
 * coins to the icon, and counts the public num field up to the new balance. It calls the callback
 * only after all five coins have landed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PriveLio;
using SeltaVex;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;


public class TopOverlayHandler : MonoBehaviour {
	[SerializeField] private tk2dCamera cam = null;
	[SerializeField] private GameObject curtain = null;
	public tk2dSprite icon = null;
	public TextMesh coinCount = null;
	
	/// <summary>
	/// The count tween in CoCoinAnimation finds this field by the string "num", so renaming it
	/// breaks that tween.
	/// </summary>
	[HideInInspector] public float num = 0;
	
	static bool isOpenedQuestPopup = false;
	
	public void DoDataExchange () {
	}
	
	void OnEnable () {
		// Called with dummy arguments to refresh the text when enabled; the handler ignores both
		// arguments.
		OnChangedItem(null, 0);
		Wallet.itemChangedCallback += OnChangedItem;
	}
	
	void OnDisable () {
		Wallet.itemChangedCallback -= OnChangedItem;
	}
	
	void OnClickStore () {
		// Does nothing while the store is already the current popup or while the scene is locked.
		if(Scene.IsPopupOpen() && Scene.CurrentPopup().name.Equals("StorePopup"))
		{
			return;
		}
		if(Scene.IsLocked) {
			return;
		}
		
		BMSoundHelper.Play("se_btnclick");
		Scene.ShowPopup("StorePopup");
	}
	
	void OnChangedItem (InventoryItem item, int count) {
		coinCount.text = Wallet.GetItemCount("blockcoin") == 0 ? "0" : "" + Wallet.GetItemCount("blockcoin");
		
		Bounce(icon.gameObject, new Vector3(1.3f, 1.3f, 1f));
	}
	
	void Bounce (GameObject go, Vector3 scale) {
		if( go == null ) {
			return;
		}
		
		// The sequence id is the object's instance ID, so a running bounce on the same icon is
		// finished before a new one starts from rest.
		HOTween.Complete( go.GetInstanceID().ToString() );
		
		// Scale follows a curved path from 1 to the given scale and back to 1, over 1 s, looped 3
		// times.
		Vector3[] s = {Vector3.one, scale, Vector3.one};
		TweenParms iconTweenParms = new TweenParms().Prop("localScale", new PlugVector3Path(s, false, PathType.Curved)).Ease(EaseType.EaseOutBounce, 10f).Loops(3);

		Sequence seq = new Sequence(new SequenceParms().Id(go.GetInstanceID().ToString()));
		seq.Append(HOTween.To(go.transform, 1, iconTweenParms));
		seq.Play();
	}
	
	public void StartCoinGap(int getCoin) {
		// Assumes the wallet already includes the reward: with a balance of 500 and getCoin 20 it
		// shows "480".
		var count = Wallet.GetItemCount("blockcoin") - getCoin;
		coinCount.text = count == 0 ? "0" : string.Format("{0}",count);
	}
	
	public void CoinAnimation (Vector3 position, int getCoin, Action callback) {
		StartCoroutine( CoCoinAnimation(position, getCoin, callback) );
	}
	
	IEnumerator CoCoinAnimation (Vector3 position, int getCoin, Action callback) {
		int prevCoinCount = Wallet.GetItemCount("blockcoin") - getCoin;
		coinCount.text = prevCoinCount == 0 ? "0" : string.Format("{0}",prevCoinCount);
		
		int completeCount = 0;
		// Five coins are spawned 0.15 s apart, and each one raises completeCount when it arrives.
		for (int i = 0; i < 5; ++i) {
			CoinHandler coinWidget = Widget.Create<CoinHandler>();
			coinWidget.transform.parent = this.transform;
			coinWidget.transform.localPosition = new Vector3(position.x, position.y, -20f);
			coinWidget.name = "clearCoin";
			
			coinWidget.SetData(icon.transform.position, 1f, 0.77f, 0, (_obj) => { completeCount++; });
			yield return new WaitForSeconds(0.15f);
		}
		
		// The count-up starts as soon as the first coin lands.
		while(completeCount < 1) {
			yield return new WaitForEndOfFrame();
		}
		
		// num starts at the old balance and is tweened to the new one over 0.75 s, for example 480
		// to 500. OnComplete then sets the exact final value.
		num = prevCoinCount;
		var seq = new Sequence(new SequenceParms().Id(gameObject.name + "_COUNT_ANIMATION"));
		
		var parms = new TweenParms()
					.Prop("num", prevCoinCount + getCoin) 
					.Ease(EaseType.EaseOutSine) 
					.OnUpdate( () => { UpdateText(); } )
					.OnComplete(() => {
						num = prevCoinCount + getCoin;
					});
						
		seq.Insert(0f, HOTween.To(this, 0.75f, parms));
		seq.Play(); 
		
		yield return new WaitForSeconds(1f);
		
		// After a 1 s pause, waits until all five coins have landed, then waits another 0.2 s
		// before the optional callback.
		while(completeCount != 5) {
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForSeconds(0.2f);
		
		if(callback != null) {
			callback();
		}
	}
	
	void UpdateText () {
		// The cast truncates, so a num of 487.6 shows "487".
		coinCount.text = (int)num == 0 ? "0" : string.Format("{0}",(int)num);
	}
}
