using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Buying or restoring the full version in the up-sell menu, through LORVOZALib's adapter and the
/// build's store stand-in, which answers unpaid: only the test's own call makes a purchase succeed.
/// </summary>
public class PurchaseTests : LevelTest
{
	const string GoogleProduct = LORVOZALibAndroidAdapter.GOOGLE_PLAY_GAME_UNLOCK_CODE;
	const string AmazonProduct = LORVOZALibAndroidAdapter.AMAZON_GAME_UNLOCK_CODE;

	/// <summary>The up-sell scene: title, two sliders with gears and screenshots, the three buttons.</summary>
	static void RegisterUpSell()
	{
		Engine.RegisterScene("UpSell", () =>
		{
			GameObject go = new GameObject("UpSell");
			go.transform.position = new Vector3(0, 0, Z);
			UpSellMenu menu = go.AddComponent<UpSellMenu>();
			menu.OurSceneName = Scene.UpSell;
			GameObject title = Child(go, "title", 0, 250);
			menu.titleRenderer = title.AddComponent<MeshRenderer>();
			menu.titleAnimation = Anim(title, "title_fade");
			menu.LeftSlider = Anim(Child(go, "leftSlider", -250, 0), "slide").gameObject;
			menu.RightSlider = Anim(Child(go, "rightSlider", 250, 0), "slide").gameObject;
			menu.LeftGears = new List<GameObject> { Anim(Child(go, "leftGear"), "turn").gameObject };
			menu.RightGears = new List<GameObject> { Anim(Child(go, "rightGear"), "turn").gameObject };
			menu.LeftScreenShots = Enumerable.Range(0, 3).Select(i => Child(menu.LeftSlider, "shot" + i)).ToList();
			menu.RightScreenShots = Enumerable.Range(0, 3).Select(i => Child(menu.RightSlider, "shot" + i)).ToList();
			Button<GUIButton>(go, "btn_buy", -200, -250);
			Button<GUIButton>(go, "btn_already", 0, -250);
			Button<GUIButton>(go, "btn_mainmenu", 200, -250);
		});
	}

	/// <summary>A plain level root for a scene the menu goes on to.</summary>
	static void RegisterLevel(Scene scene)
	{
		Engine.RegisterScene(scene.ToString(), () =>
		{
			GameObject go = new GameObject(scene.ToString());
			go.transform.position = new Vector3(0, 0, Z);
			go.AddComponent<SceneRoot>().OurSceneName = scene;
		});
	}

	/// <summary>An unpaid player travels to chapter 2 and lands in the up-sell menu.</summary>
	static void SentToUpSell(bool googlePlay = true)
	{
		Device.Answers["isGooglePlayApp"] = googlePlay;
		StartGame();
		RegisterUpSell();
		RegisterLevel(Scene.MainMenu);
		Level(Scene.beach_Landing);
		Assert.Equal(Scene.UpSell, SceneManager.Instance.currentScene);
	}

	static GameObject Find(string name)
	{
		return GameObject.Find("UpSell/" + name);
	}

	/// <summary>A tap that ends on the frame the finger lifts, so the test answers for the store before it does.</summary>
	static void Press(string button)
	{
		Vector3 point = Camera.main.WorldToScreenPoint(Find(button).transform.position);
		Input.SetTouches(new Touch(0, point, TouchPhase.Began));
		Engine.Frame();
		Engine.Run(0.3f);
		Input.SetTouches(new Touch(0, point, TouchPhase.Ended));
		Engine.Frame();
	}

	static Device.Call[] Asked(string method)
	{
		return Device.Calls.Where(c => c.Method == method).ToArray();
	}

	/// <summary>A tap, and the store's answer with what it sets off.</summary>
	static void TapAndWait(string button)
	{
		TapOn(Find(button));
		Engine.Run(0.2f);
	}

	static bool LoadingBookShown()
	{
		return GameObject.Find("LoadingBook(Clone)") != null;
	}

	[Fact]
	public void AnUnpaidBuyKeepsTheMenuAndAPaidOneGoesOnToTheChapterAskedForAsPremium()
	{
		SentToUpSell();
		Assert.False(Bootloader.Instance.IsPremium);

		TapAndWait("btn_buy");
		Assert.Equal(new object[] { GoogleProduct }, Asked("purchaseProduct").Single().Args);
		Assert.Equal(Scene.UpSell, SceneManager.Instance.currentScene);
		Assert.False(LoadingBookShown());
		Assert.False(Bootloader.Instance.IsPremium);

		// This time the player pays: the store's answer is the test's own.
		Press("btn_buy");
		Assert.True(LoadingBookShown());
		Travel(() => IABAndroidManager.RaisePurchaseSucceeded(GoogleProduct));
		Assert.Equal(Scene.beach_Landing, Current().OurSceneName);
		Assert.True(Bootloader.Instance.IsPremium);
		Assert.Single(Asked("logPurchasePayWallClosed"));

		// Premium for the rest of the session: chapter 2 is open.
		Assert.Equal(Scene.beach_BeachHut, Level(Scene.beach_BeachHut).OurSceneName);
	}

