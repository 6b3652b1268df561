/*
 * Runs a two-sided cave puzzle scene. On the front, movable pieces are dropped onto targets, and a
 * door knob asks the completion tracker whether the doors may open. Once they open, the back runs
 * a chain of steps: set the day/night wheel, raise the bear by day, place the cloud and make it
 * rain to raise the worm, reel the line to hook the worm and catch a fish, feed the bear for its
 * key, and put the key in the lock to raise the painting. Each step writes its state to SceneState
 * as text, and Load rebuilds the scene from those entries. A shared busy flag blocks buttons and
 * hints while an action's coroutine is still running.
 */
using UnityEngine;
using System;
using System.Collections;


public class cave_Delia : SceneRoot
{
	public GameObject jetpackPiece;
	public GameObject jetpackPieceShadow;
	public GameObject sceneObjectMagnifierPrefab;
	/// <summary>
	/// Indexes into this array are what Save writes, and OnHintUsed pairs pieces[i] with
	/// targets[i], so the two arrays must stay index-aligned and pieces must be at least as long as
	/// targets.
	/// </summary>
	public MovableGamePiece[] pieces;
	public GamePieceTarget[] targets;
	/// <summary>
	/// Filled in Awake from targets; given to the magnifier so a front piece can be dropped onto
	/// any target.
	/// </summary>
	private GameObject[] targetGOs;
	
	/// <summary>
	/// Its CheckState result decides whether the door knob opens the doors or plays the
	/// failed-opening animation.
	/// </summary>
	public ItemTargetCompletionTracker watcher;
	public GameObject doors;
	public GameObject dayNightWheel;
	public GameObject bearButton;
	public GameObject bearLowerJaw;
	public GameObject bearFish;
	public GameObject bearFishTarget;
	public GameObject bearKey;
	public GameObject cloudMachine;
	public GameObject dirtWorm;
	public GameObject lineWorm;
	public GameObject lineWormTarget;
	public GameObject lineFish;
	public GameObject fishing;
	public GameObject puzzle;
	public Transform cloudWheel;
	public Animation cloudRainAnimation;
	public Animation cloudScrollAnimation;
	public Animation cloudMachineAnimation;
	public MeshRenderer keyLock;
	public MeshRenderer keyLockTurned;
	
	public AudioClip placeTile;
	public AudioClip leverPullFail;
	public AudioClip leverPullSuccess;
	public AudioClip bearLever;
	public AudioClip bearSign;
	public AudioClip lightning;
	public AudioClip flowers;
	public AudioClip worm;
	public AudioClip dayNight;
	public AudioClip fishCast;
	public AudioClip fishReel;
	public AudioClip bear;
	public AudioClip paintingRaise;
	public AudioSource cloudCrank;
	
	public GUIButton lightningButton;
	
	// making cloud cycle with background wheels
	// same value equals to full round of background wheels
	public float cloudMachineBackgroundWheelsSpeed = 1;
	// same value equals to cloud passing fixed point once
	public float cloudMachineCloudSpeed = 1;
	
	/// <summary>
	/// Set when a button or hint starts a timed action, and cleared at the end of that action's
	/// coroutine. OnGUIButtonPressed returns at once while it is set, and OnHintUsed does nothing.
	/// Moving front pieces does not set it.
	/// </summary>
	private bool busy;
	
	#region Persistent values
	/// <summary>
	/// True until the doors open. It selects which half of the input handling runs and what Save
	/// writes.
	/// </summary>
	private bool frontActive = true;
	
	private TimeStates timeState = TimeStates.Night;
	private BearStates bearState = BearStates.Down;
	private WormStates wormState = WormStates.Down;
	private FishingStates fishingState = FishingStates.Down;
	
	/// <summary>
	/// Time within the cloud-cycle clip. moveCloud wraps it into the clip length.
	/// </summary>
	private float lastCloudMachinePosition = 0;
	/// <summary>
	/// Time within the cloud-scroll clip, clamped to the clip length. MakeItRain and HintHelper
	/// test it against the rain windows.
	/// </summary>
	private float lastCloudPosition = 0;
	
	/// <summary>
	/// Keys of SceneState entries. Enum states are stored as their int value in text, while
	/// FRONT_DONE and PUZZLE_STATE are only checked for presence.
	/// </summary>
	private const string FRONT_DONE = "FRONT_DONE";
	private const string FRONT_PAIRS = "FRONT_PAIRS";
	private const string TIME_STATE = "TIME_STATE";
	private const string BEAR_STATE = "BEAR_STATE";
	private const string CLOUD_POSITION = "CLOUD_POSITION";
	private const string WORM_STATE = "WORM_STATE";
	private const string FISHING_STATE = "FISHING_STATE";
	private const string PUZZLE_STATE = "PUZZLE_STATE";
	#endregion
	
	#region Animations
	private const string TO_DAY_ANIM = "dayNight_toDay";
	private const string TO_NIGHT_ANIM = "dayNight_toNight";
	private const string BEAR_SIGN_ANIM = "bear_night";
	private const string BEAR_RISE_ANIM = "bear_rise";
	private const string BEAR_KEY_ANIM = "bear_key";
	private const string CLOUD_CYCLE_ANIM_NAME = "cloud_cycle";
	private const string CLOUD_SCROLL = "cloud_scroll";
	private const string RAIN_FAIL_ANIM = "cloud_rainFail";
	private const string RAIN_SUCCESS_ANIM = "cloud_rain";
	private const string FISHING_RAISE = "fishing_raise";
	private const string FISHING_LOWER = "fishing_lower";
	#endregion
	
	/// <summary>
	/// Values of these enums are saved as ints, so reordering members would change the meaning of
	/// saved states.
	/// </summary>
	private enum TimeStates
	{
		Day,
		Night
	}
	
