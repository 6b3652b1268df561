using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Sharing an achievement from its drop-down banner: the network's log-in, the composer with the
/// achievement's name filled in, the message edited on the keyboard, sent (the stand-ins record
/// the post) or refused when empty, and the composer closed.
/// </summary>
public class SharingTests : LevelTest
{
	static AchievementDropDown Banner
	{
		get { return AchievementSystem.Instance.achievementDropDown; }
	}

	/// <summary>
	/// The game with the social networks among the persistent objects, the banner's two share
	/// buttons and the composers' parts placed in front of the main camera, as their prefabs hold them.
	/// </summary>
	static void StartSharing()
	{
		StartGame();
		AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.PERFECT_PAIRER);
		Engine.Run(1f);
	}

	static GameObject Composer()
	{
		return GameObject.Find("FacebookComposer(Clone)") ?? GameObject.Find("TwitterComposer(Clone)");
	}

	static void Share(string network)
	{
		TapOn(Banner.transform.Find(network).gameObject);
		Engine.Run(0.2f);
	}

	static void Type(string message)
	{
		TapOn(Composer().transform.Find("field").gameObject);
		TouchScreenKeyboard.Opened.text = message;
		Engine.Frame();
		TouchScreenKeyboard.Opened.Submit();
		Engine.Frame();
	}

	static void Press(string button)
	{
		TapOn(Composer().transform.Find(button).gameObject);
		Engine.Run(0.2f);
	}

	static string[] Posts()
	{
		return Device.Calls.Where(c => c.Method == "postMessage" || c.Method == "postUpdate").Select(c => c.ClassName + " " + c.Args[0]).ToArray();
	}

	static int LogIns()
	{
		return Device.Calls.Count(c => c.Method == "loginWithRequestedPermissions" || c.Method == "showLoginDialog");
	}

	[Theory]
	[InlineData("facebook", "Facebook Found it! Well done")]
	[InlineData("twitter", "TwitterAndroid Found it!\nWell done")]
	public void FromTheBannerThePlayerLogsInEditsTheMessageAndSendsIt(string network, string posted)
	{
		StartSharing();

		Share(network);
		Assert.Equal(1, LogIns());
		string named = "I earned " + LanguageManager.Instance.GetTranslation("PERFECT_PAIRER") + "!";
		Assert.Equal(named, Composer().GetComponentInChildren<TextMesh>().text);
		Type("Found it!\nWell done");
		Press("send_btn");

		Assert.Equal(new[] { posted }, Posts());
		Assert.Null(Composer());

		// Logged in now: the next share opens the composer at once.
		Share(network);
		Assert.NotNull(Composer());
		Assert.Equal(1, LogIns());
	}

	[Theory]
	[InlineData("facebook")]
	[InlineData("twitter")]
	public void AnEmptyMessageIsNotSentAndCancelClosesTheComposerAndLetsTheBannerGo(string network)
	{
		StartSharing();
		Share(network);

		Type(string.Empty);
		Press("send_btn");
		Assert.Empty(Posts());
		Assert.NotNull(Composer());

		Press("cancel_btn");
		Assert.Null(Composer());
		Assert.True(Engine.RunUntil(() => Banner.animation.IsPlaying("achievement_hide"), 5f));
		Assert.Empty(Posts());
	}

	[Fact]
	public void AMessageTypedAfterAnEmptySendIsPostedToFacebook()
	{
		StartSharing();
		Share("facebook");
		Type(string.Empty);
		Press("send_btn");

		Type("Found it!");
		Press("send_btn");

		Assert.Equal(new[] { "Facebook Found it!" }, Posts());
		Assert.Null(Composer());
	}
}
