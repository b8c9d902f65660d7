using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public static partial class Game
{
	/// <summary>Runs the action with the engine's error log captured.</summary>
	public static string ErrorLog(Action action)
	{
		TextWriter old = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try { action(); }
		finally { Console.SetError(old); }
		return log.ToString();
	}
}

public class PopupTests
{
	static bool Active(GameObject go) { return go.activeSelf; }

	// 18: the sign-in popup signs in and out; its buttons follow the sign-in and release the input lock.
	[Fact]
	public void SignInPopupSignsInAndOut()
	{
		Game.ToIntro();
		Game.Do("call IntroSceneHandler OnClickGooglePlay");
		Assert.Equal("GooglePlayPopup", Game.PopupName);
		GooglePlayPopupHandler p = Game.Find<GooglePlayPopupHandler>();
		Assert.True(Active(p.signIn) && Active(p.leaderboardOff) && !Active(p.leaderboard));

		Game.Do("call GooglePlayPopupHandler OnClick_Form_btn_SignIn");
		Assert.True(Social.localUser.authenticated);
		Assert.True(Active(p.signOut) && Active(p.leaderboard) && Active(p.achievement) && !Active(p.signIn));
		Assert.False(Scene.IsLocked);

		Game.Do("call GooglePlayPopupHandler OnClick_Form_btn_SignOut");
		Assert.False(Social.localUser.authenticated);
		Assert.True(Active(p.signIn) && Active(p.achievementOff) && !Active(p.signOut));

		// Leaderboard and achievements while signed out sign in first, and leave no lock behind.
		Game.Do("call GooglePlayPopupHandler OnClick_Form_btn_Leaderboard", "wait 1");
		Assert.True(Social.localUser.authenticated);
		Assert.False(Scene.IsLocked);
		Assert.True(Active(p.signOut) && Active(p.leaderboard));  // refreshed on the return from the screen
		Game.Do("call GooglePlayPopupHandler OnClick_Form_btn_Achievement");
		Assert.False(Scene.IsLocked);

		Game.Do("key escape");
		Assert.Null(Game.PopupName);
	}

	// 19: the back key on the intro opens the exit popup; back closes it, OK quits the host.
	[Fact]
	public void BackKeyOnIntroAsksToQuit()
	{
		Game.ToIntro();
		Game.Do("key escape");
		Assert.Equal("ExitPopup", Game.PopupName);
		Game.Do("key escape");
		Assert.Null(Game.PopupName);
		Assert.False(Host.QuitRequested);
		Game.Do("key escape", "call ExitPopupHandler OnClickOk");
		Assert.True(Host.QuitRequested);
	}

	// Back key: to the top popup, else the scene. The clear popup's back is Next; the pause popup's back (CLOSE)
	// stays in play (the lists' back key: FlowTests).
	[Fact]
	public void BackKeyGoesToTheTopPopupElseTheScene()
	{
		Game.ToIntro();
		Game.ToLevel(0, 0);
		Game.Solve();
		Game.Wait(4f);
		Assert.Equal("ClearPopup", Game.PopupName);
		Game.Do("key escape");
		Game.Wait(1f);
		Assert.Null(Game.PopupName);
		Assert.Equal(1, Game.Data.currentLevel.num);

		Game.Do("key escape");
		Assert.Equal("SettingPopup", Game.PopupName);
		Game.Do("key escape");
		Game.Wait(1.5f);
		Assert.Null(Game.PopupName);
		Assert.Equal("PlayScene", Game.SceneName);
	}

	// The having-fun answer picks the next popup; once answered, the prompt does not come again.
	[Theory]
	[InlineData("call HavingFunPopupHandler OnClickNotReally", "FeedbackPopup")]
	[InlineData("call HavingFunPopupHandler OnClickClose", null)]
	[InlineData("key escape", null)]
	public void HavingFunAnswerPicksTheNextPopup(string answer, string next)
	{
		Game.ToIntro();
		Director.isShowReviewPopup = true;
		Game.Do("call IntroSceneHandler OnClickPlay");
		Game.Wait(4f);
		Assert.Equal("HavingFunPopup", Game.PopupName);
		Game.Do(answer);
		Assert.Equal(next, Game.PopupName);
		if (next != null) Game.Do("key escape");
		Assert.Null(Game.PopupName);

		Director.isShowReviewPopup = true;
		try
		{
			Game.Restart();
			Game.Do("key escape", "call IntroSceneHandler OnClickPlay");
			Game.Wait(4f);
			Assert.Equal("PackageScene", Game.SceneName);
			Assert.Null(Game.PopupName);
		}
		finally { Director.isShowReviewPopup = false; }
	}

