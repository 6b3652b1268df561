/*
 * Tests the preview scene's store links, the three book scenes and the newsletter prompt.
 * OpenPreview and OpenBook register a builder that creates the scene root, adds its script and
 * wires its buttons, then travel there with SceneManager.OnLoadScene. Device.Answers stubs the
 * device queries the scripts make, while Engine.OpenedUrls and Device.Calls record what they
 * opened or called. The newsletter prompt is tested from the booted main menu.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Cross-sell: the preview scene's store links by build and premium state, and the concept books
/// (the newsletter's concept-art book and the city's two books) that remember their page.
/// </summary>
public class CrossSellTests : LevelTest
{
	/// <summary>The preview scene as the main menu's sneak peek opens it.</summary>
	static PreviewScene OpenPreview()
	{
		Engine.RegisterScene("preview_scene", () =>
		{
			GameObject go = new GameObject("preview_scene");
			go.transform.position = new Vector3(0, 0, Z);
			PreviewScene preview = go.AddComponent<PreviewScene>();
			preview.OurSceneName = Scene.preview_scene;
			preview.heTitanicButton = Button<GUIButton>(go, "heTitanic", -300, 0).gameObject;
			preview.heEverestButton = Button<GUIButton>(go, "heEverest", -150, 0).gameObject;
			preview.heAmazonButton = Button<GUIButton>(go, "heAmazon", 0, 0).gameObject;
			// he6Button is the object named heSneakPeek; tapping it is expected to precache the
			// teaser video.
			preview.he6Button = Button<GUIButton>(go, "heSneakPeek", 150, 0).gameObject;
			preview.heDevilsTriangleButton = Button<GUIButton>(go, "heDevilsTriangle", 300, 0).gameObject;
		});
		return (PreviewScene)Travel(() => SceneManager.Instance.OnLoadScene(Scene.preview_scene, true, false, false, Vignette.None, false, false));
	}

	[Theory]
	[InlineData(true, false, "market://", "heafree")]
	[InlineData(true, true, "market://", "heafull")]
	[InlineData(false, false, "amzn://", "heafree")]
	[InlineData(false, true, "amzn://", "heafull")]
	public void TheAmazonGamesLinkGoesToTheBuildsStoreForTheEditionThePlayerHas(bool googlePlay, bool premium, string store, string edition)
	{
		// The store prefix is expected to follow this build answer, and the link's ending to
		// follow the premium state.
		Device.Answers["isGooglePlayApp"] = googlePlay;
		StartGame(premium);
		PreviewScene preview = OpenPreview();

		TapOn(preview.heAmazonButton);

		// Single also checks that the tap opened exactly one link.
		string url = Engine.OpenedUrls.Single();
		Assert.StartsWith(store, url);
		Assert.EndsWith(edition, url);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TitanicIsNotOfferedOnATabletAndTheSneakPeekPlaysTheTeaser(bool tablet)
	{
		StartGame();
		Device.Answers["isTablet"] = tablet;
		PreviewScene preview = OpenPreview();
		Assert.Equal(!tablet, GameObject.Find("preview_scene/heTitanic") != null);

		TapOn(preview.heEverestButton);
		TapOn(preview.he6Button);

		// Single holds because the sneak-peek tap opens no link; only the Everest tap does.
		Assert.Contains("everest", Engine.OpenedUrls.Single());
		Assert.Equal("HE6teaser_HD.mp4", Device.Calls.Last(c => c.Method == "precacheVideo").Args[0]);
	}

	[Fact]
	public void TheOwnAppLinkOpensTheStorePageOfThisGame()
	{
		StartGame();
		PreviewScene preview = OpenPreview();

		TapOn(preview.heDevilsTriangleButton);

		Assert.Equal(Device.Answers["getURLForOurApp"], Engine.OpenedUrls.Single());
	}

	/// <summary>A book of three pages with its arrows (and the newsletter book's quit button), travelled to.</summary>
	static void OpenBook(Scene scene)
	{
		Engine.RegisterScene(scene.ToString(), () =>
		{
			GameObject go = new GameObject(scene.ToString());
			go.transform.position = new Vector3(0, 0, Z);
			// page0 to page2 are found by path later; PageShown relies on GameObject.Find seeing
			// active objects only.
			List<GameObject> pages = Enumerable.Range(0, 3).Select(i => Child(go, "page" + i)).ToList();
			GameObject back = Button<GUIButton>(go, "btn_back", -300, -250).gameObject;
			GameObject next = Button<GUIButton>(go, "btn_next", 300, -250).gameObject;
			AudioClip turn = new AudioClip { name = "page_turn" };
			if (scene == Scene.iSplash_ConceptBook)
			{
				iSplash_ConceptBook book = go.AddComponent<iSplash_ConceptBook>();
				book.Pages = pages;
				book.backButton = back;
				book.nextButton = next;
				book.pageTurnSound = turn;
				book.quitButton = Button<GUIButton>(go, "btn_quit", 300, 250).gameObject;
			}
			else if (scene == Scene.city_ConceptBook)
			{
				city_ConceptBook book = go.AddComponent<city_ConceptBook>();
				book.Pages = pages;
				book.backButton = back;
				book.nextButton = next;
				book.pageTurnSound = turn;
			}
			else
			{
				city_Book book = go.AddComponent<city_Book>();
				book.Pages = pages;
				book.backButton = back;
				book.nextButton = next;
				book.pageTurnSound = turn;
			}
			// GetComponent<SceneRoot> finds the book script added in whichever branch ran.
			go.GetComponent<SceneRoot>().OurSceneName = scene;
		});
		Travel(() => SceneManager.Instance.OnLoadScene(scene, true, false, true, Vignette.None, false, false));
	}

	static int PageShown(Scene scene)
	{
		// Single throws unless exactly one page is active, so each read also checks that.
		return Enumerable.Range(0, 3).Single(i => GameObject.Find(scene + "/page" + i) != null);
	}

	static void Turn(Scene scene, string arrow)
	{
		TapOn(GameObject.Find(scene + "/btn_" + arrow));
	}

	[Theory]
	[InlineData(Scene.iSplash_ConceptBook)]
	[InlineData(Scene.city_ConceptBook)]
	[InlineData(Scene.city_Book)]
	public void ABookTurnsWithinItsEndsAndReopensOnTheLastPageLookedAt(Scene scene)
	{
		// The city is in a later chapter.
		StartGame(true);
		OpenBook(scene);
		Assert.Equal(0, PageShown(scene));

		Turn(scene, "back");
		Assert.Equal(0, PageShown(scene));
		// Next goes from 0 to 1 to 2, and a third next stays on 2.
		foreach (int page in new[] { 1, 2, 2 })
		{
			Turn(scene, "next");
			Assert.Equal(page, PageShown(scene));
		}
		Turn(scene, "back");
		Assert.Equal(1, PageShown(scene));
		// Three sounds: the two nexts that moved and the back from 2 to 1; the back on 0 and the
		// next on 2 play none.
		Assert.Equal(3, AudioSource.PlayedAtPoint.Count(clip => clip == "page_turn"));
		// The page on screen when leaving is saved as text in the book's own scene state.
		Assert.Equal("1", Saved(scene.ToString()).getValue("LAST_PAGE_LOOKED_AT"));

		// Only the city's own book adds to the journal.
		string entries = Saved(PersistentLogBook.LOG_BOOK_KEY).getValue("entries");
		Assert.Equal(scene == Scene.city_Book, entries.Length > 93 && entries[93] == 't');

		if (scene == Scene.iSplash_ConceptBook)
		{
			// The newsletter's book quits to the main menu.
			Engine.RegisterScene("MainMenu", () => new GameObject("MainMenu").AddComponent<SceneRoot>().OurSceneName = Scene.MainMenu);
			Travel(() => Turn(scene, "quit"));
			Assert.Equal(Scene.MainMenu, SceneManager.Instance.currentScene);
		}
		else
		{
			// The city books have no quit button, so the test leaves by travelling to a level.
			Level(Scene.sub_Lounge);
		}
		OpenBook(scene);
		// The rebuilt book reopens on the saved page 1, not on page 0.
		Assert.Equal(1, PageShown(scene));
	}
}

/// <summary>The newsletter prompt that the main menu's coupon opens while no newsletter was sent.</summary>
public class NewsletterTests : MenuTest
{
	[Theory]
	[InlineData("YesButton", true, true)]
	[InlineData("NoButton", false, false)]
	[InlineData("fader", false, false)]
	public void YesOpensTheSignUpAndNoOrTheFaderClosesThePrompt(string button, bool signUpOpened, bool promptStays)
	{
		MainMenu menu = BootToMainMenu();
		TravelTests.Button<GUIButton>(menu.gameObject, "btn_coupon", new Vector3(-4, 3, 10));
		TapOn("btn_coupon");
		Assert.NotNull(GameObject.Find("Confirm_Scene(Clone)"));

		TapOn(button);
		Engine.Run(0.5f);

		// Only Yes is expected to call the device's sign-up and keep the prompt; No and the fader
		// remove it.
		Assert.Equal(signUpOpened, Device.Calls.Any(c => c.Method == "openISplashNewsletter"));
		Assert.Equal(promptStays, GameObject.Find("Confirm_Scene(Clone)") != null);
		// No choice leaves the main menu.
		Assert.Equal(Scene.MainMenu, SceneManager.Instance.currentScene);
	}
}
