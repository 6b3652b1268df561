/*
 * Drives a newspaper box vignette as a six-state machine whose state and coin-pickup flag persist
 * in SceneState. On load it restores both, checks a one-time achievement, and enters the saved
 * state. Each SetState call starts a coroutine that shows or hides the door, torch, cut line and
 * pug objects, then saves. Input arrives three ways: plain GUI clicks (hints and rattling),
 * magnifier hits when an item is used on a collider (torch on the lock, leash on the pug), and
 * OnFlyFinished when a collected object lands. Rattling returns to Lock and Cutting advances to
 * Open on their own once their sounds end.
 */
using UnityEngine;
using System.Collections;

public class beach_Newsbox : VignetteRoot {
	enum State {
		Lock,
		Rattling,
		Cutting,
		Open,
		Leashed,
		Taken
	}

	/// <summary>
	/// Scene-state keys: the state is stored by its enum name, the coin flag as "t" or "f" through
	/// BoolAsString.
	/// </summary>
	private const string BEACH_NEWSBOX_STATE = "BEACH_NEWSBOX_STATE";
	private const string BEACH_NEWSBOX_COIN_STATE = "BEACH_NEWSBOX_COIN_STATE";

	/// <summary>
	/// Collider and button names that incoming clicks and magnifier hits are matched against.
	/// </summary>
	private const string LOCK_NAME = "cutCollider";
	private const string COIN_INSERT_NAME = "coinInsert";
	private const string DOOR_NAME = "dyn_door";
	private const string PAPER_NAME = "newspaper";
	private const string COIN_FAIL_MESSAGE = "It doesn't take Canadian? I'll have to open it the hard way.";

	public GameObject closedDoor;
	public GameObject openedDoor;
	public GameObject cutDoorHandle;
	public GameObject blowTorch;
	public GameObject cutLine;
	public GameObject coin;
	public GameObject pug;

	public CollectibleInventoryItem collectiblePug;

	public AudioClip newsBoxRattleSound;
	public AudioClip newsBoxOpenSound;
	public AudioClip torchCutSound;
	public AudioClip coinInsertSound;

	public GameObject insertingCoin;

	/// <summary>
	/// Set once the coin has been collected; every state coroutine hides the coin while this is
	/// true.
	/// </summary>
	private bool hasTakenCoin = false;

	private State currentState;

	private bool firstTimeOpened = true;

	/// <summary>
	/// Each hint pool holds two lines, and GetRandomString picks one of them at random on each use.
	/// </summary>
	private static string[] topMessages = { "I need a quarter.", "A paper costs twenty-five cents." };
	private static string[] lockedMessages = { "It's locked.", "I need to find another way." };
	private static string[] paperMessages = { "How could we be on the front page already?", "That's our sub! How creepy." };
    private static string[] pugMessages = { "I need something to lead her with.", "I don't want to carry her, she might bite." };


	protected override  void OnVignetteLoaded(SceneRoot curRoot) {
		base.OnVignetteLoaded(curRoot);

		((beach_Landing)ParentScene).HideNewsPaper();

		hasTakenCoin = false;
		// With no saved flag the coin counts as not yet taken.
		if(SceneState.hasKey(BEACH_NEWSBOX_COIN_STATE))
		{
			hasTakenCoin = StringAsBool(SceneState.getValue(BEACH_NEWSBOX_COIN_STATE));
		}

		// Only the key's presence matters, not its stored value, so the achievement check below
		// runs just on the first open for this saved scene state.
		firstTimeOpened = !SceneState.hasKey("FIRST_TIME_OPENED");
		if(firstTimeOpened)
		{
			firstTimeOpened = false;
			SceneState.AddObject("FIRST_TIME_OPENED", firstTimeOpened.ToString());
			// For example, holding the unlit blowtorch, the matchbox and the leash on first open
			// qualifies.
			if(IsAlwaysBePrepared())
			{
				AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.ALWAYS_BE_PREPARED);
			}
		}

		SetState(GetStartState());