	// 22: the attendance reward flies five coins and counts up; the top overlay follows the wallet, its store button opens one store.
	[Fact]
	public void CoinOverlayFollowsTheWallet()
	{
		Game.Boot();
		Game.Do("call TutorialPopupHandler OnClickSkip");
		Game.Wait(2f);
		Assert.Equal("AttendPopup", Game.PopupName);
		TopOverlayHandler popupCoins = Game.Find<AttendPopupHandler>().coinInfo;
		TopOverlayHandler top = UnityEngine.Object.FindObjectsOfType(typeof(TopOverlayHandler)).Cast<TopOverlayHandler>().First(t => t.name == "TopOverlay");

		Game.Do("call AttendPopupHandler OnClosePopup");
		Game.Wait(0.7f);
		Assert.Equal(15, Game.Coins);
		Assert.Equal("15", top.coinCount.text);
		Assert.Equal("0", popupCoins.coinCount.text);
		Assert.Equal(5, popupCoins.GetComponentsInChildren<CoinHandler>(false).Length);
		Game.Wait(1.2f);
		Assert.Equal("15", popupCoins.coinCount.text);
		Game.Wait(2f);
		Assert.Null(Game.PopupName);

		PriveLio.Wallet.Use("blockcoin", 5);
		Assert.Equal("10", top.coinCount.text);
		Game.Do("call TopOverlay OnClickStore", "call TopOverlay OnClickStore");
		Assert.Equal("StorePopup", Game.PopupName);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(StorePopupHandler)));
	}

	// 23: the notice and leave-level popups hand their result to the opener.
	[Theory]
	[InlineData("PlayExitPopup", "call PlayExitPopupHandler OnClickOk", true)]
	[InlineData("PlayExitPopup", "call PlayExitPopupHandler OnClickClose", false)]
	[InlineData("PlayExitPopup", "key escape", false)]
	[InlineData("NoticePopup", "call NoticePopupHandler Close", null)]
	[InlineData("NoticePopup", "key escape", null)]
	public void NoticeAndLeaveLevelPopupsCloseWithTheirResult(string popup, string close, object result)
	{
		Game.ToIntro();
		object got = "none";
		Scene.ShowPopup(popup, null, r => got = r);
		Assert.Equal(popup, Game.PopupName);
		Game.Do(close);
		Assert.Null(Game.PopupName);
		Assert.Equal(result, got);
	}

	// 24: the handler Director registers logs an unhandled exception: type, message and stack.
	[Fact]
	public void UnhandledExceptionsAreLogged()
	{
		Game.ToIntro();
		Exception thrown;
		try { throw new InvalidOperationException("the board broke"); }
		catch (Exception e) { thrown = e; }
		string log = Game.ErrorLog(() => Director.Instance.UnhandledExceptionEventHandler(AppDomain.CurrentDomain, new UnhandledExceptionEventArgs(thrown, true)));
		Assert.Contains("InvalidOperationException: the board broke", log);
		Assert.Contains(nameof(UnhandledExceptionsAreLogged), log);
	}

	// 25: a shop item's server price when filled in, else its local price.
	[Fact]
	public void ServerPriceElseLocalPrice()
	{
		Game.Boot();
		ShopItem item = PriveLio.Context.UncleBill.GetShopItemByID("blockcoin240");
		Assert.Equal(item.price, ServerPrice.GetItemPrice("blockcoin240"));
		item.serverPrice = "1.200 KRW";
		Assert.Equal("1.200 KRW", ServerPrice.GetItemPrice("blockcoin240"));
	}
}