	[Fact]
	public void OnTheOtherStoresBuildARestoreFindsNothingAndABuyThatSucceedsIsReportedOnce()
	{
		SentToUpSell(false);

		TapAndWait("btn_already");
		// The first recovery was the launch's own.
		Assert.Single(Asked("recoverAllPurchases").Skip(1));
		Assert.Equal(Scene.UpSell, SceneManager.Instance.currentScene);
		Assert.False(LoadingBookShown());
		Assert.False(Bootloader.Instance.IsPremium);

		Press("btn_buy");
		Assert.Equal(new object[] { AmazonProduct }, Asked("initiatePurchaseRequest").Single().Args);
		Travel(() => AmazonIAPManager.RaisePurchaseSuccessful(null));
		Assert.Equal(Scene.beach_Landing, Current().OurSceneName);
		Assert.True(Bootloader.Instance.IsPremium);
		Assert.Equal("yes", PlayerPrefs.GetString("ReportedPurchase"));
		Assert.Single(Asked("reportPurchaseSuccessful"));
		Assert.Empty(Asked("purchaseProduct"));
	}

	[Fact]
	public void AGooglePlayRestoreWaitsForTheStoreAndGoesOnWhenItReplaysThePurchase()
	{
		SentToUpSell();

		TapOn(Find("btn_already"));
		// The first restore was the launch's own, once billing was supported; the store finds nothing.
		Assert.Single(Asked("restoreTransactions").Skip(1));
		Assert.True(LoadingBookShown());
		// While the store is asked, the menu's buttons are ignored.
		TapOn(Find("btn_mainmenu"));
		Assert.Equal(Scene.UpSell, SceneManager.Instance.currentScene);

		Travel(() => IABAndroidManager.RaisePurchaseSucceeded(GoogleProduct));
		Assert.Equal(Scene.beach_Landing, Current().OurSceneName);
		Assert.True(Bootloader.Instance.IsPremium);
	}

	[Theory]
	[InlineData(UpSellMenu.UP_SELL_MENU_TYPE.HARD, Scene.MainMenu, "logPurchasePayWallShown softUpSellMenuPurchaseAttempted logPurchasePayWallClosed")]
	[InlineData(UpSellMenu.UP_SELL_MENU_TYPE.SOFT, Scene.sub_fish, "logPurchasePayWallShown softUpSellMenuShown softUpSellMenuPurchaseAttempted softUpSellMenuPurchaseCanceled logPurchasePayWallClosed")]
	public void TheSoftMenuReportsItsCancelledBuyAndTheMainMenuButtonLeavesForTheSceneSetUp(UpSellMenu.UP_SELL_MENU_TYPE type, Scene onFailure, string reports)
	{
		StartGame();
		RegisterUpSell();
		RegisterLevel(onFailure);
		// As the main menu's buy button or the cockpit's window sets the menu up.
		UpSellMenu.SetUpMenu(type, onFailure, onFailure);
		Travel(() => SceneManager.Instance.OnLoadScene(Scene.UpSell, true, false, false, Vignette.None, false, false));

		TapOn(Find("btn_buy"));
		Travel(() => TapOn(Find("btn_mainmenu")));

		Assert.Equal(onFailure, SceneManager.Instance.currentScene);
		string[] told = Device.Calls.Select(c => c.Method).Where(m => m.StartsWith("soft") || m.StartsWith("logPurchasePayWall")).ToArray();
		Assert.Equal(reports.Split(' '), told);
	}

	[Fact]
	public void TheStoresProductInformationIsReadAsDescriptionTitleAndPrice()
	{
		Boot();
		GameObject listener = GameObject.Find("LORVOZALibEventListener");
		Dictionary<string, string> heard = null;
		LORVOZALibEventListener.productInformationCallback += info => heard = info;

		listener.SendMessage("ProductInformationCallback", "Chapters 2 to 5;Full game;$4.99;extra");
		Assert.Equal(new Dictionary<string, string> { { "description", "Chapters 2 to 5" }, { "title", "Full game" }, { "price", "$4.99" } }, heard);
		Assert.Same(heard, LORVOZALibEventListener.productInformation);

		// Fewer than three fields: the message fails before any handler hears it.
		heard = null;
		listener.SendMessage("ProductInformationCallback", "Chapters 2 to 5");
		Assert.Null(heard);
		Assert.Contains(Engine.Log, line => line.StartsWith("Error"));
	}
}
