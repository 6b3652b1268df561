/*
 * Tests the conversation popup, the speaker popup and a sign's text popup over a level from
 * LevelTest. Open instantiates the conversation prefab under the level root, starts it at the
 * "start" step of the EngineerTalk asset and runs the engine briefly. Shown, Answers and Answer
 * then read the first chat line, list the active answers and tap one by index. Assertions read the
 * level's recorded messages, saved state and the counter kept under COUNT.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Conversations in the popup prefab (a test conversation under tests/Data/Conversations), opened
/// over a level as the level's script opens them; the speaker's timed popups and the text popups
/// of a sign.
/// </summary>
public class ConversationTests : LevelTest
{
	/// <summary>
	/// Counter of fully read conversations in the achievement state; one theory seeds it directly
	/// instead of reading conversations.
	/// </summary>
	const string COUNT = "ALL_STATEMENTS_SHOWN";

	/// <summary>Opens the engineer's conversation over the level, as a level's script does.</summary>
	static ConversationSystem Open(SceneRoot level)
	{
		GameObject popup = (GameObject)Object.Instantiate(Resources.Load("prefabs/Popup_conversation"));
		popup.transform.parent = level.transform;
		ConversationSystem talk = popup.GetComponent<ConversationSystem>();
		talk.Initialize((TextAsset)Resources.Load("Conversations/EngineerTalk"), "start");
		Engine.Run(0.2f);
		return talk;
	}

	static string Shown(ConversationSystem talk)
	{
		return talk.MainChatSpaces[0].GetComponent<TextMesh>().text;
	}

	static string[] Answers(ConversationSystem talk)
	{
		// Inactive buttons are dropped here, but Answer indexes all buttons, active or not, so the
		// two indexings only agree while the active buttons come first.
		return talk.ChatButtonGameObjects.Where(b => b.activeSelf).Select(b => b.GetComponentInChildren<TextMesh>().text).ToArray();
	}

	static void Answer(ConversationSystem talk, int index)
	{
		TapOn(talk.ChatButtonGameObjects[index]);
	}

	static int Completed()
	{
		return AchievementSystem.Instance.achievementSystemState.getValueAsInt(COUNT, 0);
	}

	[Fact]
	public void AConversationShowsAStepOffersItsAnswersJumpsOnATouchAndClosesOnEnd()
	{
		StartGame();
		SceneRoot level = Level(Scene.sub_Lounge);
		ConversationSystem talk = Open(level);
		Assert.Equal("Engineer name:", talk.NameTextFields[0].text);
		Assert.Equal("Mind the pipes.", Shown(talk));
		Assert.Equal(new[] { "Who are you?", "Goodbye." }, Answers(talk));

		// Answer 0 of start leads to the "who" step, whose one answer leads back; answer 1 of
		// start ends the conversation.
		Answer(talk, 0);
		Assert.Equal("I keep this boat running.", Shown(talk));
		Assert.Equal(new[] { "Back to the pipes." }, Answers(talk));
		Answer(talk, 0);
		Assert.Equal("Mind the pipes.", Shown(talk));
		Answer(talk, 1);

		// Unity's equality reports a destroyed object as null, so this checks that the popup was
		// destroyed.
		Assert.True(talk == null);
		Assert.Equal(new[] { "shown start", "shown who", "shown start", "OnConversationClosed" }, MessagesAt(level));
		Assert.Equal("end", Saved("sub_Lounge").getValue("LAST_STATEMENT_SHOWN"));
	}

	[Fact]
	public void ReopeningResumesAtTheLastStepShownAndAFinishedConversationClosesAtOnce()
	{
		StartGame();
		SceneRoot level = Level(Scene.sub_Lounge);
		ConversationSystem talk = Open(level);
		Answer(talk, 0);
		// Closing midway keeps the last step shown saved, so the next Open resumes there rather
		// than at start.
		TapOn(talk.buttonClose.gameObject);
		Assert.True(talk == null);

		talk = Open(level);
		Assert.Equal("I keep this boat running.", Shown(talk));
		Answer(talk, 0);
		Answer(talk, 1);
		Assert.Equal(2, MessagesAt(level).Count(m => m == "OnConversationClosed"));

		// Once the end was reached, Open yields a destroyed popup and only another close message,
		// with no step shown.
		talk = Open(level);
		Assert.True(talk == null);
		Assert.Equal(3, MessagesAt(level).Count(m => m == "OnConversationClosed"));
	}

	[Fact]
	public void AFullyReadConversationCountsOnceNotOnEveryOpening()
	{
		StartGame();
		SceneRoot level = Level(Scene.sub_Lounge);
		ConversationSystem talk = Open(level);
		Assert.Equal(0, Completed());
		Answer(talk, 0);
		Assert.Equal(1, Completed());
		Assert.True(Saved("sub_Lounge").hasKey(COUNT));
		TapOn(talk.buttonClose.gameObject);

		// Reopened, it resumes on a step that is read already.
		talk = Open(level);
		// From the resumed step the answer returns to start, and the count stays at 1.
		Answer(talk, 0);
		Assert.Equal("Mind the pipes.", Shown(talk));
		Assert.Equal(1, Completed());
	}

	[Fact]
	public void TheSoundSwitchIsSavedForTheNextConversationAndHoldsBackTheVoices()
	{
		StartGame();
		SceneRoot level = Level(Scene.sub_Lounge);
		ConversationSystem talk = Open(level);
		Assert.True(talk.buttonSound.IsOn);
		TapOn(talk.buttonSound.gameObject);
		// The switch is saved in the game state as "t" or "f", which is how the next Open starts
		// muted.
		Assert.Equal("t", Saved(StateManager.GAME_STATE).getValue("SOUND_DISABLED"));
		Answer(talk, 0);
		Assert.Null(talk.audio.clip);
		TapOn(talk.buttonClose.gameObject);

		// Reopened muted; switched on, the voices of the step shown play.
		talk = Open(level);
		Assert.False(talk.buttonSound.IsOn);
		TapOn(talk.buttonSound.gameObject);
		Assert.Equal("f", Saved(StateManager.GAME_STATE).getValue("SOUND_DISABLED"));
		// Switching sound on plays the shown step's voice without any answer being tapped.
		Assert.Equal("engineer_1", talk.audio.clip.name);
	}

	[Theory]
	[InlineData(Scene.sub_Lounge, false)]
	[InlineData(Scene.city_ShedExterior, true)]
	public void TheFifthFullyReadConversationEarnsLongWindedInChapterFiveOnly(Scene scene, bool earned)
	{
		StartGame(premium: true);
		SceneRoot level = Level(scene);
		// Seeded at 4, the single answer below brings the count to 5.
		AchievementSystem.Instance.achievementSystemState.AddObjectNoSave(COUNT, "4");
		Answer(Open(level), 0);
		Assert.Equal(5, Completed());
		Assert.Equal(earned, AchievementSystem.Instance.IsAchievementUnlocked(AchievementSystem.ACHIEVEMENT_TYPE.LONG_WINDED));
	}

	[Fact]
	public void ASpeakersPopupShowsOnlyTheirIconAndTextThenFadesAwayOrAtOnceWhenTouched()
	{
		StartGame();
		GameObject popup = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Popup_dialogue"));
		// With a time of 5, the popup is opaque at about 2.9 s, fading by 3.9 s and gone by 5.1 s.
		popup.GetComponent<DialogPopup>().OnInitialize(CharacterState.GAMEGUY, "Step right up!", 5f);
		Engine.Frame();
		// Skip(1) drops the popup's own transform, leaving only its children.
		Assert.Equal(new[] { "GAMEGUY", "text" }, popup.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name).ToArray());
		Assert.Equal("Step right up!", popup.GetComponentInChildren<TextMesh>().text);
		Engine.Run(2.9f);
		Assert.Equal(1f, popup.renderer.material.color.a);
		Engine.Run(1f);
		Assert.InRange(popup.renderer.material.color.a, 0f, 0.95f);
		Engine.Run(1.2f);
		Assert.True(popup == null);

		popup = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Popup_dialogue"));
		popup.GetComponent<DialogPopup>().OnInitialize(CharacterState.GIDEON, "Welcome.", 9f);
		// A tap removes the collider at once and ends the popup within 2 s despite its time of 9.
		TapOn(popup);
		Assert.True(popup.collider == null);
		Engine.Run(2f);
		Assert.True(popup == null);
	}

	[Fact]
	public void ASignShowsItsMessagesInTurnInOnePopupAndCountsAsSeenOnce()
	{
		StartGame();
		TextPopupButton sign = null;
		Level(Scene.sub_Lounge, go =>
		{
			sign = Button<TextPopupButton>(go, "sign", 200, 0);
			sign.messagesToDisplay = new List<string> { "It is locked.", "Still locked." };
		});

		List<string> shown = new List<string>();
		for (int i = 0; i < 3; i++)
		{
			TapOn(sign.gameObject);
			shown.Add(GameObject.Find("popupText(Clone)").GetComponentInChildren<TextMesh>().text);
		}
		Assert.Equal(new[] { "It is locked.", "Still locked.", "It is locked." }, shown);
		Assert.Single(Object.FindObjectsOfType(typeof(TextPopup)));
		// Seen is counted once, under a key of TEXT_POPUPS plus the first message's text.
		Assert.Equal(1, SceneManager.CumulativeStats.textPopupsSeen);
		Assert.Equal("True", Saved("TEXT_POPUPSIt is locked.").getValue("SEEN"));
		Engine.Run(5.6f);
		Assert.Null(GameObject.Find("popupText(Clone)"));
	}
}