	private enum BearStates
	{
		Down, //default position at beginning of the game
		Up, //when he is up and has mouth open to accept fish
		Key //when he gets the fish he gives away the key
	}
	
	private enum WormStates
	{
		Down, //default position at beginning of the game
		Up, //when lifted up to accept onto the hook
		OnHook, //worm is on the hook
		Gone //when the worm is placed on the hook it 'vanishes'
	}
	
	private enum FishingStates
	{
		Down, //default state, fin hook in water
		Up, //lifted up with wooden fish lure. This is also a valid state for the real fish to be placed on
		WormUp, //worm placed but line needs to be lowered
		WormDown, //worm placed and line lowered
		FishUp, //line lowered with worm on it, and others up. This is the only way to accept the real fish
		FishBearUp, //line lifted up after giving bear the fish
		FishBearDown //line lowered after giving bear the fish
	}
	
	/// <summary>
	/// Caches each target's GameObject once, for the magnifier calls in OnGUIButtonPressed.
	/// </summary>
	void Awake()
	{
		//hacked initialization targetGOs
		targetGOs = new GameObject[targets.Length];
		for (int i = 0; i < targets.Length; i++)
		{
			targetGOs[i] = targets[i].gameObject;
		}
	}
	
	// Use this for initialization
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		
		// start timing this puzzle
		MiniGame.Start(SceneManager.Instance.currentScene.ToString());
		
		// init time count
		SceneManager.CumulativeStats.LoadBearPuzzleTime();
		