		// Opening the box while it is still closed shows one of the newspaper lines.
		if (currentState == State.Lock || currentState == State.Rattling)
        {
		    DisplayMessage(GetRandomString(paperMessages));
		}
	}

	/// <summary>
	/// True when the leash is held together with either the lit blowtorch or both the unlit
	/// blowtorch and the matchbox.
	/// </summary>
	private bool IsAlwaysBePrepared()
	{
		return ((InventoryManager.Instance.inventoryState.HasItem("in_blowtorch") && 
				 InventoryManager.Instance.inventoryState.HasItem("in_matchbox")) || 
				InventoryManager.Instance.inventoryState.HasItem("in_blowtorchLit")) &&
		       InventoryManager.Instance.inventoryState.HasItem("in_leash");
	}

	/// <summary>
	/// Refuses to close while cutting, so the cutting coroutine can reach its SetState(Open).
	/// </summary>
	protected override bool CanClose() {
		if (currentState == State.Cutting) {
			return false;
		}

		return base.CanClose();
	}

	/// <summary>
	/// Falls back to Lock when nothing is saved; otherwise parses the enum name written by Save.
	/// </summary>
	State GetStartState() {
		State startState = State.Lock;

		if (SceneState.hasKey(BEACH_NEWSBOX_STATE)) {
			startState = SceneState.getValueAsEnum<State>(BEACH_NEWSBOX_STATE);
		}

		return startState;
	}

	/// <summary>
	/// Saves right after starting the coroutine, so Rattling or Cutting is stored while its wait
	/// runs and is overwritten when that coroutine calls SetState again.
	/// </summary>
	void SetState(State newState) {
		currentState = newState;

		switch (currentState) {
		case State.Lock:
			StartCoroutine(OnSetSceneLock());
			break;

		case State.Rattling:
			StartCoroutine(OnSetSceneRattling());
			break;
	
		case State.Cutting:
			StartCoroutine(OnSetSceneCutting());
			break;

		case State.Open:
			StartCoroutine(OnSetSceneOpen());
			break;

		case State.Leashed:
			StartCoroutine(OnSetSceneLeashed());
			break;

		case State.Taken:
			StartCoroutine(OnSetSceneTaken());
			break;
		default:
			Debug.LogError(string.Format("No case found state = {0}", currentState));
			break;
		
		}

		Save();
	}



	/// <summary>
	/// Lock shows only the closed door and, if not yet collected, the coin.
	/// </summary>
	IEnumerator OnSetSceneLock() {
		closedDoor.SetActiveRecursively(true);
		openedDoor.SetActiveRecursively(false);
		cutDoorHandle.SetActiveRecursively(false);
		collectiblePug.gameObject.SetActiveRecursively(false);
		pug.SetActiveRecursively(false);
		blowTorch.SetActiveRecursively(false);
		cutLine.SetActiveRecursively(false);

		if (coin != null) {
			coin.SetActiveRecursively(!hasTakenCoin);
		}
		yield return null;
	}



	/// <summary>
	/// Shows a locked line, plays the rattle with the door animation stretched to the sound's
	/// length, then falls back to Lock.
	/// </summary>
	IEnumerator OnSetSceneRattling() {
		closedDoor.SetActiveRecursively(true);
		openedDoor.SetActiveRecursively(false);
		cutDoorHandle.SetActiveRecursively(false);
		collectiblePug.gameObject.SetActiveRecursively(false);
		pug.SetActiveRecursively(false);
		blowTorch.SetActiveRecursively(false);
		cutLine.SetActiveRecursively(false);

		if (coin != null) {
			coin.SetActiveRecursively(!hasTakenCoin);
		}

		DisplayMessage(GetRandomString(lockedMessages));

		PlayAnimation(closedDoor.animation, newsBoxRattleSound.length);
		PlayAudio(newsBoxRattleSound);

		yield return new WaitForSeconds(newsBoxRattleSound.length);

		SetState(State.Lock);
	}



	/// <summary>
	/// Shows the torch and cut line and runs both animations over the cut sound's length. It then
	/// hides the torch and moves to Open before playing the opening sound.
	/// </summary>
	IEnumerator OnSetSceneCutting() {
		closedDoor.SetActiveRecursively(true);
		openedDoor.SetActiveRecursively(false);
		cutDoorHandle.SetActiveRecursively(false);
		collectiblePug.gameObject.SetActiveRecursively(false);
		pug.SetActiveRecursively(false);
		blowTorch.SetActiveRecursively(true);
		cutLine.SetActiveRecursively(true);

		if (coin != null) {
			coin.SetActiveRecursively(!hasTakenCoin);
		}

		PlayAnimation(cutLine.animation, torchCutSound.length);
		PlayAnimation(blowTorch.animation, torchCutSound.length);
		PlayAudio(torchCutSound);

		yield return new WaitForSeconds(torchCutSound.length);

		blowTorch.SetActiveRecursively(false);
		SetState(State.Open);

		PlayAudio(newsBoxOpenSound);

		yield return null;
	}



	/// <summary>
	/// Open shows the open door, the cut handle and the loose pug that the leash can be used on.
	/// </summary>
	IEnumerator OnSetSceneOpen() {
		closedDoor.SetActiveRecursively(false);
		openedDoor.SetActiveRecursively(true);
		cutDoorHandle.SetActiveRecursively(true);
		collectiblePug.gameObject.SetActiveRecursively(false);
		pug.SetActiveRecursively(true);
		blowTorch.SetActiveRecursively(false);
		cutLine.SetActiveRecursively(false);

		if (coin != null) {
			coin.SetActiveRecursively(!hasTakenCoin);
		}

		yield return null;
	}



	/// <summary>
	/// Leashed swaps the loose pug for the collectible pug so it can be picked up.
	/// </summary>
	IEnumerator OnSetSceneLeashed() {
		closedDoor.SetActiveRecursively(false);
		openedDoor.SetActiveRecursively(true);
		cutDoorHandle.SetActiveRecursively(true);
		collectiblePug.gameObject.SetActiveRecursively(true);
		pug.SetActiveRecursively(false);
		blowTorch.SetActiveRecursively(false);
		cutLine.SetActiveRecursively(false);

		if (coin != null) {
			coin.SetActiveRecursively(!hasTakenCoin);
		}

		yield return null;
	}



	/// <summary>
	/// Taken hides both pug objects; the newspaper click in OnGUIButtonClicked works only in this
	/// state.
	/// </summary>
	IEnumerator OnSetSceneTaken() {
		closedDoor.SetActiveRecursively(false);
		openedDoor.SetActiveRecursively(true);
		cutDoorHandle.SetActiveRecursively(true);
		if (collectiblePug != null) {
			collectiblePug.gameObject.SetActiveRecursively(false);
		}
		pug.SetActiveRecursively(false);
		blowTorch.SetActiveRecursively(false);
		cutLine.SetActiveRecursively(false);

		if (coin != null) {
			coin.SetActiveRecursively(!hasTakenCoin);
		}

		yield return null;
	}



	/// <summary>
	/// Item-use handler: the lock collider starts cutting only from Lock, and the pug collider
	/// leashes only from Open; other states ignore these hits.
	/// </summary>
	void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit) {
		switch (currentState) {
		case State.Lock:
			if (magnifierHit.colliderName == LOCK_NAME) {
				SetState(State.Cutting);
			}
			break;

		case State.Open:
			if (magnifierHit.colliderName == pug.name) {
				SetState(State.Leashed);
            }
			break;
		}

		// The coin slot is checked outside the switch, so using an item on it runs the insert
		// sequence in every state.
		if (magnifierHit.colliderName == COIN_INSERT_NAME) {
			StartCoroutine(InsertCoin());
		}
	}


	/// <summary>
	/// Plays the insert animation and then the coin sound, waiting each one's length. The refusal
	/// line appears only if the box is still locked; logbook entry 27 unlocks either way and the
	/// inserting coin is then hidden.
	/// </summary>
	IEnumerator InsertCoin() {
		insertingCoin.animation.Play();

		yield return new WaitForSeconds(insertingCoin.animation.clip.length);

		PlayAudio(coinInsertSound);

		yield return new WaitForSeconds(coinInsertSound.length);

		if (currentState == State.Lock) {
			DisplayMessage(COIN_FAIL_MESSAGE);
		}

		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 27);

		insertingCoin.SetActiveRecursively(false);
	}



	/// <summary>
	/// Scales every state's speed so the animation lasts the given time; for example, a 2 s clip
	/// against a 4 s sound gives a speed of 2 / 4 = 0.5.
	/// </summary>
	void PlayAnimation(Animation animation, float time) {
		float speed = animation.clip.length / time;
		
		foreach (AnimationState state in animation) {
			state.speed = speed;
		}
		
		animation.Play();
	}

	/// <summary>
	/// Clicks without an item: in Lock, the door or lock rattles and the slot gives a quarter hint;
	/// in Open, the pug gives a leash hint.
	/// </summary>
	protected override void OnGUIButtonClicked(GUIButton buttonClicked) {
		base.OnGUIButtonClicked(buttonClicked);

		switch (currentState) {
		case State.Lock:
			if (buttonClicked.name == DOOR_NAME || buttonClicked.name == LOCK_NAME) {
				SetState(State.Rattling);
			} else if (buttonClicked.name == COIN_INSERT_NAME) {
				DisplayMessage(GetRandomString(topMessages));
			} 
			break;
		case State.Open:
			if (buttonClicked.name == pug.name) {
				DisplayMessage(GetRandomString(pugMessages));
			} 
			break;

		case State.Taken:
			// Waits until no collected object is still flying before showing the paper.
			if (buttonClicked.name == PAPER_NAME && !SceneObject.AreThereFlyingObjects()) {
				ShowNewspaper();
			} 
			break;
		}
	}



	void DisplayMessage(string message) {
		HUD.Instance.DisplayPopupText(message);
	}



	/// <summary>
	/// Shows the paper in the parent scene, closes this vignette and unlocks newspaper logbook
	/// entry 2.
	/// </summary>
	void ShowNewspaper() {
		DisplayMessage(GetRandomString(paperMessages));
		((beach_Landing)ParentScene).ShowNewsPaper();

		Close();
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Newspaper, 2);
	}



	/// <summary>
	/// A landing collectible pug in Leashed finishes the box and awards the achievement. A landing
	/// coin only sets and saves the flag and keeps the current state.
	/// </summary>
	void OnFlyFinished(GameObject collectedItem) {
		if (currentState == State.Leashed && collectedItem == collectiblePug.gameObject) {
			SetState(State.Taken);
			AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.HE_REALLY_GOT_INTO_THE_NEWSPAPER);
		} else if ((coin != null) && (collectedItem == coin)) {
			hasTakenCoin = true;
			Save();
		}
	}



	/// <summary>
	/// Writes both keys on every call; GetStartState and OnVignetteLoaded read them back.
	/// </summary>
	void Save() {
		SceneState.AddObject(BEACH_NEWSBOX_STATE, currentState.ToString());
		SceneState.AddObject(BEACH_NEWSBOX_COIN_STATE, BoolAsString(hasTakenCoin));
	}


	
	/// <summary>
	/// Plays the clip as a one-shot at the world origin.
	/// </summary>
	void PlayAudio(AudioClip clip) {
		AudioSource.PlayClipAtPoint(clip, Vector3.zero);
	}


	private static string BoolAsString(bool b) {
		return b ? "t" : "f";
	}


	/// <summary>
	/// Only a leading 't' reads as true, so "t" gives true while "f" or an empty string gives
	/// false.
	/// </summary>
	private static bool StringAsBool(string s) {
		return (s.Length > 0 && s[0] == 't');
	}


	/// <summary>
	/// Random.Range with int arguments excludes its upper bound, so the index runs from 0 to Length
	/// - 1.
	/// </summary>
	private static string GetRandomString(string[] strings) {
		int index = Random.Range(0, strings.Length);
		return strings[index];
	}
}
