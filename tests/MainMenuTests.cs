/*
 * The main menu is checked as a real launch brings it up: every scene the menu can reach is
 * registered, the boot runs until the menu has control, and a test then taps a button through the
 * main camera. The tests set saved progress, the stored launch count and device answers
 * beforehand, then check which children are still there, which device methods were called and
 * which scene is current. Engine.Reset between launches stands for closing the game, so the next
 * launch reads only what was saved.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu as the boot brings it up: its buttons, the welcome text, the gates on launch
/// count, premium and cheat mode.
/// </summary>
public class MainMenuTests : GameTest
{
	/// <summary>The menu scene, the scenes its buttons lead to, and the port with its HUD.</summary>
	static void RegisterMenu()
	{
		// Each builder runs when its scene loads; the menu script's fields are wired to children
		// whose names the tests look up under MainMenu/.
		Engine.RegisterScene("MainMenu", () =>
		{
			MainMenu menu = TravelTests.Root<MainMenu>(Scene.MainMenu);
			GameObject go = menu.gameObject;
			menu.vignettes.Add(Vignette.SneakPeek);
			GameObject welcome = Child(go, "welcome");
			welcome.AddComponent<TextMesh>();
			menu.lastUserNameText = welcome.AddComponent<TextProcessor>();
			menu.titleRenderer = Child(go, "title").AddComponent<MeshRenderer>();
			Button(go, "btn_play", 0);
			menu.buyButton = Button(go, "btn_buy", 1);
			menu.buyButtonFoam = Child(go, "buyFoam");
			GameObject coupon = Button(go, "btn_coupon", 2);
			// The coupon button holds both the save art and the concept art, and whether the
			// newsletter was sent decides which one is left.
			menu.saveButtonCollider = coupon;
			menu.saveButtonArt = Child(coupon, "saveArt");
			menu.conceptArtButton = Child(coupon, "conceptArt");
			Button(go, "btn_strategy_guide", 3);
			Button(go, "btn_sneakpeek", 4);
			menu.FreeGamesItesm.Add(Button(go, "btn_moreGames", 5));
			menu.RateButtonItems.Add(Child(go, "rate"));
			menu.resetDataButton = Button(go, "btn_resetdata", 6).GetComponent<GUIButton>();
			menu.cheatModeButton = Button(go, "btn_cheatmode", 7).GetComponent<GUIButton>();
		});
		Engine.RegisterScene("SneakPeek", () => new GameObject("SneakPeek").AddComponent<VignetteRoot>());
		// Each destination is a bare root, which is enough for Current to report where the player
		// ended up.
		foreach (Scene other in new[] { Scene.UpSell, Scene.StrategyGuide, Scene.preview_scene, Scene.iSplash_ConceptBook, Scene.NY_newspaper })
		{
			Engine.RegisterScene(other.ToString(), () => TravelTests.Root<SceneRoot>(other));
		}
		Engine.RegisterScene("NY_port", () => TravelTests.Root<SceneRoot>(Scene.NY_port));
		InventoryTests.RegisterHud();
	}

	static GameObject Button(GameObject menu, string name, int slot)
	{
		// Slots lay the buttons out in a row: slot 0 at x -4, through slot 7 at x 3, all at y 2
		// and z 10.
		return Button<GUIButton>(menu, name, new Vector3(slot - 4, 2, 10)).gameObject;
	}

	/// <summary>A launch: the boot runs through its logos and videos until the menu is up.</summary>
	static void Launch()
	{
		RegisterMenu();
		BootScene.Build();
		// The boot gets up to sixty seconds to reach the menu with the controls accepting touches,
		// then one second more.
		Assert.True(Engine.RunUntil(() => SceneManager.Instance.currentScene == Scene.MainMenu && GUIController.Instance.IsActive, 60f));
		Engine.Run(1f);
	}

	static void Press(string button)
	{
		TravelTests.TapOn(GameObject.Find("MainMenu/" + button), Camera.main);
	}

	static bool Asked(string method)
	{
		return Device.Calls.Any(call => call.Method == method);
	}

	[Theory]
	[InlineData(false, Scene.NY_port)]
	[InlineData(true, Scene.NY_newspaper)]
	public void PlayWelcomesTheLastPlayerAndResumesTheSavedSceneOrStartsOverAfterTheEnd(bool gameFinished, Scene resumed)
	{
		// An earlier launch: Ann played as far as the port, and maybe to the end of the game.
		Boot();
		StateManager.Instance.CurrentUsername = "Ann";
		StateManager.Instance.SetLastSceneLoadedState(Scene.NY_port, true, true);
		if (gameFinished)
		{
			Chapter5.GetChapterSceneState().AddObject("COMPLETE", true.ToString());
			StateManager.Instance.Save();
		}
		// Closes the game; the next launch sees only the saved user, the last scene and, if set,
		// the completion.
		Engine.Reset();

		Launch();
		Assert.Equal("Welcome, Ann", GameObject.Find("MainMenu/welcome").GetComponent<TextMesh>().text);

		Press("btn_play");
		TravelTests.Settle();
		Assert.Equal(resumed, TravelTests.Current().OurSceneName);
		Assert.Equal(!gameFinished, HUD.Instance != null);
		// The completion flag is expected to be cleared in both cases.
		Assert.False(Chapter5.GetChapterSceneState().hasKey("COMPLETE"));
	}

	[Theory]
	[InlineData(1, false, false, false)]
	[InlineData(2, true, false, false)]
	[InlineData(4, true, false, false)]
	[InlineData(5, true, true, false)]
	[InlineData(6, true, true, true)]
	public void RateFreeGamesAndAdsComeWithTheLaunchCountAndCheatButtonsNever(int launch, bool rate, bool freeGames, bool ads)
	{
		// The first launch counts 0, and each one after counts on from the saved number.
		if (launch > 0)
		{
			// Worked case: launch 5 stores 4, and the menu then shows the rate item and free games
			// but requests no ad.
			PlayerPrefs.SetInt("LAUNCH_NUMBER", launch - 1);
		}
		Launch();

		Assert.Equal(rate, GameObject.Find("MainMenu/rate") != null);
		Assert.Equal(freeGames, GameObject.Find("MainMenu/btn_moreGames") != null);
		Assert.Equal(ads, Asked("showAd"));
		Assert.Null(GameObject.Find("MainMenu/btn_cheatmode"));
		Assert.Null(GameObject.Find("MainMenu/btn_resetdata"));
		Assert.NotNull(GameObject.Find("MainMenu/btn_buy"));
	}

	[Theory]
	[InlineData("btn_moreGames", false, "MainMenu", "showMoreGames")]
	[InlineData("btn_buy", false, "UpSell", "logPurchaseMainMenuShown")]
	[InlineData("btn_strategy_guide", false, "StrategyGuide", null)]
	[InlineData("btn_sneakpeek", true, "preview_scene", null)]
	[InlineData("btn_sneakpeek", false, "MainMenu", "mainMenuRateOpened")]
	[InlineData("btn_coupon", true, "iSplash_ConceptBook", null)]
	public void EachButtonLeadsWhereItSays(string button, bool ratedAndSubscribed, string scene, string deviceCall)
	{
		// A stored 4 makes this the fifth launch, the first count at which the free games button
		// shows, so it is there to press.
		PlayerPrefs.SetInt("LAUNCH_NUMBER", 4);
		Device.Answers["hasRated"] = ratedAndSubscribed;
		Device.Answers["hasSentNewsletter"] = ratedAndSubscribed;
		Launch();

		Press(button);
		TravelTests.Settle();
		Assert.Equal(scene, TravelTests.Current().OurSceneName.ToString());
		Assert.True(deviceCall == null || Asked(deviceCall));
		// Unrated, the sneak peek shows its close-up instead.
		Assert.Equal(button == "btn_sneakpeek" && !ratedAndSubscribed, VignetteRoot.IsVignetteOpen);
	}

	[Fact]
	public void TheCouponAsksForTheNewsletterThenOpensTheConceptBookAndRemembersIt()
	{
		Launch();
		Assert.Null(GameObject.Find("MainMenu/btn_coupon/conceptArt"));

		Press("btn_coupon");
		Assert.NotNull(GameObject.Find("Confirm_Scene(Clone)"));
		// While the newsletter is unsent, the menu stays the current scene.
		Engine.Run(1f);
		Assert.Equal(Scene.MainMenu, SceneManager.Instance.currentScene);

		// Once the device reports the newsletter sent, the pending step goes on to the concept
		// book and the confirmation is removed.
		Device.Answers["hasSentNewsletter"] = true;
		TravelTests.Settle();
		Assert.Equal(Scene.iSplash_ConceptBook, TravelTests.Current().OurSceneName);
		Assert.Null(GameObject.Find("Confirm_Scene(Clone)"));

		// The menu saved the fact on its way out: the next launch shows the concept book's button.
		Engine.Reset();
		Launch();
		Assert.Null(GameObject.Find("MainMenu/btn_coupon/saveArt"));
		Assert.NotNull(GameObject.Find("MainMenu/btn_coupon/conceptArt"));
	}

	[Fact]
	public void APremiumPlayerHasNoBuyButton()
	{
		Device.Answers["isPremiumVersion"] = true;
		Launch();
		Assert.Null(GameObject.Find("MainMenu/btn_buy"));
		Assert.Null(GameObject.Find("MainMenu/buyFoam"));
	}
}