		// With auto-complete on, the painting is snapped to its end pose and Load is skipped, so
		// no saved state is restored.
		if(CheatSystem.Instance.AutoCompletePuzzles)
		{
			// Playing the clip and then setting its time to its length shows the final frame right
			// away; the same pattern snaps other objects elsewhere.
			puzzle.animation.Play();
			puzzle.animation[puzzle.animation.clip.name].time = puzzle.animation.clip.length;
		}
		else
		{
			Load();
		}
	}
	
	public override void OnSceneFadeInComplete (){
		base.OnSceneFadeInComplete ();
		
		// Started by name so that KeyInLock can end it with StopCoroutine("StartTimer"), which in
		// Unity only stops coroutines started by string.
		StartCoroutine("StartTimer");
	}
	
	IEnumerator StartTimer()
	{
		// Adds each frame's time until stopped; KeyInLock compares the total against the par time.
		while(true)
		{
			SceneManager.CumulativeStats.bearPuzzleTime += Time.deltaTime;
			yield return null;
		}
	}
	
	#region Save / Load
	/// <summary>
	/// On the front it stores piece-to-target pairs; once the front is done it only stores the
	/// FRONT_DONE flag, because each back step saves its own entry.
	/// </summary>
	private void Save()
	{
		if (frontActive)
		{
			// Built as comma-separated "piece-target" index pairs: piece 0 on target 2 and piece 3
			// on target 1 give "0-2,3-1". Unpaired pieces are left out, so with nothing placed the
			// saved value is empty.
			string pairSave = string.Empty;
			
			// save information of all pairs
			for (int i = 0; i < pieces.Length; i++)
			{
				GamePieceTarget target = pieces[i].GetPairedTarget();
				if (target != null)
				{
					for (int j = 0; j < targets.Length; j++)
					{
						// Targets are matched by name, and the first target with that name wins.
						if (target.name == targets[j].name)
						{
							if (pairSave != string.Empty) pairSave += ",";
							pairSave += i + "-" + j;
							break;
						}
					}
				}
			}
			
			SceneState.AddObject(FRONT_PAIRS, pairSave);
		}
		else
		{
			SceneState.AddObject(FRONT_DONE, "y");
		}
	}
	
	/// <summary>
	/// The front-done branch first restores the open doors and resets the back through FrontDone,
	/// then lets each saved key override those defaults. The other branch re-creates the saved
	/// front pairs.
	/// </summary>
	private void Load()
	{
		// the puzzle should not show the lock at the beginning
		keyLock.enabled = false;
		keyLockTurned.enabled = false;
		
		if (SceneState.activeObjects.ContainsKey(FRONT_DONE))
		{
			doors.animation.Play("doors_open");
			doors.animation["doors_open"].time = doors.animation["doors_open"].length;
			
			GestureStacker.Transition(GestureType.Cave_Delia_Cloud_Wheel);
			
			frontActive = false;
			
			// FrontDone resets every back state to its default, so it must run before the saved
			// values below are applied.
			FrontDone();
			
			// load time
			if (SceneState.activeObjects.ContainsKey(TIME_STATE))
			{
				// ToggleTimeState flips the state before animating, so it is set to the opposite
				// of the saved value here. Saved Night sets Day, and the toggle returns to Night
				// playing the to-night clip. Saved Day leaves Night from FrontDone, and the toggle
				// ends on Day.
				TimeStates time = (TimeStates) Convert.ToInt32(SceneState.activeObjects[TIME_STATE]);
				if (time == TimeStates.Night) timeState = TimeStates.Day;
				StartCoroutine(ToggleTimeState());
			}
			else
			{
				// With no saved time, setting Day makes the toggle end on Night, the same as after
				// the doors first open.
				timeState = TimeStates.Day;
				StartCoroutine(ToggleTimeState());
			}
			
			// load bear state
			if (SceneState.activeObjects.ContainsKey(BEAR_STATE))
			{
				// Every state past Down snaps the bear to its risen pose. Only Key shows the jaw
				// and key, and only Up enables the fish drop target.
				BearStates bear = (BearStates) Convert.ToInt32(SceneState.activeObjects[BEAR_STATE]);
				
				if (bear != BearStates.Down)
				{
					bearButton.animation.Play(BEAR_RISE_ANIM);
					bearButton.animation[BEAR_RISE_ANIM].time = bearButton.animation[BEAR_RISE_ANIM].length; 
				}
				
				if (bear == BearStates.Key)
				{
					bearLowerJaw.active = true;
					bearKey.active = true;
				}
				else
				{
					bearLowerJaw.active = false;
					bearKey.active = false;
				}
				
				if (bear == BearStates.Up)
				{
					bearFishTarget.active = true;
				}
				else
				{
					bearFishTarget.active = false;
				}
				// The bear's fish is only shown midway through GiveBearFish, so it is always
				// hidden on load.
				bearFish.active = false;
				
				bearState = bear;
			}
			else
			{
				bearFish.active = false;
				bearFishTarget.active = false;
				bearLowerJaw.active = false;
				bearKey.active = false;
			}
			
			// load worm state
			if (SceneState.activeObjects.ContainsKey(WORM_STATE))
			{
				// Any state past Down means the rain succeeded, so the rain-success clip is
				// snapped to its end.
				wormState = (WormStates) Convert.ToInt32(SceneState.activeObjects[WORM_STATE]);
				if (wormState != WormStates.Down)
				{
					cloudMachine.animation.Play(RAIN_SUCCESS_ANIM);
					cloudMachine.animation[RAIN_SUCCESS_ANIM].time = cloudMachine.animation[RAIN_SUCCESS_ANIM].length;
					cloudRainAnimation.gameObject.SampleAnimation(cloudRainAnimation.clip, cloudRainAnimation.clip.length);
					cloudMachine.animation.Sample();
				}
				
				// The worm in the dirt stays visible until it has gone onto the hook.
				if (wormState == WormStates.OnHook || wormState == WormStates.Gone)
				{
					dirtWorm.active = false;
				}
				else
				{
					dirtWorm.active = true;
				}
			}
			else
			{
				lineWorm.active = false;
			}
			
			// just to make sure it's not raining
			cloudRainAnimation.gameObject.SampleAnimation(cloudRainAnimation.clip, 0);
			cloudMachine.animation.Stop(CLOUD_CYCLE_ANIM_NAME);
			
			// load cloud position
			if (SceneState.activeObjects.ContainsKey(CLOUD_POSITION))
			{
				// Restores the scroll position, defaulting to 0, which the rain check and later
				// knob moves build on.
				lastCloudPosition = SceneState.getValueAsFloat(CLOUD_POSITION, 0);
				cloudScrollAnimation.gameObject.SampleAnimation(cloudScrollAnimation.clip, lastCloudPosition);
			}

			// load fishing state
			if (SceneState.activeObjects.ContainsKey(FISHING_STATE))
			{
				// Lowered states (Down, WormDown, FishBearDown) snap the line down and raised
				// states snap it up. The blocks below then choose which line objects show.
				fishingState = (FishingStates) Convert.ToInt32(SceneState.activeObjects[FISHING_STATE]);
				
				if (fishingState == FishingStates.Down || fishingState == FishingStates.WormDown || fishingState == FishingStates.FishBearDown)
				{
					lineFish.active = false;
					
					fishing.animation.Play(FISHING_LOWER);
					fishing.animation[FISHING_LOWER].time = fishing.animation[FISHING_LOWER].length;
				}
				
				if (fishingState == FishingStates.Up || fishingState == FishingStates.WormUp || fishingState == FishingStates.FishUp || fishingState == FishingStates.FishBearUp)
				{
					lineFish.active = false;
					fishing.animation.Play(FISHING_RAISE);
					fishing.animation[FISHING_RAISE].time = fishing.animation[FISHING_RAISE].length;
				}
				
				// The worm shows on the line only in WormUp, the fish in FishUp or WormDown, and
				// the worm drop target only in Up.
				if (fishingState == FishingStates.WormUp)
				{
					lineWorm.active = true;
				}
				else
				{
					lineWorm.active = false;
				}
				
				if (fishingState == FishingStates.FishUp || fishingState == FishingStates.WormDown)
				{
					lineFish.active = true;
				}
				else
				{
					lineFish.active = false;
				}
				
				if (fishingState == FishingStates.Up)
				{
					lineWormTarget.active = true;
				}
				else
				{
					lineWormTarget.active = false;
				}
			}
			else
			{
				fishing.animation.Play(FISHING_LOWER);
				fishing.animation[FISHING_LOWER].time = fishing.animation[FISHING_LOWER].length;
				
				lineWorm.active = false;
				lineFish.active = false;
				lineWormTarget.active = false;
			}
			
			// load puzzle state
			if (SceneState.activeObjects.ContainsKey(PUZZLE_STATE))
			{
				// The painting puzzle was solved, so its clip is snapped to the end.
				puzzle.animation.Play();
				puzzle.animation[puzzle.animation.clip.name].time = puzzle.animation.clip.length;
			}
			
			// The lightning button only works on the back, and is disabled in the front branch
			// below.
			lightningButton.disabled = false;
		}
		else
		{
			if (SceneState.activeObjects.ContainsKey(FRONT_PAIRS))
			{
				string pairSave = SceneState.activeObjects[FRONT_PAIRS];
				if (pairSave != string.Empty)
				{
					string[] pairs = pairSave.Split(',');
					
					foreach (string pair in pairs)
					{
						string[] idx = pair.Split('-');
						// Entries without exactly one '-' are skipped. Non-numeric or out-of-range
						// indexes are not caught, so Convert.ToInt32 or the array access would
						// throw.
						if (idx.Length != 2) continue;
						
						int i = Convert.ToInt32(idx[0]);
						int	j = Convert.ToInt32(idx[1]);
						
						// Re-makes the pair and hides the target, the same way OnHintUsed shows a
						// solved pair.
						targets[j].OnPairMade(pieces[i].gameObject);
						targets[j].gameObject.SetActiveRecursively(false);
					}
				}
			}
			
			lightningButton.disabled = true;
		}
	}
	#endregion
	
	/// <summary>
	/// On the front, any put-back piece changes the pairs, so they are saved again.
	/// </summary>
	private void OnSceneItemPutBack (object obj)
	{
		if(frontActive)
		{
			Save();
		}
		
		GameObject item = (GameObject) obj;
		// A key put back shows the bear's lower jaw again, which picking the key up hid.
		if (item.name.StartsWith("key"))
		{
			bearLowerJaw.active = true;
		}
	}
	
	/// <summary>
	/// Removes the jetpack piece's shadow as soon as the piece starts flying to the inventory.
	/// </summary>
	private void CollectibleInventoryItemFlyStarted (CollectibleInventoryItem obj)
	{
		if(obj.name == jetpackPiece.name)
		{
			Destroy(jetpackPieceShadow);
		}
	}
	
	/// <summary>
	/// When the jetpack piece has arrived, timing stops, the scene is marked complete and the
	/// hallway scene loads.
	/// </summary>
	private void OnFlyFinished(object obj){
		GameObject item = (GameObject) obj;
		if(item.name == jetpackPiece.name)
		{
			// stop timing this puzzle
			MiniGame.Complete(SceneManager.Instance.currentScene.ToString());
			
			OnCompleteScene();
			SceneManager.Instance.OnLoadScene(Scene.cave_Hallway);
		}
	}
	
	/// <summary>
	/// Buttons are told apart by component and name prefix. The back checks are separate ifs, not
	/// else-ifs, so one name could start more than one action.
	/// </summary>
	private void OnGUIButtonPressed (GUIButton b)
	{
		if (busy) return;
		
		// front piece
		if (frontActive)
		{
			// we take any piece as serious god-like decision to move away
			GameObject bgo = b.gameObject;
			// Any button carrying a MovableGamePiece is unpaired first and then handed to a
			// magnifier that flies it at 2.5x speed.
			MovableGamePiece mgp = bgo.transform.GetComponent<MovableGamePiece>();
			if(mgp != null)
			{
				mgp.UnpairFromTarget();
				
				// show fly around
				GameObject go = (GameObject) Instantiate(sceneObjectMagnifierPrefab);
				SceneObjectMagnifier som = go.GetComponent<SceneObjectMagnifier>();
				Vector3 originalPosition = bgo.transform.parent.position;
				// On the front, every target is a valid drop spot, and the piece's parent position
				// is the home offset it returns to.
				som.Init(bgo,targetGOs, true);
				som.SetFlySpeedFactor(2.5f);
				som.SetOriginalPositionOffsets(originalPosition);
				som.SetOverColor(Color.yellow);
			}
			
			if (b.name.StartsWith("door_knob"))
			{
				busy = true;
				// busy stays set until AnimateDoors finishes, on both success and failure.
				if (watcher.CheckState())
				{
					OpenDoors();
				}
				else
				{
					FailOpenDoors();
				}
			}
		}
		else	// back piece
		{
			if (b.name.StartsWith("day_night_wheel"))
			{
				busy = true;
				StartCoroutine("ToggleTimeState");
				AudioSource.PlayClipAtPoint(dayNight, Vector3.zero);
			}
			
			// The lever only acts while the bear is down. Once risen, the bear ignores further
			// presses.
			if (b.name.StartsWith("bear_lever") && bearState == BearStates.Down)
			{
				busy = true;
				AudioSource.PlayClipAtPoint(bearLever, Vector3.zero);
				StartCoroutine(BearButtonClicked());
			}
			
			if (b.name.StartsWith("storm_button"))
			{
				busy = true;
				StartCoroutine(MakeItRain());
			}
			
			if (b.name.StartsWith("fishing_reel"))
			{
				busy = true;
				StartCoroutine(ToggleFishing());
			}
			
			GameObject bgo = b.gameObject;
			MovableGamePiece mgp = bgo.transform.GetComponent<MovableGamePiece>();
			if(mgp != null)
			{
				// show fly around
				mgp.UnpairFromTarget();
				GameObject go = (GameObject) Instantiate(sceneObjectMagnifierPrefab);
				SceneObjectMagnifier som = go.GetComponent<SceneObjectMagnifier>();
				// On the back, a piece may only be dropped onto its own target.
				som.Init(bgo,mgp.target.gameObject, false);
				som.SetFlySpeedFactor(2.5f);
				
				// for bear key
				if (b.name.StartsWith("key"))
				{
					// Picking up the key takes it out of the bear's mouth, so the jaw is hidden;
					// OnSceneItemPutBack shows it again.
					bearLowerJaw.active = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Knob rotation in degrees drives both the cloud scroll and the background wheels.
	/// </summary>
	private void GUIKnobControlChanged(GUIKnobControl.GUIKnobEvent knobEvent) {
		moveCloud(knobEvent. deltaDegrees);
	}
	
	/// <summary>
	/// Saves the cloud position when the knob is set, so reloads and the rain check see the same
	/// value.
	/// </summary>
	private void GUIKnobControlSet(GUIKnobControl.GUIKnobEvent knobEvent) {
		SceneState.AddObject(CLOUD_POSITION, lastCloudPosition.ToString());
	}
	
	private void moveCloud(float amount) {
		
		// Clamped, not wrapped: with speed 1 and a 3-unit clip, position 2.9 plus 0.5 stops at 3.
		lastCloudPosition = Mathf.Clamp(lastCloudPosition + amount * cloudMachineCloudSpeed, 0, cloudScrollAnimation.clip.length);
		cloudScrollAnimation.gameObject.SampleAnimation(cloudScrollAnimation.clip, lastCloudPosition);
		
		// The wheels wrap instead: with a 2-unit cycle, 1.5 + 1.0 becomes 0.5, and -0.3 becomes
		// 1.7.
		lastCloudMachinePosition += amount * cloudMachineBackgroundWheelsSpeed;
		while (lastCloudMachinePosition > cloudMachine.animation[CLOUD_CYCLE_ANIM_NAME].length) lastCloudMachinePosition -= cloudMachine.animation[CLOUD_CYCLE_ANIM_NAME].length;
		while (lastCloudMachinePosition < 0) lastCloudMachinePosition += cloudMachine.animation[CLOUD_CYCLE_ANIM_NAME].length;
		
		cloudMachineAnimation.gameObject.SampleAnimation(cloudMachineAnimation.GetClip(CLOUD_CYCLE_ANIM_NAME), lastCloudMachinePosition);
	}
	
	/// <summary>
	/// Turns the cloud wheel by mouse drag until the left button is released, moving the scroll
	/// clip in the direction of rotation.
	/// </summary>
	IEnumerator RotateCloudWheel()
	{
		if (!cloudMachine.animation.IsPlaying(CLOUD_CYCLE_ANIM_NAME))
		{
			cloudMachine.animation.Play(CLOUD_CYCLE_ANIM_NAME);
		}
		cloudMachine.animation[CLOUD_CYCLE_ANIM_NAME].speed = 1;
		
		cloudCrank.mute = false;
		cloudCrank.volume = SoundManager.Instance.GetEffectsVolume();
		
		// calculate geometrics
		Vector3 origin = Camera.mainCamera.WorldToScreenPoint(cloudWheel.position);
		
		float angle = MathfExtension.AngleFromPoint(origin, Input.mousePosition, false, 0);
		// This offset keeps the wheel's current rotation at the first touch, so it does not jump
		// to the mouse angle.
		float offset = cloudWheel.localEulerAngles.z - angle;
		
		float previousAngle = 0;
		bool direction = true;
		float pos = 0.0f;
		
		while (!Input.GetMouseButtonUp(0))
		{
			previousAngle = angle;
			angle = MathfExtension.AngleFromPoint(origin, Input.mousePosition, true, offset);
			// Maps negative angles into 0 to 360, for example -30 becomes 330.
			angle = angle < 0 ? 360 + angle : angle;
			cloudWheel.localEulerAngles = new Vector3(0, 0, angle);
			
			// Direction is true when the angle grew. If the angle did not change, the last
			// direction is kept.
			direction = previousAngle == angle ? direction : previousAngle - angle < 0;
			
			if (previousAngle != angle)
			{
				// The scroll moves 5 clip units per second of frame time while the wheel turns,
				// and is held within 0 to 2.
				pos = cloudScrollAnimation[CLOUD_SCROLL].time;
				pos += direction ? Time.deltaTime * 5 : -Time.deltaTime * 5;
				pos = pos > 2 ? 2.0f : pos;
				pos = pos < 0 ? 0.0f : pos;
				cloudScrollAnimation[CLOUD_SCROLL].time = pos;
				
				cloudScrollAnimation.gameObject.SampleAnimation(cloudScrollAnimation.clip, pos);
			}
			yield return null;
		}
		
		cloudMachine.animation[CLOUD_CYCLE_ANIM_NAME].speed = 0;
		
		cloudCrank.mute = true;
		// Saves the cycle clip time wrapped into its length, so a time of 5.5 with a 2-unit clip
		// saves 1.5.
		SceneState.AddObject(CLOUD_POSITION, (cloudMachine.animation[CLOUD_CYCLE_ANIM_NAME].time % cloudMachine.animation[CLOUD_CYCLE_ANIM_NAME].length).ToString());
		
		busy = false;
		HUD.Instance.canScrollCamera = true;
	}
	
	/// <summary>
	/// Raises or lowers the fishing line and advances the fishing state.
	/// </summary>
	IEnumerator ToggleFishing()
	{
		// With the fish waiting on the line, the reel does nothing until the fish goes to the
		// bear.
		if (fishingState == FishingStates.FishUp)
		{
			busy = false;
			yield break;
		}
		
		// Raised and lowered states are disjoint and the state does not change until later, so at
		// most one of the two animations plays.
		if (fishingState == FishingStates.Up || fishingState == FishingStates.WormUp || fishingState == FishingStates.FishBearUp)
		{
			fishing.animation.Play(FISHING_LOWER);
			AudioSource.PlayClipAtPoint(fishCast, Vector3.zero);
			yield return new WaitForSeconds(fishing.animation[FISHING_LOWER].length);
		}
		
		if (fishingState == FishingStates.Down || fishingState == FishingStates.FishBearDown || fishingState == FishingStates.WormDown)
		{
			fishing.animation.Play(FISHING_RAISE);
			AudioSource.PlayClipAtPoint(fishReel, Vector3.zero);
			yield return new WaitForSeconds(fishing.animation[FISHING_RAISE].length);
		}
		
		// Up and Down swap, and FishBearUp and FishBearDown swap. WormUp goes to WormDown and
		// WormDown goes to FishUp, so the worm path only moves forward.
		if (fishingState == FishingStates.Up)
		{
			fishingState = FishingStates.Down;
		}
		else if (fishingState == FishingStates.Down)
		{
			fishingState = FishingStates.Up;
		}
		else if (fishingState == FishingStates.WormUp)
		{
			fishingState = FishingStates.WormDown;
		}
		else if (fishingState == FishingStates.WormDown)
		{
			fishingState = FishingStates.FishUp;
		}
		else if (fishingState == FishingStates.FishBearUp)
		{
			fishingState = FishingStates.FishBearDown;
		}
		else if (fishingState == FishingStates.FishBearDown)
		{
			fishingState = FishingStates.FishBearUp;
		}
		
		// The worm drop target is usable only with the bare line up.
		if (fishingState == FishingStates.Up)
		{
			lineWormTarget.active = true;
		}
		else
		{
			lineWormTarget.active = false;
		}
		
		// Lowering the line with the worm on it swaps the worm for a caught fish.
		if (fishingState == FishingStates.WormDown)
		{
			lineWorm.active = false;
			lineFish.active = true;
		}
		
		SceneState.AddObject(FISHING_STATE, ((int) fishingState).ToString());
		busy = false;
	}
	
	/// <summary>
	/// Plays rain. Only with the worm still down and the cloud inside a window does it count as
	/// success and raise the worm.
	/// </summary>
	IEnumerator MakeItRain()
	{
		// Example: worm down at position 1.3 succeeds; position 2.0 fails. Once the worm is up,
		// even a position inside a window plays the fail clip.
		float cloudPos = lastCloudPosition;
		AudioSource.PlayClipAtPoint(lightning, Vector3.zero);

		//  for adjusted position if worm is down then up position is between [1,167;1,5] or [2,5;2,833]
		if (wormState == WormStates.Down && ((cloudPos >= 1+1f/6 && cloudPos <= 1+3f/6) || (cloudPos >= 2+3f/6 && cloudPos <= 2+5f/6))) // if worm is up or down position
		{
			cloudRainAnimation.Play();
			cloudMachine.animation.Play(RAIN_SUCCESS_ANIM);
			cloudMachine.animation[RAIN_SUCCESS_ANIM].speed = 1;
			yield return new WaitForSeconds(cloudMachine.animation[RAIN_SUCCESS_ANIM].length);
			
			wormState = WormStates.Up;
			SceneState.AddObject(WORM_STATE, ((int) wormState).ToString());
		}
		else
		{
			cloudRainAnimation.Play();
			cloudMachine.animation.Play(RAIN_FAIL_ANIM);
			cloudMachine.animation[RAIN_FAIL_ANIM].speed = 1;
			yield return new WaitForSeconds(cloudMachine.animation[RAIN_FAIL_ANIM].length);
		}
		
		// The cycle clip is left paused at the cloud's position after either outcome.
		cloudMachine.animation.Play(CLOUD_CYCLE_ANIM_NAME);
		cloudMachine.animation[CLOUD_CYCLE_ANIM_NAME].speed = 0;
		cloudMachine.animation[CLOUD_CYCLE_ANIM_NAME].time = cloudPos;
		
		busy = false;
	}
	
	/// <summary>
	/// At night the bear only shows its sign. By day it rises, and its sound plays after the rise
	/// ends.
	/// </summary>
	IEnumerator BearButtonClicked()
	{
		// BearSign is not awaited, so the sign sound plays at once, and BearSign clears busy when
		// its clip ends.
		if (timeState == TimeStates.Night)
		{
			StartCoroutine(BearSign());
			AudioSource.PlayClipAtPoint(bearSign, Vector3.zero);
		}
		else
		{
			yield return StartCoroutine(BearRise());
			AudioSource.PlayClipAtPoint(bear, Vector3.zero);
		}
	}
	
	/// <summary>
	/// Plays the night sign clip, then clears busy.
	/// </summary>
	IEnumerator BearSign()
	{
		bearButton.animation.Play(BEAR_SIGN_ANIM);
		yield return new WaitForSeconds(bearButton.animation[BEAR_SIGN_ANIM].length);
		busy = false;
	}
	
	/// <summary>
	/// Rises the bear so it can take the fish.
	/// </summary>
	IEnumerator BearRise()
	{
		// The fish target is enabled before the animation starts, but the state only becomes Up
		// and is saved after the animation ends.
		bearFishTarget.active = true;
		bearButton.animation.Play(BEAR_RISE_ANIM);
		yield return new WaitForSeconds(bearButton.animation[BEAR_RISE_ANIM].length);
		bearState = BearStates.Up;
		
		SceneState.AddObject(BEAR_STATE, ((int) bearState).ToString());
		
		busy = false;
	}
	
	/// <summary>
	/// Flips the time state, plays the matching wheel clip, and saves the new state after the clip
	/// ends. Load depends on the flip happening first.
	/// </summary>
	IEnumerator ToggleTimeState()
	{
		string anim = string.Empty;
		if (timeState == TimeStates.Night)
		{
			timeState = TimeStates.Day;
			anim = TO_DAY_ANIM;
		}
		else
		{
			timeState = TimeStates.Night;
			anim = TO_NIGHT_ANIM;
		}
		
		dayNightWheel.animation.Play(anim);
		yield return new WaitForSeconds(dayNightWheel.animation[anim].length);
		
		SceneState.AddObject(TIME_STATE, ((int) timeState).ToString());
		busy = false;
	}
	
	void OpenDoors()
	{
		// Must be false before Save runs below, so that Save writes FRONT_DONE instead of the
		// pairs.
		frontActive = false;
		// Snaps the wheel to its night pose, matching the Night state FrontDone sets.
		dayNightWheel.animation.Play(TO_NIGHT_ANIM);
		dayNightWheel.animation[TO_NIGHT_ANIM].time = dayNightWheel.animation[TO_NIGHT_ANIM].length;
		lineFish.active = false;
		lineWorm.active = false;
		bearFishTarget.active = false;
		bearFish.active = false;
		bearKey.active = false;
		bearLowerJaw.active = false;
		lineWormTarget.active = false;
		lightningButton.disabled = false;
		fishing.animation.Play(FISHING_LOWER);
		fishing.animation[FISHING_LOWER].time = fishing.animation[FISHING_LOWER].length;
		StartCoroutine("AnimateDoors", "doors_open");
		AudioSource.PlayClipAtPoint(leverPullSuccess, Vector3.zero);
		// Once the front is done, Save only writes the FRONT_DONE flag.
		Save();
		GestureStacker.Transition(GestureType.Cave_Delia_Cloud_Wheel);
	}
	
	/// <summary>
	/// Plays the doors' failed-opening clip and the failure sound. AnimateDoors clears busy
	/// afterwards.
	/// </summary>
	void FailOpenDoors()
	{
		StartCoroutine("AnimateDoors", "doors_cantOpen");
		AudioSource.PlayClipAtPoint(leverPullFail, Vector3.zero);
	}
	
	/// <summary>
	/// Shared by opening and failing. The clip name arrives as an object because the coroutine is
	/// started by string with one argument.
	/// </summary>
	IEnumerator AnimateDoors(object obj)
	{
		// Pieces are reparented for the door clip so they move with the doors, then put back under
		// their original parents afterwards.
		for (int i = 0; i < pieces.Length; i++)
		{
			pieces[i].SetParentForAnim();
		}
		
		string animName = obj.ToString();
		doors.animation.Play(animName);
		yield return new WaitForSeconds(doors.animation[animName].length);
		
		for (int i = 0; i < pieces.Length; i++)
		{
			pieces[i].RestoreOriginalParent();
		}
		
		// Only after a successful opening are the front pieces hidden and the back reset.
		if (!frontActive)
		{
			// so that the back is not a mess
			FrontDone();
		}
		
		busy = false;
	}
	
	/// <summary>
	/// Hides the front pieces and targets, parks the cloud cycle, and resets every back state to
	/// its default.
	/// </summary>
	void FrontDone()
	{
		// deactivate all old pieces for back
		foreach (MovableGamePiece mgp in pieces)
		{
			mgp.gameObject.active = false;
		}
		
		// deactivate all old targets for back
		foreach (GamePieceTarget gpt in targets)
		{
			gpt.gameObject.active = false;
		}
		
		// clouds should not be scrolling
		cloudMachine.animation.Play(CLOUD_CYCLE_ANIM_NAME);
		// Speed 0 keeps the cycle clip playing but frozen, so its time can be set or sampled.
		cloudMachine.animation[CLOUD_CYCLE_ANIM_NAME].speed = 0;
		
		// reset back-related data
		bearState = BearStates.Down;
		// Load calls this before restoring saved values, so these act as defaults for missing
		// keys.
		fishingState = FishingStates.Down;
		timeState = TimeStates.Night;
		wormState = WormStates.Down;
	}
	
	/// <summary>
	/// Handles a drop of any piece, named by prefix. A fish, worm or key only counts when the
	/// states below allow it.
	/// </summary>
	private void PiecePlaced(object obj)
	{
		GameObject obj2 = (GameObject) obj;
		// On the back, Save only writes the FRONT_DONE flag.
		if (obj2.name.StartsWith("piece"))
		{
			AudioSource.PlayClipAtPoint(placeTile, Vector3.zero);
			Save();
		}
		
		// The fish only goes to the bear when it is on the line and the bear has risen.
		if (obj2.name.StartsWith("fish_on_line") && fishingState == FishingStates.FishUp && bearState == BearStates.Up)
		{
			StartCoroutine("GiveBearFish");
		}
		
		// The worm can only be hooked with the bare line raised and the worm lifted by rain.
		if (obj2.name.StartsWith("worm") && fishingState == FishingStates.Up && wormState == WormStates.Up)
		{
			lineWorm.active = true;
			wormState = WormStates.OnHook;
			fishingState = FishingStates.WormUp;
			
			SceneState.AddObject(WORM_STATE, ((int) wormState).ToString());
			SceneState.AddObject(FISHING_STATE, ((int) fishingState).ToString());
		}
		
		if (obj2.name.StartsWith("key"))
		{
			StartCoroutine("KeyInLock");
		}
	}
	
	/// <summary>
	/// Shows the key in the lock, then the turned lock half a second later, raises the painting and
	/// records completion.
	/// </summary>
	IEnumerator KeyInLock()
	{
		keyLock.gameObject.active = true;
		keyLock.enabled = true;
		yield return new WaitForSeconds(0.5f);
		
		keyLock.enabled = false;
		keyLockTurned.enabled = true;
		
		puzzle.animation.Play();
		AudioSource.PlayClipAtPoint(paintingRaise, Vector3.zero);
		yield return new WaitForSeconds(puzzle.animation.clip.length);
		
		SceneState.AddObject(PUZZLE_STATE, "y");
		
		// Stops the puzzle timer started in OnSceneFadeInComplete, so the time compared below is
		// final.
		StopCoroutine("StartTimer");
		
		AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.FEEDING_BEARS_FOR_FUN_AND_PROFIT);
	
		// The second achievement needs a total time at or under par.
		if(SceneManager.CumulativeStats.bearPuzzleTime <= SceneManager.CumulativeStats.bearPuzzleParTime)
		{
			AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.SHORT_ORDER_COOK);
		}
		
		busy = false;
	}
	
	/// <summary>
	/// Feeds the bear. The key replaces the fish halfway through the clip, so with a 2 s clip the
	/// key appears at 1 s. States are saved only after the full clip.
	/// </summary>
	IEnumerator GiveBearFish()
	{
		AudioSource.PlayClipAtPoint(bear, Vector3.zero);
		bearFish.active = true;
		bearLowerJaw.active = true;
		
		bearButton.animation.Play(BEAR_KEY_ANIM);
		yield return new WaitForSeconds(bearButton.animation[BEAR_KEY_ANIM].length / 2);
		bearFish.active = false;
		bearKey.active = true;
		
		yield return new WaitForSeconds(bearButton.animation[BEAR_KEY_ANIM].length / 2);
		fishingState = FishingStates.FishBearUp;
		bearState = BearStates.Key;
		
		SceneState.AddObject(BEAR_STATE, ((int) bearState).ToString());
		SceneState.AddObject(FISHING_STATE, ((int) fishingState).ToString());
		busy = false;
	}
	
	/// <summary>
	/// Handle Hint Request. Overrided from SceneRoot
	/// </summary>
	protected override bool OnHintUsed()
	{
		// eg. don't turn this on while showing a dialog
		if (!busy)
		{
			// The front hint solves the whole front in one go. The back hint performs one step
			// through HintHelper.
			if (frontActive)
			{
				busy = true;
				
				// to show pairs are made as if the player put them correctly
				for (int i = 0; i < targets.Length; i++)
				{
					// Pairs target i with piece i, which relies on the two arrays being
					// index-aligned.
					targets[i].OnPairMade(pieces[i].gameObject);
					targets[i].gameObject.SetActiveRecursively(false);
				}

				// to open doors
				OpenDoors();
				
				HUD.Instance.DecHint();
			}
			else
			{
				StartCoroutine("HintHelper");
			}
		}
		
		// Returns true until the painting puzzle has been solved, even when busy blocked the hint.
		return !SceneState.activeObjects.ContainsKey(PUZZLE_STATE);
	}
	
	protected override bool HasHints()
	{
		return true;
	}
		
	/// <summary>
	/// Finds the first unsolved step in puzzle order and performs it, charging one hint through
	/// DecHint. If no condition matches, nothing is done or charged.
	/// </summary>
	IEnumerator HintHelper()
	{
		// Bear first: at night the hint switches to day; by day it pulls the lever.
		if (bearState == BearStates.Down)
		{
			if (timeState == TimeStates.Night)
			{
				busy = true;
				HUD.Instance.SendMessage("DecHint", SendMessageOptions.DontRequireReceiver);
				yield return StartCoroutine("ToggleTimeState");
				yield break;
			}
			else
			{
				busy = true;
				HUD.Instance.SendMessage("DecHint", SendMessageOptions.DontRequireReceiver);
				yield return StartCoroutine("BearButtonClicked");
				yield break;
			}
		}
		
		if (wormState == WormStates.Down)
		{
			// With the cloud inside a window, the hint makes it rain. Otherwise it moves the cloud
			// to 1 + 1/3 (about 1.333), inside the first window, and saves that. This moving step
			// does not set busy.
			float cloudPos = lastCloudPosition;
			if ((cloudPos >= 1+1f/6 && cloudPos <= 1+3f/6) || (cloudPos >= 2+3f/6 && cloudPos <= 2+5f/6)) // if worm is up or down position
			{
				busy = true;
				HUD.Instance.SendMessage("DecHint", SendMessageOptions.DontRequireReceiver);
				yield return StartCoroutine("MakeItRain");
				yield break;
			}
			else
			{
				HUD.Instance.SendMessage("DecHint", SendMessageOptions.DontRequireReceiver);
				
				lastCloudPosition = 1 + 1f/3;
				cloudScrollAnimation.gameObject.SampleAnimation(cloudScrollAnimation.clip, lastCloudPosition);
				
				SceneState.AddObject(CLOUD_POSITION, lastCloudPosition.ToString());
				yield break;
			}
		}
		
		// From these states one reel toggle moves the line on toward catching the fish.
		if (fishingState == FishingStates.Down || fishingState == FishingStates.WormUp || fishingState == FishingStates.WormDown)
		{
			busy = true;
			HUD.Instance.SendMessage("DecHint", SendMessageOptions.DontRequireReceiver);
			yield return StartCoroutine("ToggleFishing");
			yield break;
		}
		
		// Hooks the worm directly, doing everything PiecePlaced does and also hiding the dirt worm
		// and the drop target.
		if (fishingState == FishingStates.Up && wormState == WormStates.Up)
		{
			dirtWorm.active = false;
			lineWorm.active = true;
			lineWormTarget.active = false;
			wormState = WormStates.OnHook;
			fishingState = FishingStates.WormUp;
			
			SceneState.AddObject(WORM_STATE, ((int) wormState).ToString());
			SceneState.AddObject(FISHING_STATE, ((int) fishingState).ToString());
			HUD.Instance.SendMessage("DecHint", SendMessageOptions.DontRequireReceiver);
			yield break;
		}
		
		// Hides the fish on the line and the bear's target before the feeding animation, as a drop
		// would.
		if (fishingState == FishingStates.FishUp && bearState == BearStates.Up)
		{
			busy = true;
			lineFish.active = false;
			bearFishTarget.active = false;
			HUD.Instance.SendMessage("DecHint", SendMessageOptions.DontRequireReceiver);
			yield return StartCoroutine("GiveBearFish");
			yield break;
		}
		
		// Takes the key from the bear's mouth and runs the lock sequence, unless the puzzle is
		// already solved.
		if (bearState == BearStates.Key && !SceneState.activeObjects.ContainsKey(PUZZLE_STATE))
		{
			busy = true;
			bearKey.active = false;
			bearLowerJaw.active = false;
			HUD.Instance.SendMessage("DecHint", SendMessageOptions.DontRequireReceiver);
			yield return StartCoroutine("KeyInLock");
			yield break;
		}
	}
}
