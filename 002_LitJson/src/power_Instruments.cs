/*
 * Runs a power puzzle of five coloured buttons, each unlocked by its own sub-puzzle: clarinet
 * toggles plus a soccer ball (purple), a water level raised by a bucket and cannon balls (blue),
 * three brass bar columns (green), and two paint fills whose purple rings must overlap in time
 * (red and yellow). Once all five are locked, a key press starts a sound memory game in
 * CorrectColourOrder. Progress is written to SceneState keys as it happens, and OnSceneLoaded
 * replays it; the chapter-level POWER_ON key marks the end. Message handlers start coroutines that
 * play sounds, then lock a button or let it rise; OnHintUsed solves the first unsolved part.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class power_Instruments : SceneRoot
{
	/// <summary>
	/// Values are used as indexes into SoundForKeys and EarlyCutOffTimeForCompletionSounds, so the
	/// order of this enum must match those lists.
	/// </summary>
	private enum ColourButtons { PURPLE = 0, BLUE, GREEN, RED, YELLOW };
	/// <summary>
	/// Which brass pipe was moved; MIDDLE_COLUMN stands for the top pipe, which moves the left and
	/// right columns.
	/// </summary>
	private enum ColumnPosition { LEFT_COLUMN = 0, MIDDLE_COLUMN, RIGHT_COLUMN };
	/// <summary>
	/// GREEN is set only when a column is at level 6; any other level gives RED.
	/// </summary>
	private enum ColumnColour { RED = 0, GREEN };
	
	/// <summary>
	/// Target pattern for clairinetStates, index-aligned with ClairinetButtons; true means the
	/// toggle is on. isPefectConfigurationOnClairinet reads one entry per element here, so at least
	/// six toggle buttons must exist.
	/// </summary>
	static bool[] CORRECT_CLAIRINET_STATES = new bool[]{ false, true, true, false, false, true };
	
	/// <summary>
	/// Sequence the memory game teaches: round n plays and expects the first n entries, so five
	/// rounds finish the game.
	/// </summary>
	static ColourButtons[] CorrectColourOrder = new ColourButtons[]
	{
		ColourButtons.RED,
		ColourButtons.GREEN,
		ColourButtons.YELLOW,
		ColourButtons.PURPLE,
		ColourButtons.BLUE
	};
	/// <summary>
	/// Seconds trimmed off each key sound before the next step, indexed by colour value (YELLOW = 4
	/// gets 0.5), not by position in the sequence. Example: a 2.5 s purple clip gives a 1.5 s wait.
	/// </summary>
	static float[] EarlyCutOffTimeForCompletionSounds = new float[]{ 1f, 1f, 1f, 1f, 0.5f };
	
	/// <summary>
	/// Counts the items poured or dropped into the water tank, stored as text; see GetBlueState.
	/// </summary>
	private const string BLUE_STATE_KEY = "BLUE_STATE_KEY";
	/// <summary>
	/// Suffix appended to a button's name to form its SceneState key; the key's presence alone
	/// means that button is locked.
	/// </summary>
	private const string LOCKED = "_locked";
	private const string CANNON_BALL_PICKED_UP = "CANNON_BALL_PICKED_UP";
	/// <summary>
	/// The toggle index is appended to form one key per clarinet toggle, whose value is "Y" when
	/// that toggle is on.
	/// </summary>
	private const string STOPPER_IS_OPEN = "STOPPER_IS_OPEN";
	private const string SOCCER_BALL_IS_PLACED = "SOCCER_BALL_IS_PLACED";
	
	/// <summary>
	/// A prefix, not a full name: cannon balls are matched with StartsWith, so any item whose name
	/// begins with this text counts.
	/// </summary>
	private const string CANNON_BALL_ITEM = "in_cannonball";
	private const string BUCKET_ITEM = "in_bucket";
	private const string CANNON_BALLS_ADDED = "CANNON_BALLS_ADDED";
	private const string WATER_LEVEL = "WATER_LEVEL";
	
	/// <summary>
	/// Per-column bar counts in the range 0 to 12, saved after every pipe move.
	/// </summary>
	private const string LEFT_LEVEL = "LEFT_LEVEL", MIDDLE_LEVEL = "MIDDLE_LEVEL", RIGHT_LEVEL = "RIGHT_LEVEL";
	private const string LEFT_COLOUR = "LEFT_COLOUR", MIDDLE_COLOUR = "MIDDLE_COLOUR", RIGHT_COLOUR = "RIGHT_COLOUR";
	
	private const string PURPLE_RING_PULSE = "purple_ring_pulse";
	
	public GameObject LeftVignetteButton;
	public GameObject RightVignetteButton;
	public GameObject LeftVignette;
	public GameObject RightVignette;
	
	//Clairinet
	public GameObject			CannonBall;
	public power_InstrumentsButton	PurpleButton;
	public power_InstrumentsButton	BlueButton;
	public power_InstrumentsButton	YellowButton;
	public power_InstrumentsButton	RedButton;
	public power_InstrumentsButton	GreenButton;
	/// <summary>
	/// The order of this list defines the index used by clairinetStates, buttonList and the
	/// STOPPER_IS_OPEN keys.
	/// </summary>
	public List<GameObject>		ClairinetButtons;
	public GameObject				SoccerBallSpot;
	/// <summary>
	/// Indexed by the number of open spots, clamped to the last entry.
	/// </summary>
	public List<AudioClip>		IncorrectClairinetStates; 
	public AudioClip				CorrectClairinetState;
	
	
	//Water
	public GameObject BucketTipping;
	public GameObject BucketUpright;
	
	public GameObject WaterVert;
	public GameObject WaterHoriz;
	public GameObject WaterPour;
	
	public GameObject Splash;
	public GameObject SubSplash;
	public GameObject CannonBallDropperCollider;
	
	/// <summary>
	/// Ordered list; the first CannonBallsDroppedIn entries are shown as already dropped, and the
	/// next one is used by handleCannonBallAdded.
	/// </summary>
	public List<GameObject> CannonBalls;
	
	public AudioClip CannonBallDropSound;
	public AudioClip CannonBallSplashSound;
	
	public AudioClip WaterPourSound;
	/// <summary>
	/// Indexed by water level 0 to 3, so four entries are needed.
	/// </summary>
	public List<AudioClip> WaterBottleErrorSounds;
	public AudioClip WaterBottleCorrectSound;
	
	//Brass
	public List<GameObject> RedBarsLeft;
	public List<GameObject> RedBarsMiddle;
	public List<GameObject> RedBarsRight;
	public List<GameObject> GreenBarsLeft;
	public List<GameObject> GreenBarsMiddle;
	public List<GameObject> GreenBarsRight;
	public GameObject		LeftPipe;
	public GUIButton		LeftPipeLeftButton;
	public GUIButton		LeftPipeRightButton;
	
	public GameObject		RightPipe;
	public GUIButton		RightPipeLeftButton;
	public GUIButton		RightPipeRightButton;
	
	public GameObject		TopPipe;
	public GUIButton		TopPipeUpButton;
	public GUIButton		TopPipeDownButton;
	
	public AudioClip		BrassSlideSound;
	/// <summary>
	/// Indexed by a column level, so it needs one clip for each level from 0 to 12.
	/// </summary>
	public List<AudioClip>BrassPlaySounds;
	public AudioClip		BrassAllCorrectSound;
	
	//Paint
	public GameObject LeftFillingPlane;
	public GameObject LeftFillingParticle;
	public GameObject LeftPurpleRing;
	public AudioClip LeftFillingSound;
	public GameObject RightFillingPlane;
	public GameObject RightFillingParticle;
	public GameObject RightPurpleRing;
	public AudioClip RightFillingSound;
	
	//Buttons
	public GameObject PurpleKeyGlow;
	public GameObject RedKeyGlow;
	public GameObject BlueKeyGlow;
	public GameObject GreenKeyGlow;
	public GameObject YellowKeyGlow;
	
	public GUIButton PurpleKey;
	public GUIButton RedKey;
	public GUIButton BlueKey;
	public GUIButton GreenKey;
	public GUIButton YellowKey;

	public GameObject PurpleButtonGlow;
	public GameObject BlueButtonGlow;
	public GameObject GreenButtonGlow;
	public GameObject RedButtonGlow;
	public GameObject YellowButtonGlow;
	
	//Game Mechanics
	public List<AudioClip> SoundForKeys;
	public AudioClip MemoryGameMistakeSound;
	public AudioClip MemoryGameCompletionSound;
	
	//Success
	public GameObject Sparkles;
	
	/// <summary>
	/// These three collections are filled together in OnSceneLoaded from ClairinetButtons. The
	/// dictionary maps a toggle's GameObject name back to its index, so names must be unique or
	/// Dictionary.Add throws.
	/// </summary>
	private List<GUIToggleButton> buttonList = new List<GUIToggleButton>();
	private Dictionary<string,int> buttonsIndexesByNameList = new Dictionary<string,int>();
	private List<bool> clairinetStates = new List<bool>();
	private bool soccerBallPlaced = false;
	
	private int CannonBallsDroppedIn;
	private int WaterLevel;
	
	/// <summary>
	/// Levels start at 3, 11 and 4 when nothing is saved; the brass puzzle is solved when all three
	/// equal 6.
	/// </summary>
	private int leftLevel, middleLevel, rightLevel;
	private ColumnColour leftColour, middleColour, rightColour;
	
	/// <summary>
	/// True while the matching purple ring is showing; handleBothPurpleRingsActive locks red and
	/// yellow when both are true at the same moment.
	/// </summary>
	private bool leftPurpleRingActive = false;
	private bool rightPurpleRingActive = false;
	
	/// <summary>
	/// Not saved, so after a reload the memory game starts again from round 1 on the next key
	/// press.
	/// </summary>
	private bool memoryGameStarted = false;
	private bool isLeftPipeMoving = false;
	private bool isRightPipeMoving = false;
	private bool isTopPipeMoving = false;
	/// <summary>
	/// Blocks key presses while a demo, or the player's own key sound, is playing.
	/// </summary>
	private bool isDemoingSoundSequence = false;
	/// <summary>
	/// Step is the index into CorrectColourOrder that the player must press next; round is how many
	/// colours the current round contains.
	/// </summary>
	private int currentMemoryGameStep = 0;
	private int currentMemoryGameRound = 0;
	
	private bool firstTimeOpened = true;

	/// <summary>
	/// Restores every sub-puzzle from SceneState before the first frame. Finished animations are
	/// sampled at their last frame instead of replayed, locked buttons are initialised locked with
	/// their finished visuals, and the controls of solved parts are disabled or hidden.
	/// </summary>
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		
		LeftVignette.SetActiveRecursively(false);
		RightVignette.SetActiveRecursively(false);
		
		if (SceneState.hasKey(CANNON_BALL_PICKED_UP))
		{
			Destroy(CannonBall);
		}
		
		// Builds the toggle list, its saved on/off state and the name-to-index lookup in one pass,
		// so all three share the same index.
		for (int i = 0; i < ClairinetButtons.Count; ++i)
		{
			buttonList.Add(ClairinetButtons[i].GetComponent<GUIToggleButton>());
			clairinetStates.Add(SceneState.getValue(STOPPER_IS_OPEN + i) == "Y");
			buttonsIndexesByNameList.Add(ClairinetButtons[i].name,i);
		}
		soccerBallPlaced = SceneState.hasKey(SOCCER_BALL_IS_PLACED);
		if (soccerBallPlaced)
		{
			// Removes the spot's child named "mesh", the same collider name that
			// OnItemMagnifierHit treats as the soccer ball drop target.
			Destroy(SoccerBallSpot.transform.FindChild("mesh").gameObject);
		}
		
		// A solved purple part also freezes the clarinet toggles.
		if (SceneState.hasKey(PurpleButton.name + LOCKED))
		{
			PurpleButton.Initialize(true, PurpleKeyGlow);
			disableClairinetButtons();
		}
		else
		{
			PurpleButton.Initialize(false, PurpleKeyGlow);
		}

		BlueButton.Initialize(SceneState.hasKey(BlueButton.name + LOCKED), BlueKeyGlow);

		CannonBallsDroppedIn = SceneState.getValueAsInt(CANNON_BALLS_ADDED, 0);
		WaterLevel = SceneState.getValueAsInt(WATER_LEVEL, 0);
		
		BucketUpright.active = false;
		BucketTipping.active = false;
		
		WaterPour.active = false;
		
		// Balls already dropped are shown at the end of their fall animation; the rest stay hidden
		// until handleCannonBallAdded uses them.
		for (int i = 0; i < CannonBalls.Count; ++i)
		{
			if (i < CannonBallsDroppedIn)
			{
				CannonBalls[i].active = true;
				AnimationClip anim = CannonBalls[i].animation.clip;
				CannonBalls[i].SampleAnimation(anim, anim.length);
			}
			else
			{
				CannonBalls[i].active = false;
			}
		}
		
		// Clip names run from WaterStep1 upwards; level 0 has no clip and needs no sampling.
		if (WaterLevel > 0)
		{
			AnimationClip anim = WaterVert.animation.GetClip("WaterStep" + WaterLevel);
			WaterVert.SampleAnimation(anim, anim.length);
		}
		
		bool keyGreenLocked = SceneState.hasKey(GreenButton.name + LOCKED);
		
		GreenButton.Initialize(keyGreenLocked, GreenKeyGlow);
		
		leftLevel = SceneState.getValueAsInt(LEFT_LEVEL, 3);
		middleLevel = SceneState.getValueAsInt(MIDDLE_LEVEL, 11);
		rightLevel = SceneState.getValueAsInt(RIGHT_LEVEL, 4);
		leftColour = SceneState.getValueAsEnum<ColumnColour>(LEFT_COLOUR);
		middleColour = SceneState.getValueAsEnum<ColumnColour>(MIDDLE_COLOUR);
		rightColour = SceneState.getValueAsEnum<ColumnColour>(RIGHT_COLOUR);
		
		// A solved brass part hides all six pipe buttons, so the levels can no longer change.
		LeftPipeLeftButton.gameObject.active = !keyGreenLocked;
		LeftPipeRightButton.gameObject.active = !keyGreenLocked;
		
		RightPipeLeftButton.gameObject.active = !keyGreenLocked;
		RightPipeRightButton.gameObject.active = !keyGreenLocked;
		
		TopPipeUpButton.gameObject.active = !keyGreenLocked;
		TopPipeDownButton.gameObject.active = !keyGreenLocked;
		
		// Red and yellow are locked together, but each restores its own side's filled plane and
		// pulsing ring.
		if (SceneState.hasKey(RedButton.name + LOCKED))
		{
			RedButton.Initialize(true, RedKeyGlow);
			LeftFillingPlane.active = true;
			AnimationClip anim = LeftFillingPlane.animation.clip;
			LeftFillingPlane.SampleAnimation(anim, anim.length);
			
			LeftPurpleRing.active = true;
			LeftPurpleRing.animation.Play(PURPLE_RING_PULSE);
		}
		else
		{
			RedButton.Initialize(false, RedKeyGlow);
			LeftFillingPlane.active = false;
			LeftPurpleRing.active = false;
		}
		LeftFillingParticle.active = false;
		
		if (SceneState.hasKey(YellowButton.name + LOCKED))
		{
			YellowButton.Initialize(true, YellowKeyGlow);
			RightFillingPlane.active = true;
			AnimationClip anim = RightFillingPlane.animation.clip;
			RightFillingPlane.SampleAnimation(anim, anim.length);
			
			RightPurpleRing.active = true;
			RightPurpleRing.animation.Play(PURPLE_RING_PULSE);
		}
		else
		{
			YellowButton.Initialize(false, YellowKeyGlow);
			RightFillingPlane.active = false;
			RightPurpleRing.active = false;
		}
		RightFillingParticle.active = false;
		
		// POWER_ON lives in the chapter state rather than this scene's, and is set only by
		// memoryGameEndingSequence.
		if (Chapter5.GetChapterSceneState().hasKey("POWER_ON"))
		{
			Sparkles.SetActiveRecursively(true);
			Sparkles.animation.Play();
		}
		else
		{
			Sparkles.SetActiveRecursively(false);
		}
		
		MiniGame.Start(SceneManager.Instance.currentScene.ToString());
		SceneManager.CumulativeStats.LoadBrassPuzzleSteps();
	
		StartCoroutine(handleWaitingForUpdateDisplay());
		
		// Runs after LoadBrassPuzzleSteps, so the move count compared with par in
		// handleGreenButtonPressedPreMemory covers only moves made since this load.
		SceneManager.CumulativeStats.stepsUsedInBrassPowerPuzzle = 0;
	}
	
	/// <summary>
	/// Raises the water one step and queues its animation with CompleteOthers, so a second quick
	/// addition waits for the running step's clip to finish instead of cutting it off. Example:
	/// level 2 becomes 3 and plays WaterStep3.
	/// </summary>
	private void PlayNextWaterStep()
	{
		++WaterLevel;
		
		WaterVert.animation.PlayQueued("WaterStep" + WaterLevel, QueueMode.CompleteOthers);
		
		SceneState.AddObject(WATER_LEVEL, WaterLevel.ToString());
	}
	
	/// <summary>
	/// On the very first visit (no FIRST_TIME_OPENED key), checks whether the player arrived
	/// holding the soccer ball, cannon balls 1 and 3 and the bucket, and if so unlocks an
	/// achievement. The log entries are unlocked on every fade-in.
	/// </summary>
	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete();
		
		firstTimeOpened = !SceneState.hasKey("FIRST_TIME_OPENED");
		if (firstTimeOpened)
		{
			firstTimeOpened = false;
			SceneState.AddObject("FIRST_TIME_OPENED", firstTimeOpened.ToString());
			
			if (InventoryManager.Instance.inventoryState.HasItem("in_soccerball")
				&& InventoryManager.Instance.inventoryState.HasItem("in_cannonball_1")
				&& InventoryManager.Instance.inventoryState.HasItem("in_cannonball_3")
				&& InventoryManager.Instance.inventoryState.HasItem(BUCKET_ITEM))
			{
				AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.ALWAYS_BE_PREPARED);
			}
		}
		
		//intro log book
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 81);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 82);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 83);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 84);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 85);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 86);
	}
	
	//Wait a frame in case any GUIButtons' positions are changed in the first frame
	private IEnumerator handleWaitingForUpdateDisplay()
	{
		yield return null;
		updateDisplay();
		
		//Cheatsystem
		if (CheatSystem.Instance.AutoCompletePuzzles)
		{
			// With the cheat on, this starts the hint chain; each handler that solves a part calls
			// UseHint again, so the whole puzzle finishes without input.
			UseHint();
		}
	}

	/// <summary>
	/// The pipe booleans are the increment flag for pipeClicked: LeftPipeRight, RightPipeLeft and
	/// TopPipeDown raise levels, and the other three lower them. A click on a pipe is ignored while
	/// that same pipe is still animating, but different pipes can move at once. The vignettes open
	/// from their buttons and close when the vignette itself is clicked.
	/// </summary>
	private void OnGUIButtonClicked(GUIButton buttonClicked)
	{
		GameObject buttonClickedGameobject = buttonClicked.gameObject;
		if (buttonClickedGameobject == LeftVignetteButton)
		{
			LeftVignette.SetActiveRecursively(true);
		}
		if (buttonClickedGameobject == RightVignetteButton)
		{
			RightVignette.SetActiveRecursively(true);
		}
		if (buttonClickedGameobject == RightVignette)
		{
			RightVignette.SetActiveRecursively(false);
		}
		if (buttonClickedGameobject == LeftVignette)
		{
			LeftVignette.SetActiveRecursively(false);
		}
		
		
		if (buttonClicked == LeftPipeLeftButton && !isLeftPipeMoving)
		{
			StartCoroutine(pipeClicked(ColumnPosition.LEFT_COLUMN, false));
		}
		if (buttonClicked == LeftPipeRightButton && !isLeftPipeMoving)
		{
			StartCoroutine(pipeClicked(ColumnPosition.LEFT_COLUMN, true));
		}
		if (buttonClicked == RightPipeLeftButton && !isRightPipeMoving)
		{
			StartCoroutine(pipeClicked(ColumnPosition.RIGHT_COLUMN, true));
		}
		if (buttonClicked == RightPipeRightButton && !isRightPipeMoving)
		{
			StartCoroutine(pipeClicked(ColumnPosition.RIGHT_COLUMN, false));
		}
		if (buttonClicked == TopPipeUpButton && !isTopPipeMoving)
		{
			StartCoroutine(pipeClicked(ColumnPosition.MIDDLE_COLUMN, false));
		}
		if (buttonClicked == TopPipeDownButton && !isTopPipeMoving)
		{
			StartCoroutine(pipeClicked(ColumnPosition.MIDDLE_COLUMN, true));
		}
		// Colour keys feed the memory game; handleButtonPressed decides whether the press starts
		// the game, plays a step or is ignored.
		if (buttonClicked == PurpleKey)
		{
			StartCoroutine(handleButtonPressed(ColourButtons.PURPLE));
		}
		if (buttonClicked == BlueKey)
		{
			StartCoroutine(handleButtonPressed(ColourButtons.BLUE));
		}
		if (buttonClicked == GreenKey)
		{
			StartCoroutine(handleButtonPressed(ColourButtons.GREEN));
		}
		if (buttonClicked == RedKey)
		{
			StartCoroutine(handleButtonPressed(ColourButtons.RED));
		}
		if (buttonClicked == YellowKey)
		{
			StartCoroutine(handleButtonPressed(ColourButtons.YELLOW));
		}
	}
	
	/// <summary>
	/// Records the pickup once the cannon ball has finished flying, so OnSceneLoaded destroys it on
	/// reload and HasHints starts returning true.
	/// </summary>
	private void OnFlyFinished(GameObject flyingObject)
	{
		if (flyingObject == CannonBall)
		{
			SceneState.AddObject(CANNON_BALL_PICKED_UP, "Y");
		}
	}
	
	/// <summary>
	/// The three checks are separate, so one hit can trigger more than one branch. The soccer ball
	/// spot is recognised by its collider's name rather than by the item.
	/// </summary>
	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
	{
		if (magnifierHit.colliderName == "mesh")
		{
			soccerBallPutInPlaced();
		}
		if (magnifierHit.item.name == BUCKET_ITEM)
		{
			StartCoroutine(handleBucketOfWaterAdded());
		}
		if (magnifierHit.item.name.StartsWith(CANNON_BALL_ITEM))
		{
			StartCoroutine(handleCannonBallAdded());
		}
	}
	
	/// <summary>
	/// Pushes the in-memory state to the scene: toggle visuals from clairinetStates, the soccer
	/// ball renderer, and the three bar columns. Callers change the fields first and then call
	/// this.
	/// </summary>
	private void updateDisplay()
	{
		for (int i = 0; i < clairinetStates.Count; ++i)
		{
			if (clairinetStates[i])
			{
				buttonList[i].setOn();
			}
			else
			{
				buttonList[i].setOff();
			}
		}
		
		SoccerBallSpot.renderer.enabled = soccerBallPlaced;
		
		updateOneBrassColumnDisplay(ColumnPosition.LEFT_COLUMN, leftColour, leftLevel);
		updateOneBrassColumnDisplay(ColumnPosition.MIDDLE_COLUMN, middleColour, middleLevel);
		updateOneBrassColumnDisplay(ColumnPosition.RIGHT_COLUMN, rightColour, rightLevel);
	}
	
	/// <summary>
	/// Each instrument button starts its own check coroutine, which either locks the button or
	/// makes it rise again once its sound ends.
	/// </summary>
	private void Power_InstrumentsButtonPressed(power_InstrumentsButton buttonPressed)
	{
		if (buttonPressed == PurpleButton)
		{
			StartCoroutine(handlePurpleButtonPressedPreMemory());
		}
		if (buttonPressed == BlueButton)
		{
			StartCoroutine(handleBlueButtonPressedPreMemory());
		}
		if (buttonPressed == YellowButton)
		{
			StartCoroutine(handleYellowButtonPressedPreMemory());
		}
		if (buttonPressed == RedButton)
		{
			StartCoroutine(handleRedButtonPressedPreMemory());
		}
		if (buttonPressed == GreenButton)
		{
			StartCoroutine(handleGreenButtonPressedPreMemory());
		}
	}
	
	/// <summary>
	/// Updates the toggled entry, then rewrites the saved key of every toggle from the live buttons
	/// rather than from clairinetStates.
	/// </summary>
	private void OnGUIButtonToggle(GUIToggleButton buttonToggled)
	{
		int buttonNum = buttonsIndexesByNameList[buttonToggled.name];
		clairinetStates[buttonNum] = buttonToggled.IsOn;
		
		for (int i = 0; i < clairinetStates.Count; ++i)
		{
			SceneState.AddObject(STOPPER_IS_OPEN + i, buttonList[i].IsOn ? "Y" : "N");
		}
		updateDisplay();
	}
	
	/// <summary>
	/// Also saves the placement, so it survives a reload.
	/// </summary>
	private void soccerBallPutInPlaced()
	{
		soccerBallPlaced = true;
		SceneState.AddObject(SOCCER_BALL_IS_PLACED, "Y");
		updateDisplay();
	}
	
	/// <summary>
	/// Each toggle that is off counts as one open spot, and a missing soccer ball counts as one
	/// more. Example: the pattern false, true, true, false, false, true with no ball gives 3 + 1 =
	/// 4.
	/// </summary>
	private int countNumberOfOpenSpotsOnClairinet()
	{
		int i = 0;
		foreach (bool clairinetButtonDown in clairinetStates)
		{
			if (!clairinetButtonDown)
			{
				++i;
			}
		}
		
		if (!soccerBallPlaced)
		{
			++i;
		}
		return i;
	}
	
	/// <summary>
	/// Needs the ball placed and every entry of CORRECT_CLAIRINET_STATES matched; toggles beyond
	/// the sixth are not checked.
	/// </summary>
	private bool isPefectConfigurationOnClairinet()
	{
		if (!soccerBallPlaced)
		{
			return false;
		}
		
		for (int i = 0; i < power_Instruments.CORRECT_CLAIRINET_STATES.Length; ++i)
		{
			if (power_Instruments.CORRECT_CLAIRINET_STATES[i] != clairinetStates[i])
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// A correct setup locks the purple button, saves the lock and freezes the toggles; otherwise
	/// the error clip for the number of open spots plays. Either way it waits out the clip, and
	/// only a wrong setup lets the button rise. Example: with four error clips, five open spots use
	/// index 3.
	/// </summary>
	IEnumerator handlePurpleButtonPressedPreMemory()
	{
		int numOpenSpots = countNumberOfOpenSpotsOnClairinet();
		
		bool isPerfectConfiguration = isPefectConfigurationOnClairinet();
		
		AudioClip soundToPlay;
		if (isPerfectConfiguration)
		{
			soundToPlay = CorrectClairinetState;
			PurpleButton.LockDown();
			SceneState.AddObject(PurpleButton.name + LOCKED, "Y");
			disableClairinetButtons();
			if (CheatSystem.Instance.AutoCompletePuzzles)
			{
				UseHint();
			}
		}
		else
		{
			if (numOpenSpots >= IncorrectClairinetStates.Count)
			{
				numOpenSpots = IncorrectClairinetStates.Count - 1;
			}
			soundToPlay = IncorrectClairinetStates[numOpenSpots];
		}
		
		AudioSource.PlayClipAtPoint(soundToPlay, Vector3.zero);
		
		yield return new WaitForSeconds(soundToPlay.length);
		
		if (!isPerfectConfiguration)
		{
			PurpleButton.StartButtonGoingUp();
		}
	}
	
	private void disableClairinetButtons()
	{
		foreach (GameObject curClairinetButton in ClairinetButtons)
		{
			GUIToggleButton curButton = curClairinetButton.GetComponent<GUIToggleButton>();

			curButton.IsActive = false;
		}
	}
	
	/// <summary>
	/// The level is captured once, so the lock decision and the later rise use the same value even
	/// if water is added during the sound. Levels 0 to 3 play that level's error clip, and 4 or
	/// more locks the button.
	/// </summary>
	IEnumerator handleBlueButtonPressedPreMemory()
	{
		int waterLevelAtStart = WaterLevel;
		AudioClip audioClipToPlay;
		if (waterLevelAtStart < 4)
		{
			audioClipToPlay = WaterBottleErrorSounds[waterLevelAtStart];
		}
		else
		{
			audioClipToPlay = WaterBottleCorrectSound;
			BlueButton.LockDown();
			SceneState.AddObject(BlueButton.name + LOCKED, "Y");
			if (CheatSystem.Instance.AutoCompletePuzzles)
			{
				UseHint();
			}
		}
		
		AudioSource.PlayClipAtPoint(audioClipToPlay, Vector3.zero);
		
		yield return new WaitForSeconds(audioClipToPlay.length);
		
		if (waterLevelAtStart < 4)
		{
			BlueButton.StartButtonGoingUp();
		}
	}

	/// <summary>
	/// Adds one item to the blue count at once, but WaterLevel rises only later in
	/// PlayNextWaterStep: the bucket is shown upright for 0.5 s, then tipped and poured for 1.15 s.
	/// </summary>
	IEnumerator handleBucketOfWaterAdded()
	{
		SetBlueState(GetBlueState() + 1);
		// ObjectFlyStarted here and ObjectFlyFinished at the end bracket the whole sequence; keep
		// the two calls paired if steps are added.
		SceneObject.ObjectFlyStarted("I can't leave while something is happening");
		
		//Show bucket so you can see it...
		BucketUpright.active = true;
		
		//... for a wee bit
		yield return new WaitForSeconds(0.5f);
		
		BucketUpright.active = false;
		
		//Tip the bucket
		BucketTipping.active = true;
		
		WaterPour.active = true;
		WaterPour.animation.Play();
		WaterPour.GetComponent<ParticleSystem>().Play();
		
		AudioSource.PlayClipAtPoint(WaterPourSound, Vector3.zero);
		
		yield return new WaitForSeconds(1.15f);
		
		PlayNextWaterStep();
		
		BucketTipping.active = false;
		
		SceneObject.ObjectFlyFinished();
		
		if (CheatSystem.Instance.AutoCompletePuzzles)
		{
			UseHint();
		}
	}
	
	/// <summary>
	/// Uses CannonBallsDroppedIn as the index of the next ball before incrementing it, so
	/// CannonBalls needs one entry per ball that can be dropped. Example: after two drops,
	/// CannonBalls[2] falls and WaterHoriz plays water_rise_cannonball3.
	/// </summary>
	IEnumerator handleCannonBallAdded()
	{
		SetBlueState(GetBlueState() + 1);
		SceneObject.ObjectFlyStarted("I can't leave while something is happening");
		
		GameObject curCannonBall = CannonBalls[CannonBallsDroppedIn];
		++CannonBallsDroppedIn;
		SceneState.AddObject(CANNON_BALLS_ADDED, CannonBallsDroppedIn.ToString());
		
		// Puts a fresh interaction target on the dropper collider, matched by the cannon ball name
		// prefix, ready for the next ball.
		InteractiveObject dropperInteractiveObject = CannonBallDropperCollider.AddComponent<InteractiveObject>();
		dropperInteractiveObject.destroyAfterInteraction = true;
		dropperInteractiveObject.interactsWith = CANNON_BALL_ITEM;
		dropperInteractiveObject.matchType = InteractiveObject.InteractionMatch.StartsWith;

		curCannonBall.active = true;
		
		// One frame passes between activating the ball and playing its fall animation.
		yield return null;
		
		curCannonBall.animation.Play();
		WaterHoriz.animation.Play("water_rise_cannonball" + CannonBallsDroppedIn);
		
		// The drop sound plays 0.2 s after the fall starts; the splash sound, water step and
		// particles follow 0.95 s later, at 1.15 s.
		yield return new WaitForSeconds(0.2f);
		
		AudioSource.PlayClipAtPoint(CannonBallDropSound, Vector3.zero);
		
		yield return new WaitForSeconds(0.95f);
		
		AudioSource.PlayClipAtPoint(CannonBallSplashSound, Vector3.zero);
		PlayNextWaterStep();
		
		Splash.GetComponent<ParticleSystem>().Play();
		SubSplash.GetComponent<ParticleSystem>().Play();
		
		SceneObject.ObjectFlyFinished();
		
		if (CheatSystem.Instance.AutoCompletePuzzles)
		{
			UseHint();
		}
	}

	/// <summary>
	/// Stops scanning at the first ball whose animation is still playing; the blue hint uses this
	/// to wait for a drop to finish.
	/// </summary>
	private bool IsCannonBallDropping()
	{
		bool oneOfCannonBallsIsAnimating = false;
		for (int i = 0; i < CannonBalls.Count && !oneOfCannonBallsIsAnimating; ++i)
		{
			oneOfCannonBallsIsAnimating = CannonBalls[i].animation.isPlaying;
		}
		
		return oneOfCannonBallsIsAnimating;
	}
	
	/// <summary>
	/// With every level at 6, plays the success clip, awards the achievement if the move count is
	/// at or under par, locks the button and hides the pipe buttons. Otherwise each column's level
	/// picks a clip. All clips start together and the wait is the longest one; the button rises
	/// again only if not locked.
	/// </summary>
	IEnumerator handleGreenButtonPressedPreMemory()
	{
		List<AudioClip> soundsToPlay = new List<AudioClip>();
		
		if (leftLevel == 6 && middleLevel == 6 && rightLevel == 6)
		{
			soundsToPlay.Add(BrassAllCorrectSound);
			
			if (SceneManager.CumulativeStats.stepsUsedInBrassPowerPuzzle <= SceneManager.CumulativeStats.brassPowerPuzzlePar)
			{
				AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.TUBULAR_TROMBONES);
			}
			
			GreenButton.LockDown();
			SceneState.AddObject(GreenButton.name + LOCKED, "Y");
			if (CheatSystem.Instance.AutoCompletePuzzles)
			{
				UseHint();
			}

			LeftPipeLeftButton.gameObject.active = false;
			LeftPipeRightButton.gameObject.active = false;
			
			RightPipeLeftButton.gameObject.active = false;
			RightPipeRightButton.gameObject.active = false;
			
			TopPipeUpButton.gameObject.active = false;
			TopPipeDownButton.gameObject.active = false;
		}
		else
		{
			// Example: levels 3, 11 and 4 play BrassPlaySounds[3], [11] and [4] at the same time.
			soundsToPlay.Add(BrassPlaySounds[leftLevel]);
			soundsToPlay.Add(BrassPlaySounds[middleLevel]);
			soundsToPlay.Add(BrassPlaySounds[rightLevel]);
		}
		
		float timeToWait = 0f;
		foreach (AudioClip curClip in soundsToPlay)
		{
			AudioSource.PlayClipAtPoint(curClip, Vector3.zero);
			if (curClip.length > timeToWait)
			{
				timeToWait = curClip.length;
			}
		}

		yield return new WaitForSeconds(timeToWait);
		
		if (!GreenButton.IsLocked)
		{
			GreenButton.StartButtonGoingUp();
		}
	}
	
	/// <summary>
	/// Each pipe moves two columns one step in the same direction: the left pipe moves left and
	/// middle, the top pipe left and right, and the right pipe right and middle. Levels and colours
	/// are saved and drawn before the animation, the pipe is marked moving until its clip ends, and
	/// only then is the move counted.
	/// </summary>
	IEnumerator pipeClicked(ColumnPosition columnClicked, bool beingIncd)
	{
		Animation curAnimation = null;
		string curClipName = null;
		switch (columnClicked)
		{
			case ColumnPosition.LEFT_COLUMN :
				// Clamping applies to each column separately, so a move can change one column and
				// leave the other. Example from 3, 11, 4: two left-pipe increments give 4, 12, 4
				// and then 5, 12, 4.
				leftLevel = incOrDecWithinRange(leftLevel, beingIncd, 0, 12);
				leftColour = leftLevel == 6 ? ColumnColour.GREEN : ColumnColour.RED;
				middleLevel = incOrDecWithinRange(middleLevel, beingIncd, 0, 12);
				middleColour = middleLevel == 6 ? ColumnColour.GREEN : ColumnColour.RED;
				
				curAnimation = LeftPipe.animation;
				curClipName = beingIncd ? "left_brass_pipe_plus" : "left_brass_pipe_minus";
				break;
			case ColumnPosition.MIDDLE_COLUMN :
				leftLevel = incOrDecWithinRange(leftLevel, beingIncd, 0, 12);
				leftColour = leftLevel == 6 ? ColumnColour.GREEN : ColumnColour.RED;
				rightLevel = incOrDecWithinRange(rightLevel, beingIncd, 0, 12);
				rightColour = rightLevel == 6 ? ColumnColour.GREEN : ColumnColour.RED;
				
				curAnimation = TopPipe.animation;
				// For the top pipe an increment plays the minus clip and a decrement the plus
				// clip.
				curClipName = beingIncd ? "top_brass_pipe_minus" : "top_brass_pipe_plus";
				break;
			case ColumnPosition.RIGHT_COLUMN :
				rightLevel = incOrDecWithinRange(rightLevel, beingIncd, 0, 12);
				rightColour = rightLevel == 6 ? ColumnColour.GREEN : ColumnColour.RED;
				middleLevel = incOrDecWithinRange(middleLevel, beingIncd, 0, 12);
				middleColour = middleLevel == 6 ? ColumnColour.GREEN : ColumnColour.RED;
				
				curAnimation = RightPipe.animation;
				curClipName = beingIncd ? "right_brass_pipe_plus" : "right_brass_pipe_minus";
				break;
			default:
				Debug.LogError("We moved an unknown pipe?");
				yield break;
		}
		
		SceneState.AddObject(LEFT_LEVEL, leftLevel.ToString());
		SceneState.AddObject(MIDDLE_LEVEL, middleLevel.ToString());
		SceneState.AddObject(RIGHT_LEVEL, rightLevel.ToString());
		SceneState.AddObject(LEFT_COLOUR, leftColour.ToString());
		SceneState.AddObject(MIDDLE_COLOUR, middleColour.ToString());
		SceneState.AddObject(RIGHT_COLOUR, rightColour.ToString());

		updateDisplay();
		
		// The flag is set before the first yield, so it is already up when StartCoroutine returns
		// and a repeat click on the same pipe is refused.
		switch(columnClicked)
		{
			case ColumnPosition.LEFT_COLUMN :
				isLeftPipeMoving = true; break;
			case ColumnPosition.MIDDLE_COLUMN :
				isTopPipeMoving = true; break;
			case ColumnPosition.RIGHT_COLUMN :
				isRightPipeMoving = true; break;
		}
		
		AudioSource.PlayClipAtPoint(BrassSlideSound, Vector3.zero);
		curAnimation.Play(curClipName);
		
		yield return new WaitForSeconds(curAnimation[curClipName].length);
		
		switch(columnClicked)
		{
			case ColumnPosition.LEFT_COLUMN :
				isLeftPipeMoving = false; break;
			case ColumnPosition.MIDDLE_COLUMN :
				isTopPipeMoving = false; break;
			case ColumnPosition.RIGHT_COLUMN :
				isRightPipeMoving = false; break;
		}

		// Counted only after the animation, so a move still animating when the green button is
		// checked is not yet included.
		++SceneManager.CumulativeStats.stepsUsedInBrassPowerPuzzle;
	
		yield break;
	}
	
	/// <summary>
	/// Steps by one, then clamps to the inclusive bounds. Example with 0 and 12: 12 going up stays
	/// 12, and 0 going down stays 0.
	/// </summary>
	static int incOrDecWithinRange(int initialValue, bool inc, int lowerBound, int higherBound)
	{
		if (inc)
		{
			++initialValue;
		}
		else
		{
			--initialValue;
		}
		
		if (initialValue > higherBound)
		{
			return higherBound;
		}
		if (initialValue < lowerBound)
		{
			return lowerBound;
		}
		
		return initialValue;
	}
		
	/// <summary>
	/// For a GREEN column the two list variables are swapped, so the first LightsTurnedOn green
	/// bars light and every red bar is hidden; for RED it is the reverse. The loop runs over the
	/// first list's count and indexes the second list with the same index. Example: level 6 in
	/// GREEN lights GreenBars 0 to 5.
	/// </summary>
	private void updateOneBrassColumnDisplay(ColumnPosition colPosition, ColumnColour colColour, int LightsTurnedOn)
	{
		List<GameObject> redBarsForThisColumn;
		List<GameObject> greenBarsForThisColumn;
		
		switch (colPosition)
		{
			case ColumnPosition.LEFT_COLUMN :
				if (colColour == ColumnColour.RED)
				{
					redBarsForThisColumn = RedBarsLeft;
					greenBarsForThisColumn = GreenBarsLeft;
				}
				else // ColumnColour.GREEN
				{
					redBarsForThisColumn = GreenBarsLeft;
					greenBarsForThisColumn = RedBarsLeft;
				}
				break;
			case ColumnPosition.MIDDLE_COLUMN :
				if (colColour == ColumnColour.RED)
				{
					redBarsForThisColumn = RedBarsMiddle;
					greenBarsForThisColumn = GreenBarsMiddle;
				}
				else // ColumnColour.GREEN
				{
					redBarsForThisColumn = GreenBarsMiddle;
					greenBarsForThisColumn = RedBarsMiddle;
				}
				break;
			case ColumnPosition.RIGHT_COLUMN :
				if (colColour == ColumnColour.RED)
				{
					redBarsForThisColumn = RedBarsRight;
					greenBarsForThisColumn = GreenBarsRight;
				}
				else // ColumnColour.GREEN
				{
					redBarsForThisColumn = GreenBarsRight;
					greenBarsForThisColumn = RedBarsRight;
				}
				break;
			default:
				Debug.LogError("updateOneBrassColumnDisplay given illegal colour option");
				return;
		}
		
		for (int i = 0; i < redBarsForThisColumn.Count; ++i)
		{
			redBarsForThisColumn[i].active = i < LightsTurnedOn;
			greenBarsForThisColumn[i].active = false;
			
		}
	}
	
	/// <summary>
	/// Starts the left fill. After 7.15 s the ring appears and counts as active for 2.15 s; if red
	/// has not been locked by then, the fill and ring are cleared and the button rises.
	/// </summary>
	IEnumerator handleRedButtonPressedPreMemory()
	{
		LeftFillingPlane.active = true;
		LeftFillingPlane.animation.Play();
		LeftFillingParticle.active = true;
		LeftFillingParticle.GetComponent<ParticleSystem>().Play();
		AudioSource.PlayClipAtPoint(LeftFillingSound, Vector3.zero);
		
		yield return new WaitForSeconds(7f + 0.15f);
		
		LeftPurpleRing.active = true;
		LeftPurpleRing.animation.Play(PURPLE_RING_PULSE);
		
		leftPurpleRingActive = true;
		handleBothPurpleRingsActive(); //Must be last thing called before waitForSeconds
		
		yield return new WaitForSeconds(2.15f);
		
		if (!RedButton.IsLocked)
		{
			leftPurpleRingActive = false;	
			LeftFillingPlane.active = false;
			LeftFillingParticle.active = false;
			LeftPurpleRing.active = false;
			RedButton.StartButtonGoingUp();
		}
	}
	
	/// <summary>
	/// Same as the red side, with a 3.82 s fill and a 1.08 s window. The two rings meet only if
	/// yellow is pressed between roughly 2.25 s and 5.48 s after red, bounded by frame timing.
	/// </summary>
	IEnumerator handleYellowButtonPressedPreMemory()
	{
		RightFillingPlane.active = true;
		RightFillingPlane.animation.Play();
		RightFillingParticle.active = true;
		RightFillingParticle.GetComponent<ParticleSystem>().Play();
		AudioSource.PlayClipAtPoint(RightFillingSound, Vector3.zero);
		
		yield return new WaitForSeconds(3f + 0.82f);
		
		RightPurpleRing.active = true;
		RightPurpleRing.animation.Play(PURPLE_RING_PULSE);
		
		rightPurpleRingActive = true;
		handleBothPurpleRingsActive(); //Must be last thing called before waitForSeconds
		
		yield return new WaitForSeconds(1.08f);
		
		if (!YellowButton.IsLocked)
		{	
			rightPurpleRingActive = false;
			RightFillingPlane.active = false;
			RightFillingParticle.active = false;
			RightPurpleRing.active = false;
			
			YellowButton.StartButtonGoingUp();
		}
	}
	
	/// <summary>
	/// Called as each ring appears, so the lock happens only if the other ring is still inside its
	/// window at that moment. Returns whether it locked; the callers ignore the result.
	/// </summary>
	private bool handleBothPurpleRingsActive()
	{
		if (leftPurpleRingActive && rightPurpleRingActive)
		{
			RedButton.LockDown();
			SceneState.AddObject(RedButton.name + LOCKED, "Y");
			
			YellowButton.LockDown();
			SceneState.AddObject(YellowButton.name + LOCKED, "Y");
			if (CheatSystem.Instance.AutoCompletePuzzles)
			{
				UseHint();
			}
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Starts the memory game only when all five buttons report locked: it hides every glow, sets
	/// round 1 and plays the first demo. Otherwise the key press does nothing.
	/// </summary>
	private void handleAllComplete()
	{
		memoryGameStarted = PurpleButton.IsLocked &&
			BlueButton.IsLocked &&
			GreenButton.IsLocked &&
			RedButton.IsLocked &&
			YellowButton.IsLocked;
		
		if (!memoryGameStarted)
		{
			return;
		}
		
		PurpleButtonGlow.active = false;
		BlueButtonGlow.active = false;
		GreenButtonGlow.active = false;
		RedButtonGlow.active = false;
		YellowButtonGlow.active = false;
		
		PurpleKeyGlow.active = false;
		BlueKeyGlow.active = false;
		GreenKeyGlow.active = false;
		RedKeyGlow.active = false;
		YellowKeyGlow.active = false;
				
		currentMemoryGameRound = 1;
		
		StartCoroutine(demoNextSequence());
	}
	
	/// <summary>
	/// Three gates: before the game starts, a press only tries to start it; after POWER_ON or
	/// during a demo, it is ignored. A right key plays its sound with glows and then advances. A
	/// wrong key flashes all button glows, plays the expected colour's sound together with the
	/// mistake sound, and restarts from round 1.
	/// </summary>
	IEnumerator handleButtonPressed(ColourButtons colourClicked)
	{
		if (!memoryGameStarted && !Chapter5.GetChapterSceneState().hasKey("POWER_ON"))
		{
			handleAllComplete();
			yield break;
		}
		
		if (isDemoingSoundSequence || Chapter5.GetChapterSceneState().hasKey("POWER_ON"))
		{
			yield break;
		}

		if (colourClicked == CorrectColourOrder[currentMemoryGameStep])
		{
			isDemoingSoundSequence = true;
			
			showHideKeyGlow(colourClicked, true);
			showHideButtonGlow(colourClicked, true);
			yield return new WaitForSeconds(playAudioForColour(CorrectColourOrder[currentMemoryGameStep]) - EarlyCutOffTimeForCompletionSounds[(int)CorrectColourOrder[currentMemoryGameStep]]);
			showHideKeyGlow(colourClicked, false);
			showHideButtonGlow(colourClicked, false);

			isDemoingSoundSequence = false;
			
			++currentMemoryGameStep;
			// Example: in round 3 the third correct press makes step 3, so round becomes 4 and a
			// four-colour demo follows. Round 6 means all five colours were repeated, so the
			// ending runs.
			if(currentMemoryGameStep == currentMemoryGameRound)
			{
				++currentMemoryGameRound;
				if (currentMemoryGameRound == power_Instruments.CorrectColourOrder.Length + 1)
				{
					//Endgame condition
					StartCoroutine(memoryGameEndingSequence());
				}
				else
				{
					StartCoroutine(demoNextSequence());
				}
			}
		}
		else
		{
			isDemoingSoundSequence = true;
			
			showHideButtonGlow(ColourButtons.PURPLE, true);
			showHideButtonGlow(ColourButtons.BLUE, true);
			showHideButtonGlow(ColourButtons.GREEN, true);
			showHideButtonGlow(ColourButtons.RED, true);
			showHideButtonGlow(ColourButtons.YELLOW, true);
			playAudioForColour(CorrectColourOrder[currentMemoryGameStep]);
			AudioSource.PlayClipAtPoint(MemoryGameMistakeSound, Vector3.zero);
			yield return new WaitForSeconds(MemoryGameMistakeSound.length);	
			showHideButtonGlow(ColourButtons.PURPLE, false);
			showHideButtonGlow(ColourButtons.BLUE, false);
			showHideButtonGlow(ColourButtons.GREEN, false);
			showHideButtonGlow(ColourButtons.RED, false);
			showHideButtonGlow(ColourButtons.YELLOW, false);
			
			currentMemoryGameRound = 1;
			StartCoroutine(demoNextSequence());
		}
	}
	
	/// <summary>
	/// Resets the step to 0 and replays the first currentMemoryGameRound colours with their glows,
	/// each shortened by its cut-off time; presses stay blocked until it ends. Example: round 3
	/// plays RED, GREEN, YELLOW.
	/// </summary>
	IEnumerator demoNextSequence()
	{
		isDemoingSoundSequence = true;
		currentMemoryGameStep = 0;

		yield return new WaitForSeconds(0.5f);
		
		for (int i = 0; i < currentMemoryGameRound; ++i)
		{
			showHideButtonGlow(CorrectColourOrder[i], true);
			yield return new WaitForSeconds(playAudioForColour(CorrectColourOrder[i]) - EarlyCutOffTimeForCompletionSounds[(int)CorrectColourOrder[i]]);
			showHideButtonGlow(CorrectColourOrder[i], false);
		}
		isDemoingSoundSequence = false;
	}

	
	private void showHideButtonGlow(ColourButtons colourToAlter, bool shouldShow)
	{
		switch (colourToAlter)
		{
			case ColourButtons.PURPLE :
				PurpleButtonGlow.active = shouldShow;
				break;
			case ColourButtons.BLUE :
				BlueButtonGlow.active = shouldShow;
				break;
			case ColourButtons.GREEN :
				GreenButtonGlow.active = shouldShow;
				break;
			case ColourButtons.RED :
				RedButtonGlow.active = shouldShow;
				break;
			case ColourButtons.YELLOW :
				YellowButtonGlow.active = shouldShow;
				break;
		}
	}
	
	private void showHideKeyGlow(ColourButtons colourToAlter, bool shouldShow)
	{
		switch (colourToAlter)
		{
			case ColourButtons.PURPLE :
				PurpleKeyGlow.active = shouldShow;
				break;
			case ColourButtons.BLUE :
				BlueKeyGlow.active = shouldShow;
				break;
			case ColourButtons.GREEN :
				GreenKeyGlow.active = shouldShow;
				break;
			case ColourButtons.RED :
				RedKeyGlow.active = shouldShow;
				break;
			case ColourButtons.YELLOW :
				YellowKeyGlow.active = shouldShow;
				break;
		}
	}
	
	/// <summary>
	/// Returns the clip length so callers can wait on it; SoundForKeys must be in enum order.
	/// </summary>
	private float playAudioForColour(ColourButtons colourToPlay)
	{
		AudioClip clipToPlay = SoundForKeys[(int)colourToPlay];
		AudioSource.PlayClipAtPoint(clipToPlay, Vector3.zero);
		return clipToPlay.length;
	}
	
	/// <summary>
	/// Marks the power as on in the chapter state, which disables the memory keys and hints. It
	/// then plays the completion sound with sparkles, and once the sound ends it completes the mini
	/// game and loads the power_Enter scene.
	/// </summary>
	IEnumerator memoryGameEndingSequence()
	{
		SceneManager.CumulativeStats.numberOfPowerControlErrors = 0;
		
		Chapter5.GetChapterSceneState().AddObject("POWER_ON", "Y");
		
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 87);
		
		CameraZoomer.Instance.Reset(3f);
				
		AudioSource.PlayClipAtPoint(MemoryGameCompletionSound, Vector3.zero);
		
		Sparkles.SetActiveRecursively(true);
		Sparkles.animation.Play();
		
		yield return new WaitForSeconds(MemoryGameCompletionSound.length);
		
		MiniGame.Complete(SceneManager.Instance.currentScene.ToString());
		
		SceneManager.Instance.OnLoadScene(Scene.power_Enter, false, true, true, Vignette.None, false, false);

		yield break;
	}
	
	/// <summary>
	/// Returns true whenever the power is not yet on, even when the chosen helper later refuses
	/// with a popup; the helpers alone decide whether a hint is charged.
	/// </summary>
	protected override bool OnHintUsed()
	{
		bool success = false;
		if (!Chapter5.GetChapterSceneState().hasKey("POWER_ON"))
		{
			if (!RedButton.IsLocked)
			{
				StartCoroutine(useHintOnRedYellowButton());
			}
			else if (!PurpleButton.IsLocked)
			{
				StartCoroutine(useHintOnPurpleButton());
			}
			else if (!GreenButton.IsLocked)
			{
				StartCoroutine(useHintOnGreenButton());
			}
			else if (!BlueButton.IsLocked)
			{
				StartCoroutine(useHintOnBlueButton());
			}
			else //Between button 5 and the end, there's an indeterminate wait so you can't check if it's in progress. Just use the hint to complete the sequence.
			{
				StartCoroutine(useHintOnMemoryPuzzle());
			}
			
			success = true;
		}
		
		return success;
	}
	
	/// <summary>
	/// Hints become available only after the cannon ball has been picked up.
	/// </summary>
	protected override bool HasHints()
	{
		return SceneState.hasKey(CANNON_BALL_PICKED_UP);
	}
	
	private void removeInventoryItem(string itemName)
	{
		InventoryManager.Instance.RemoveItem(itemName, true);
	}
	
	/// <summary>
	/// Refuses while either button is mid-sequence. Pressing yellow 3.33 s after red makes both
	/// rings appear 7.15 s after red's press (3.33 + 3.82), at the start of red's window.
	/// </summary>
	IEnumerator useHintOnRedYellowButton()
	{
		if (RedButton.IsInProcess || YellowButton.IsInProcess)
		{
			HUD.Instance.DisplayPopupText("Please wait a moment then hit hint again.");
			yield break;
		}
		
		if (!CheatSystem.Instance.AutoCompletePuzzles)
		{
			HUD.Instance.DecHint();
		}
		
		// Calls the button's OnButtonPressed handler by message.
		RedButton.SendMessage("OnButtonPressed");
		
		yield return new WaitForSeconds(3f + 0.33f); //See above handleRedButtonPressedPreMemory();

		YellowButton.SendMessage("OnButtonPressed");
	}
	
	/// <summary>
	/// Places the soccer ball from the inventory if needed, and aborts without charging a hint if
	/// the player lacks it. It then charges the hint unless the cheat is on, sets and saves every
	/// toggle to the correct pattern, redraws, and presses purple.
	/// </summary>
	IEnumerator useHintOnPurpleButton()
	{
		if (PurpleButton.IsInProcess)
		{
			HUD.Instance.DisplayPopupText("Please wait a moment then hit hint again.");
			yield break;
		}
		
		if (!soccerBallPlaced)
		{	
			if (InventoryManager.Instance.HasItem("in_soccerball"))
			{
				removeInventoryItem("in_soccerball");

				soccerBallPutInPlaced();
			}
			else
			{
				HUD.Instance.DisplayPopupText("I need to find an item before I can proceed.");
				yield break;
			}
		}
		
		if (!CheatSystem.Instance.AutoCompletePuzzles)
		{
			HUD.Instance.DecHint();
		}
		
		for (int i = 0; i < clairinetStates.Count; ++i)
		{
			clairinetStates[i] = CORRECT_CLAIRINET_STATES[i];
			SceneState.AddObject(STOPPER_IS_OPEN + i, CORRECT_CLAIRINET_STATES[i] ? "Y" : "N");
		}
		updateDisplay();
		
		PurpleButton.SendMessage("OnButtonPressed");
	}
	
	/// <summary>
	/// Sets the move count above par first, so a hint-solved brass puzzle never earns the
	/// achievement. It then puts all three columns at level 6 in GREEN, saves them and presses
	/// green.
	/// </summary>
	IEnumerator useHintOnGreenButton()
	{
		if (GreenButton.IsInProcess)
		{
			HUD.Instance.DisplayPopupText("Please wait a moment then hit hint again.");
			yield break;
		}
		
		SceneManager.CumulativeStats.stepsUsedInBrassPowerPuzzle = SceneManager.CumulativeStats.brassPowerPuzzlePar + 1;
		
		leftLevel = 6;
		leftColour = ColumnColour.GREEN;	
		middleLevel = 6;
		middleColour = ColumnColour.GREEN;
		rightLevel = 6;
		rightColour = ColumnColour.GREEN;
		
		SceneState.AddObject(LEFT_LEVEL, leftLevel.ToString());
		SceneState.AddObject(MIDDLE_LEVEL, middleLevel.ToString());
		SceneState.AddObject(RIGHT_LEVEL, rightLevel.ToString());
		SceneState.AddObject(LEFT_COLOUR, leftColour.ToString());
		SceneState.AddObject(MIDDLE_COLOUR, middleColour.ToString());
		SceneState.AddObject(RIGHT_COLOUR, rightColour.ToString());
		
		if (!CheatSystem.Instance.AutoCompletePuzzles)
		{
			HUD.Instance.DecHint();
		}
		updateDisplay();
		
		GreenButton.SendMessage("OnButtonPressed");
	}
	
	/// <summary>
	/// Waits for any running water or drop animation, then uses one cannon ball (1, 2, then 3) or
	/// the bucket. With nothing to add, it aborts only if fewer than four items were added.
	/// WaterLevel is read right after the add coroutine starts, before that coroutine raises it, so
	/// a hint that adds the fourth item does not also press the button.
	/// </summary>
	IEnumerator useHintOnBlueButton()
	{
		if (BlueButton.IsInProcess || WaterVert.animation.isPlaying
			|| WaterPour.animation.isPlaying || IsCannonBallDropping())
		{
			HUD.Instance.DisplayPopupText("Please wait a moment then hit hint again.");
			yield break;
		}

		if (InventoryManager.Instance.HasItem("in_cannonball_1"))
		{
			removeInventoryItem("in_cannonball_1");
			StartCoroutine(handleCannonBallAdded());
		}
		else if (InventoryManager.Instance.HasItem("in_cannonball_2"))
		{
			removeInventoryItem("in_cannonball_2");
			StartCoroutine(handleCannonBallAdded());
		}
		else if (InventoryManager.Instance.HasItem("in_cannonball_3"))
		{
			removeInventoryItem("in_cannonball_3");
			StartCoroutine(handleCannonBallAdded());
		}
		else if (InventoryManager.Instance.HasItem(BUCKET_ITEM))
		{
			removeInventoryItem(BUCKET_ITEM);
			StartCoroutine(handleBucketOfWaterAdded());
		}
		else if (GetBlueState() < 4)
		{
			HUD.Instance.DisplayPopupText("I need to find an item before I can proceed.");
			yield break;
		}
		
		if (!CheatSystem.Instance.AutoCompletePuzzles)
		{
			HUD.Instance.DecHint();
		}
		
		if (WaterLevel == 4)
		{
			BlueButton.SendMessage("OnButtonPressed");
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Skips the memory game and runs the ending at once.
	/// </summary>
	IEnumerator useHintOnMemoryPuzzle()
	{
		if (!CheatSystem.Instance.AutoCompletePuzzles)
		{
			HUD.Instance.DecHint();
		}
		StartCoroutine(memoryGameEndingSequence());
		yield break;
	}
	
	/// <summary>
	/// Saved as text; GetBlueState parses it back.
	/// </summary>
	private void SetBlueState(int value)
	{
		SceneState.AddObject(BLUE_STATE_KEY, value.ToString());
	}
	
	/// <summary>
	/// Returns 0 when nothing is saved; int.Parse throws if the stored text is not an integer.
	/// </summary>
	private int GetBlueState()
	{
		int value = 0;
		if (SceneState.hasKey(BLUE_STATE_KEY))
		{
			value = int.Parse(SceneState.getValue(BLUE_STATE_KEY));
		}
		
		return value;
	}
}
