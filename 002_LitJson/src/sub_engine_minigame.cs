/*
 * Runs an engine-assembly puzzle in which pieces go onto named mounts, and a red switch, a
 * transmission arm and a lever decide whether the assembly passes. OnSceneLoaded collects the
 * mounts and the device's piece list into two dictionaries, restores saved state through Load,
 * then refreshes the green light. Mount presses and magnifier hits end with CheckLight and Save,
 * which write the arm, the switch and each mount's piece name into SceneState. Pulling the lever
 * starts the CheckAnswer coroutine, which either completes the minigame and returns to the engine
 * room or puts the wrong pieces back into inventory. Hints first remove wrong pieces, then fill
 * mounts in hintPieceOrder, then turn the switch on, and finally pull the lever.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic ;

public class sub_engine_minigame : SceneRoot {
	#region member variables
	/// <summary>
	/// Each mask is made active, with its children, when the scene loads.
	/// </summary>
	public List<GameObject> masks = new List<GameObject>();
	/// <summary>
	/// SceneState keys whose values are bool strings, which Load reads back with bool.Parse.
	/// </summary>
	private const string TRANNY_ARM_STATE = "TRANNY_ARM_STATE";
	private const string RED_SWITCH_STATE = "RED_SWITCH_STATE";
	public GameObject engineLever;
	public GameObject greenLight;
	public Animation powerArrow;
	public Animation gaugeArrowSuccess;

	/// <summary>
	/// Only one of these two lists fills piecesInInventory, chosen by Bootloader.IsTablet.
	/// </summary>
	public List<EnginePiece> piecesPhone = new List<EnginePiece>();
	public List<EnginePiece> piecesTablet = new List<EnginePiece>();

	/// <summary>
	/// Mount names in the order hints fill them; each name must be a key in mounts, or the indexer
	/// throws.
	/// </summary>
	public List<string> hintPieceOrder = new List<string>();

	public GameObject sparkParticle;
	public Animation leverPulse;
	public Animation redSwitchPulse;
	public Animation trannyArmOpenPulse;
	public Animation trannyArmClosedPulse;
	
	public AudioClip fuseInPlace;
	public AudioClip barInPlace;
	public AudioClip femalePartInPlace;
	public AudioClip malePartInPlace;
	public AudioClip beltInPlace;
	public AudioClip turningWheelInPlace;
	public AudioClip wheelInPlace;
	public AudioClip gaugeInPlace;
	public AudioClip trannyInPlace;

	public AudioClip leverCorrect;
	public AudioClip leverWrong;
	public AudioClip leverNotComplete;
	
	private AnimationClip powerArrowSuccess;
	private AnimationClip powerArrowFail;
	
	private RedSwitch redSwitch;
	private TrannyArm trannyArm;
	private BigWheel bigWheel;

	/// <summary>
	/// True only during the cheat auto-complete loop, so that hints used there do not call DecHint.
	/// </summary>
	private bool dontChargeForHints;
	
	public Animation gaugeLightAnimation;
	
	/// <summary>
	/// Set on a successful answer; after that LeverButtonPressed ignores further pulls.
	/// </summary>
	private bool isDone = false;
	/// <summary>
	/// Marks that the gauge light fade has already played, so a reload shows its last frame instead
	/// of playing it again.
	/// </summary>
	string PLAYED_GAUGE_FADE = "PLAYED_GAUGE_FADE";
	
	/// <summary>
	/// Index into hintPieceOrder of the last mount a hint filled, or -1 before any hint.
	/// </summary>
	private int currentHintPiece = -1;

	/// <summary>
	/// Keyed by mount GameObject name; the code indexes batteryMount, middlePoleMount, gaugeMount,
	/// transmissionMount and smallWheelMount directly, so each must exist.
	/// </summary>
	private Dictionary<string, EngineMount> mounts = new Dictionary<string, EngineMount>();
	/// <summary>
	/// Keyed by pieceName; a piece is added back here when it returns through PutBackPiece or
	/// OnFlyFinished.
	/// </summary>
	private Dictionary<string, EnginePiece> piecesInInventory = new Dictionary<string, EnginePiece>();
	#endregion
	
	#region properties
	public Dictionary<string, EngineMount> Mounts {
		get { return mounts; }
	}
	public Dictionary<string, EnginePiece> PiecesInInventory {
		get { return piecesInInventory; }
	}
	public TrannyArm TrannyArm {
		get { return trannyArm; }
	}
	public RedSwitch RedSwitch {
		get { return redSwitch; }
	}
	#endregion
	
	#region MonoBehaviour functions
	/// <summary>
	/// The lengths of these clips set the waits in CheckAnswer.
	/// </summary>
	protected void Start() {
		powerArrowSuccess = powerArrow.GetClip("powerArrowSuccess");
		powerArrowFail = powerArrow.GetClip("powerArrowFail");
	}

	/// <summary>
	/// Mounts and inventory must be filled before Load, because Load looks up saved piece names in
	/// piecesInInventory. The arm lock check runs after Load so that it sees the restored state.
	/// </summary>
	protected override void OnSceneLoaded() {
		base.OnSceneLoaded ();
		
		HUD.Instance.LoadEngineGameHUD();
		HUD.Instance.EnableLookCloserButton();
		
		SceneManager.CumulativeStats.LoadEnginePuzzleErrors();
		MiniGame.Start(SceneManager.Instance.currentScene.ToString());
		
		redSwitch = FindObjectOfType(typeof(RedSwitch)) as RedSwitch;
		trannyArm = FindObjectOfType(typeof(TrannyArm)) as TrannyArm;
		bigWheel = FindObjectOfType(typeof(BigWheel)) as BigWheel;
		
		foreach(EngineMount mount in FindObjectsOfType(typeof(EngineMount)) as EngineMount[]) {
			ComplexGuiUtilities.SetChildrenActiveState(mount.gameObject, false, true);
			mounts[mount.name] = mount;
		}
		
		foreach(GameObject mask in masks) {
			ComplexGuiUtilities.SetActiveRecursively(mask, true);
		}
		
		// If two pieces share a pieceName, the later one in the list replaces the earlier one.
		if(Bootloader.Instance.IsTablet()){
			foreach(EnginePiece piece in piecesTablet) {
				piecesInInventory[piece.pieceName] = piece;
			}
		}
		else {
			foreach(EnginePiece piece in piecesPhone) {
				piecesInInventory[piece.pieceName] = piece;
			}
		}
		
		Load();
		// A restored middle pole with a closed arm locks the arm, the same state that placing the
		// LPole through the magnifier produces.
		if(mounts["middlePoleMount"].HasCorrectPiece && !trannyArm.Open) {
			trannyArm.locked = true;
		}

		CheckLight();
		
		if(this.SceneState.hasKey(PLAYED_GAUGE_FADE)){
			ComplexGuiUtilities.SetActiveRecursively(gaugeLightAnimation.gameObject, true);
			// Sampling at the clip's length shows its final frame without playing it.
			gaugeLightAnimation.gameObject.SampleAnimation(gaugeLightAnimation.clip, gaugeLightAnimation.clip.length);
		}
		
		if(CheatSystem.Instance.AutoCompletePuzzles) {
			dontChargeForHints = true;
			// UseHint is called ten times; dontChargeForHints only suppresses DecHint inside
			// OnHintUsed.
			for(int i = 0; i < 10; i++){
				UseHint();
			}
			dontChargeForHints = false;
		}
	}
	
	public override void OnSceneFadeInComplete(){
		base.OnSceneFadeInComplete();
		OnLookCloser();
		
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 14); 
	}
	#endregion
	
	#region functions
	/// <summary>
	/// Pressing a mount returns its piece to inventory unless the piece is correct; the middle pole
	/// can also be taken out while CanMiddlePoleBeRemoved holds. The battery mount is never emptied
	/// by a press.
	/// </summary>
	private void OnGUIButtonPressed(GUIButton b) {
		if(b.name == "leverMount") {
			LeverButtonPressed();
		}

		if(mounts.ContainsKey(b.name) && b.name != "batteryMount") {
			if(mounts[b.name].HasCorrectPiece == false ||
			   (b.name == "middlePoleMount" && CanMiddlePoleBeRemoved())) {
				mounts[b.name].PutBackPiece();
				if(mounts[b.name].CurrentInventoryPiece != null) {
					piecesInInventory[mounts[b.name].CurrentInventoryPiece.pieceName] = mounts[b.name].CurrentInventoryPiece;
				}
				// Taking out the pole unlocks the arm and then opens it.
				if(b.name == "middlePoleMount") {
					trannyArm.locked = false;
					OpenTrannyArm();
				}
			}
		}
		
		CheckLight();
		Save();
	}
	
	void LeverButtonPressed() {
		Animation componentAnimation = engineLever.GetComponentInChildren<Animation>();
		
		// Pulls are ignored while the lever animation plays or once the puzzle is done. Without
		// the correct battery the check never runs and only the wrong sound plays.
		if(componentAnimation.isPlaying == false && isDone == false) {
			componentAnimation.Play();
			if(mounts["batteryMount"].HasCorrectPiece) {
				if(mounts["middlePoleMount"].HasCorrectPiece == false && trannyArm.Open == false) {
					OpenTrannyArm();
				}
				if(mounts["gaugeMount"].HasCorrectPiece) {
					mounts["gaugeMount"].CurrentPiece.locked = true;
					// The gauge fade plays once per saved scene state, guarded by its key.
					if(this.SceneState.hasKey(PLAYED_GAUGE_FADE) == false) {
						ComplexGuiUtilities.SetActiveRecursively(gaugeLightAnimation.gameObject, true);
						gaugeLightAnimation.Play();
						this.SceneState.AddObject(PLAYED_GAUGE_FADE, "t");
					}
				}
				StartCoroutine(CheckAnswer());
			}
			else {
				AudioSource.PlayClipAtPoint(leverWrong, Vector3.zero);
			}
		}
	}
	
	void OnFlyFinished(GameObject flyObject) {
		EnginePiece piece = flyObject.GetComponent<EnginePiece>();
		if(piece) {
			piecesInInventory[piece.pieceName] = piece;
		}
	}

	void OnLookCloser() {
		leverPulse.Play();
		if(redSwitch.IsOn == false) {
			redSwitchPulse.Play();
		}
		if(trannyArm.Open) {
			trannyArmOpenPulse.Play();
		}
		else {
			trannyArmClosedPulse.Play();
		}
	}

	void CheckLight() {
		bool versComp = true;
		foreach(EngineMount mount in mounts.Values) {
			if(mount.HasCorrectPiece == false) {
				versComp = false;
				break;
			}
		}
		
		// The light needs every mount correct, the switch on and the arm locked. CheckAnswer
		// instead tests that the arm is not open and not in the wrong state.
		greenLight.active = versComp && redSwitch.IsOn && trannyArm.locked;
	}
	
	IEnumerator CheckAnswer() {
		// The GUI stays disabled for the whole animation and is enabled again at the end of both
		// branches.
		GUIController.Instance.IsActive = false;

		bool success = true;
	
		foreach(EngineMount mount in mounts.Values) {
			if(mount.HasCorrectPiece == false) {
				success = false;
				break;
			}
		}
		
		if (success && redSwitch.IsOn && !trannyArm.Open && !trannyArm.inWrongState)
		{
			isDone = true;
			AudioSource.PlayClipAtPoint(leverCorrect, Vector3.zero);
			OnCompleteScene();
			AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.ENGINE_INTERRUPTED);
			
			// The error count is loaded in OnSceneLoaded; a count of zero earns the extra
			// achievement.
			if(SceneManager.CumulativeStats.numberOfEnginePuzzleErrors == 0) {
				AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.MECHANICAL_GENIUS);
			}
			
			powerArrow.Play("powerArrowSuccess");
			mounts["smallWheelMount"].SendMessage("OnSuccess");
			gaugeArrowSuccess.Play();
			bigWheel.SendMessage("OnSuccess", SendMessageOptions.DontRequireReceiver);

			// The scene waits for the success arrow clip to finish, then marks the minigame
			// complete and starts the 3-second return.
			yield return new WaitForSeconds(powerArrowSuccess.length);
			MiniGame.Complete(SceneManager.Instance.currentScene.ToString());
			StartCoroutine(GoBack());
		}
		else {
			HUD.Instance.DisplayPopupText("Hmm, that combination didn't seem to work.");

			// If the transmission is wrong, the "wrong" sound plays; otherwise the "not complete"
			// sound plays.
			if(!mounts["transmissionMount"].HasCorrectPiece) {
				AudioSource.PlayClipAtPoint(leverWrong, Vector3.zero);
			}
			else {
				AudioSource.PlayClipAtPoint(leverNotComplete, Vector3.zero);
			}
			
			powerArrow.Play("powerArrowFail");
			// Applies the same removal rule as a mount press: wrong installed pieces, plus the
			// middle pole when it is removable.
			foreach(EngineMount mount in mounts.Values) {
				if((mount.HasCorrectPiece == false && mount.PieceInstalled == true) ||
				   (mount.name == "middlePoleMount" && mount.PieceInstalled == true && CanMiddlePoleBeRemoved())) {
					mount.PutBackPiece();
					piecesInInventory[mount.CurrentInventoryPiece.pieceName] = mount.CurrentInventoryPiece;
				}
			}
			
			// The wheels play their fail animation only when the small wheel is correct.
			if(mounts["smallWheelMount"].HasCorrectPiece) {
				mounts["smallWheelMount"].SendMessage("OnFail");
				bigWheel.SendMessage("OnFail", SendMessageOptions.DontRequireReceiver);
			}
			yield return new WaitForSeconds(powerArrowFail.length);
		}
		
		GUIController.Instance.IsActive = true;
	}

	void OpenTrannyArm() {
		if(trannyArm.Open == false) {
			trannyArm.SendMessage("SetOff", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// The pole is held in only when the arm is closed and the transmission is correct; for
	/// example, an open arm always lets it out.
	/// </summary>
	bool CanMiddlePoleBeRemoved() {
		return (trannyArm.Open || mounts["transmissionMount"].HasCorrectPiece == false);
	}

	IEnumerator GoBack() {
		yield return new WaitForSeconds(3.0f);
		SceneManager.Instance.OnLoadScene(Scene.sub_EngineRoom);
	}
	
	/// <summary>
	/// Empty mounts are saved as "EMPTY", so Load can tell an empty mount from a missing key.
	/// </summary>
	public void Save() {
		SceneState.AddObject(TRANNY_ARM_STATE, trannyArm.Open.ToString());
		SceneState.AddObject(RED_SWITCH_STATE, redSwitch.IsOn.ToString());
		
		foreach(EngineMount mount in mounts.Values) {
			if(mount.PieceInstalled) {
				SceneState.AddObject(mount.name, mount.CurrentPiece.pieceName);
			}
			else {
				SceneState.AddObject(mount.name, "EMPTY");
			}
		}
	}
	
	/// <summary>
	/// The mount loop stops at the first mount without a key. Save writes every mount together, so
	/// a missing key means nothing was saved. Each saved name must be a key in piecesInInventory.
	/// </summary>
	void Load() {
		if(SceneState.hasKey(TRANNY_ARM_STATE)) {
			trannyArm.Open = bool.Parse(SceneState.getValue(TRANNY_ARM_STATE));
		}
		
		if(SceneState.hasKey(RED_SWITCH_STATE)) {
			redSwitch.IsOn = bool.Parse(SceneState.getValue(RED_SWITCH_STATE));
		}
		
		foreach(EngineMount mount in mounts.Values) {
			if(SceneState.hasKey(mount.name)) {
				string saveString = SceneState.getValue(mount.name);
				if(saveString != "EMPTY") {
					mount.PlacePiece(piecesInInventory[saveString], true);
					ComplexGuiUtilities.SetChildrenActiveState(piecesInInventory[mount.CurrentPiece.pieceName].gameObject, false, true);
				}
			}
			else {
				break;
			}
		}
	}
	
	/// <summary>
	/// Plays a placement sound for each piece, and the battery also spawns sparks under its mount.
	/// Belt and wheel match by GameObject name alone; the other pieces need the item and the
	/// mount's current piece to share a pieceName.
	/// </summary>
	void OnEnginePieceMagnifierHit(EnginePieceMagnifier.EnginePieceMagnifierHit magnifierHit) {
		if(magnifierHit.item.name == "in_battery" && magnifierHit.mount.name == "batteryMount") {
			GameObject sparkParticleInstance = (GameObject)Instantiate(sparkParticle);
			sparkParticleInstance.transform.parent = magnifierHit.mount.transform;
			sparkParticleInstance.transform.localPosition = Vector3.zero;
			AudioSource.PlayClipAtPoint(fuseInPlace, Vector3.zero);
		}
		else if(magnifierHit.item.name == "in_belt") {
			AudioSource.PlayClipAtPoint(beltInPlace, Vector3.zero);;
		}
		else if(magnifierHit.item.name == "in_wheel") {
			AudioSource.PlayClipAtPoint(wheelInPlace, Vector3.zero);;
		}
		else if(magnifierHit.item.pieceName == "turningWheel" && magnifierHit.mount.CurrentPiece.pieceName == "turningWheel") {
			AudioSource.PlayClipAtPoint(turningWheelInPlace, Vector3.zero);
		}
		else if(magnifierHit.item.pieceName == "LPole" && magnifierHit.mount.CurrentPiece.pieceName == "LPole") {
			// Seating the LPole locks the transmission arm, which CheckLight requires.
			trannyArm.locked = true;
			AudioSource.PlayClipAtPoint(barInPlace, Vector3.zero);
		}	
		else if(magnifierHit.item.pieceName == "femalePart" && magnifierHit.mount.CurrentPiece.pieceName == "femalePart") {
			AudioSource.PlayClipAtPoint(femalePartInPlace, Vector3.zero);
		}	
		else if(magnifierHit.item.pieceName == "malePart" && magnifierHit.mount.CurrentPiece.pieceName == "malePart") {
			AudioSource.PlayClipAtPoint(malePartInPlace, Vector3.zero);
		}
		else if(magnifierHit.item.pieceName == "gauge" && magnifierHit.mount.CurrentPiece.pieceName == "gauge") {
			AudioSource.PlayClipAtPoint(gaugeInPlace, Vector3.zero);
		}
		else if(magnifierHit.item.pieceName == "tranny" && magnifierHit.mount.CurrentPiece.pieceName == "tranny") {
			AudioSource.PlayClipAtPoint(trannyInPlace, Vector3.zero);
		}
		
		CheckLight();
		Save();
	}
	
	protected override bool HasHints(){
		return true;	
	}
	
	/// <summary>
	/// Wrong installed pieces are removed first, with no DecHint call. Otherwise the first mount in
	/// hintPieceOrder without its correct piece is filled. If there is none, or its index equals
	/// the last hinted index, the switch is turned on, or the lever is pulled once the switch is
	/// on.
	/// </summary>
	protected override bool OnHintUsed(){
		bool ret = false;
		bool gotIncorrect = true;
		foreach(EngineMount mount in mounts.Values) {
			if(((mount.HasCorrectPiece == false && mount.PieceInstalled == true) ||
			   (mount.name == "middlePoleMount" && mount.PieceInstalled == true && CanMiddlePoleBeRemoved()))) {
				mount.PutBackPiece();
				Debug.Log("mount.CurrentPiece.pieceName = " + mount.CurrentPiece.pieceName);		
				piecesInInventory[mount.CurrentInventoryPiece.pieceName] = mount.CurrentInventoryPiece;	
				gotIncorrect = false;
				ret = true;
				
			}	
		}
		
		if(gotIncorrect == true) {
			bool setSwitch = true;
			bool performedStep = false;
			int oldCurrentHintPiece = currentHintPiece;
			foreach(string pieceName in hintPieceOrder) {
				if(mounts[pieceName].HasCorrectPiece == false) {
					int index = hintPieceOrder.IndexOf(pieceName);
					if(index != oldCurrentHintPiece) {
						// This returns false when the entry is null; a missing key throws instead.
						if(piecesInInventory[mounts[hintPieceOrder[index]].correctEnginePiece] == null) {
							return false;
						}
						// For example, with order [A, B], A correct and B empty, the index changes
						// from -1 to 1 and B receives its correct piece, locked in place.
						currentHintPiece = index;
						performedStep = true;
					}
					break;
				}
			}
			
			EngineMount mount = null;
			if(currentHintPiece >= 0 && currentHintPiece < hintPieceOrder.Count){
				mount = mounts[hintPieceOrder[currentHintPiece]];
			}
			
			if(mount != null && performedStep) {
				ret = true;
				if(!dontChargeForHints)
				{
					HUD.Instance.DecHint();
				}
				
				// An open arm is closed and locked before the pole is placed.
				if(mount.correctEnginePiece == "LPole" && TrannyArm.Open) {
					TrannyArm.Open = false;
					TrannyArm.locked = true;
				}
				
				mount.PlacePiece(piecesInInventory[mount.correctEnginePiece], false);
				mount.CurrentPiece.locked = true;
				ComplexGuiUtilities.SetActiveRecursively(piecesInInventory[mount.correctEnginePiece].gameObject, false);
			}
			else if(RedSwitch.IsOn == false) {
				ret = true;
				if(!dontChargeForHints)
				{
					HUD.Instance.DecHint();
				}
				
				foreach(EngineMount m in mounts.Values) {
					if(m.HasCorrectPiece == false) {
						setSwitch = false;
						break;
					}
				}
				// The switch turns on only when every mount is already correct.
				if(setSwitch) {
					RedSwitch.IsOn = true;
				}
			}
			else if(RedSwitch.IsOn == true) {
				LeverButtonPressed();
				if(!dontChargeForHints){
					HUD.Instance.DecHint();
				}
				CheckLight();
				Save();
			}
		}
		
		CheckLight();
		return ret;
	}
	#endregion
}
