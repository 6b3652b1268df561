/*
 * Runs a constellation dial puzzle over four steps. Six wheels, each driven by a WheelButton, must
 * be turned to per-step target positions. When every required wheel matches, the step's
 * constellation animation plays and the next step is set up with freshly randomised wheels.
 * OnSceneLoaded builds star and peg tables keyed by step and wheel, then restores saved state
 * through Deserialize. CheckAnswer is the shared check that WheelButton also calls after a drag.
 * After the last step, a crank item must be placed and the knob turned far enough to open the
 * door, with progress written to SceneState by Serialize after each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConstellationPuzzle : SceneRoot {

    /// <summary>
    /// Number of puzzle steps, one per shape; it is also the index in stepAnimations of the crank
    /// animation, so that list needs at least five entries.
    /// </summary>
    private const int MAX_WHEEL_STEPS = 4;
    /// <summary>
    /// Knob division the player must reach before the following knob event counts as a full crank
    /// turn.
    /// </summary>
    private int TURN_DIVISION_NEEDED_TO_OPEN_DOOR = 3;

    private const float GIDEO_DIALOG_FADE_TIME = 5f;
    private string GIDEON_GREETING = "Hello! I've been expecting you, however you'll have to let yourself in. I --";
    private float GIDEON_GREETING_DELAY = 10f;

    /// <summary>
    /// One inspector string per step, holding comma-separated targets in wheel order; a target of 0
    /// means that step ignores the wheel, and any other target v is met when that wheel's
    /// CurrentRotation is v - 1.
    /// </summary>
    public List<string> correctRotations = new List<string>();
    public AudioClip ringRotate;
    public AudioClip gideonVoice;
    public List<Collider> textCollidersToRemove = new List<Collider>();

    /// <summary>
    /// Entries 0 to 3 are the per-step constellation animations; entry 4 is the crank animation
    /// used by PlayCrankAnimation and IsPlayingCrankAnimation.
    /// </summary>
    public List<Animation> stepAnimations = new List<Animation>();

    public GameObject navArrow;
    public GameObject openDoor;
    public GameObject knob;

    public bool puzzleCompleted;
    private bool intercomUsed;
    private bool crankPlaced;

    /// <summary>
    /// Index of the step being solved; reaching MAX_WHEEL_STEPS means every constellation is done
    /// and only the crank remains.
    /// </summary>
    public int currentWheelStep = 0;

    private int numberOfRockNudges = 0;
    private Animation rock;
    private Animation intercomString;
    private Renderer intercomBulb;

    private List<GameObject> wheels = new List<GameObject>();
    /// <summary>
    /// Pegs on each wheel, keyed by wheel index then step; SetWheelPegs treats the parent of the
    /// first peg in each list as the group to show or hide.
    /// </summary>
    private Dictionary<int, Dictionary<int, List<GameObject>>> wheelPegs = new Dictionary<int, Dictionary<int, List<GameObject>>>();
    /// <summary>
    /// Same layout as wheelPegs, but for the peg copies under each WheelButton's pegParent.
    /// </summary>
    private Dictionary<int, Dictionary<int, List<GameObject>>> wheelButtonPegs = new Dictionary<int, Dictionary<int, List<GameObject>>>();
    /// <summary>
    /// Sorted by object name in InitializeWheelButtons so that entry i lines up with wheels[i].
    /// </summary>
    private List<WheelButton> wheelButtons;
    /// <summary>
    /// Parsed form of correctRotations, read by CheckAnswer, OnHintUsed and the live star preview
    /// in WheelButton.
    /// </summary>
    public Dictionary<int, List<string>> correctRotationsDictionary = new Dictionary<int, List<string>>();

    private GUIKnobControl knobControl;
    /// <summary>
    /// Set once the knob reaches TURN_DIVISION_NEEDED_TO_OPEN_DOOR; the next knob event consumes it
    /// and triggers the crank action.
    /// </summary>
    private bool wasTurnedFarEnough = false;

    public List<GameObject> starRoots;
    /// <summary>
    /// Star components keyed by step then wheel, filled by InitializeStars.
    /// </summary>
    public Dictionary<int, Dictionary<int, List<Star>>> starPatterns = new Dictionary<int, Dictionary<int, List<Star>>>();

    public List<ParticleSystem> particleEffects;

    /// <summary>
    /// Cleared by OnHintUsed and for the length of DisplayAnswer; DisplayAnswer sets it back once
    /// the next step is ready.
    /// </summary>
    private bool canUseHint = true;

    /// <summary>
    /// Splits each step's string at commas, so a string such as "3,0,5,1,0,2" becomes the list 3,
    /// 0, 5, 1, 0, 2 under that step's index.
    /// </summary>
    void Awake() {
        for(int i = 0; i < correctRotations.Count; i++) {
            string[] answers = correctRotations[i].Split(',');
            correctRotationsDictionary[i] = new List<string>();
            for(int j = 0; j < answers.Length; j++) {
                correctRotationsDictionary[i].Add(answers[j]);
            }
        }
    }
    
    /// <summary>
    /// Order matters here: buttons must be sorted before InitializeWheelPegs pairs them with
    /// wheels, the star and peg tables must exist before SetStarPattern and SetWheelPegs, and rock
    /// and intercomBulb must be found before Deserialize uses them.
    /// </summary>
    protected override void OnSceneLoaded() {
       
        base.OnSceneLoaded();
        foreach (Animation anim in stepAnimations)
        {
            // Pose each step animation at its first frame; Deserialize later moves solved ones to
            // their last frame.
            anim.gameObject.SampleAnimation(anim.clip, 0f); 
        }
        
        MiniGame.Start(SceneManager.Instance.currentScene.ToString());
        InitializeStars();
        InitializeWheelButtons();
        InitializeWheels();
        InitializeWheelPegs();
        SetStarPattern();
        // Wheels start at random positions; Deserialize overwrites them with saved rotations where
        // keys exist.
        ResetWheels();
        SetWheelPegs();
        CheckAnswer();

        rock = GameObject.Find("upper_stone").animation;
        intercomString = GameObject.Find("intercom_string").animation;
        intercomBulb = GameObject.Find("bulb").renderer;
        Deserialize();
        
        // Door and navigation arrow stay hidden until the puzzle is completed, including after a
        // reload.
        ComplexGuiUtilities.SetActiveRecursively(this.openDoor, this.puzzleCompleted);
        ComplexGuiUtilities.SetActiveRecursively(this.navArrow, this.puzzleCompleted);
        StartCoroutine(initializeKnob());
    }
    /// <summary>
    /// Yields one frame, then fetches the GUIKnobControl from knob and resets it to division 0;
    /// knobControl stays null until this has run.
    /// </summary>
    public IEnumerator initializeKnob(){
        yield return null;
        knobControl = knob.GetComponent<GUIKnobControl>();
        knobControl.setToDivision(0);
    }

    public override void OnSceneFadeInComplete() {
        base.OnSceneFadeInComplete();
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterThree.Entry.EnterDoor);

        // Picks the gesture hint: dials while unsolved, crank once solved if the crank is placed,
        // and no transition otherwise.
        if (!this.puzzleCompleted) {
            GestureStacker.Transition(GestureType.House_Door_Dials);
        }
        else if (this.crankPlaced) {
            GestureStacker.Transition(GestureType.House_Door_Crank);
        }
    }

    /// <summary>
    /// Each shape root has one child per wheel, and each of those holds the Star objects that wheel
    /// lights, giving starPatterns[step][wheel]. The roots' children are then hidden so
    /// SetStarPattern can show only the current step.
    /// </summary>
    private void InitializeStars()
    {
        for (int i = 0; i < MAX_WHEEL_STEPS; i++)
            starPatterns[i] = new Dictionary<int, List<Star>>();

        Transform shape = null;

        for (int i = 0; i < MAX_WHEEL_STEPS; i++)
        {
            switch (i)
            {
                case 0://eye
                    shape = GameObject.Find("eyeStars").transform;
                    break;
                case 1://star
                    shape = GameObject.Find("starStars").transform;
                    break;
                case 2://heart
                    shape = GameObject.Find("heartStars").transform;
                    break;
                case 3://moon
                    shape = GameObject.Find("moonStars").transform;
                    break;
            }

            for (int j = 0; j < shape.childCount; j++)
            {
                starPatterns[i][j] = new List<Star>();
                foreach (Transform star in shape.GetChild(j))
                {
                    starPatterns[i][j].Add(star.GetComponent<Star>());
                }
            }

            if (shape.gameObject.active)
                ComplexGuiUtilities.SetChildrenActiveState(shape.gameObject, false, true);
        }
    }

    /// <summary>
    /// Collects every WheelButton in the scene, links each to its wheel and peg parent through
    /// FindWheels, then orders them by name so that Wheel_btn1 comes first and Wheel_btn6 last,
    /// matching the order of wheels.
    /// </summary>
    private void InitializeWheelButtons() {
        var prewheelbuttons = FindObjectsOfType(typeof(WheelButton)) as WheelButton[];

        List<WheelButton> wheelbuttons  = new List<WheelButton>();

        foreach (WheelButton wheelbutton in prewheelbuttons) {
            wheelbutton.FindWheels();
            wheelbuttons.Add(wheelbutton);
        }
        IEnumerable<WheelButton> query = from wheelbutton in wheelbuttons
            orderby wheelbutton.name
            select wheelbutton;
        wheelButtons = new List<WheelButton>(query);
    }

    /// <summary>
    /// Looks up Wheel1 to Wheel6 in order, giving six wheels at indices 0 to 5.
    /// </summary>
    private void InitializeWheels() {
        for(int i = 1; i <= 6; i++) {
            wheels.Add(GameObject.Find("Wheel" + i));
        }
    }

    /// <summary>
    /// For each wheel and each step, gathers the pegs under the wheel's shape-named child and under
    /// the paired button's pegParent, then hides the wheel's group; SetWheelPegs later shows the
    /// current step's groups.
    /// </summary>
    private void InitializeWheelPegs() {
        for(int i = 0; i < wheels.Count; i++) {
            GameObject wheel = wheels[i];
            WheelButton wheelButton = wheelButtons[i];
            wheelPegs[i] = new Dictionary<int, List<GameObject>>();
            wheelButtonPegs[i] = new Dictionary<int, List<GameObject>>();

            for(int j = 0; j < MAX_WHEEL_STEPS; j++) {
                wheelPegs[i][j] = new List<GameObject>();
                wheelButtonPegs[i][j] = new List<GameObject>();

                Transform shape = null;

                switch(j) {
                case 0://eye
                    shape = wheel.transform.Find("eyePegs");
                    break;
                case 1://star
                    shape = wheel.transform.Find("starPegs");
                    break;
                case 2://heart
                    shape = wheel.transform.Find("heartPegs");
                    break;
                case 3://moon
                    shape = wheel.transform.Find("moonPegs");
                    break;
                }

                foreach(Transform peg in shape) {
                    wheelPegs[i][j].Add(peg.gameObject);
                }

                Transform shape2 = null;

                switch(j) {
                case 0://eye
                    shape2 = wheelButton.pegParent.Find("eyePegs");
                    break;
                case 1://star
                    shape2 = wheelButton.pegParent.Find("starPegs");
                    break;
                case 2://heart
                    shape2 = wheelButton.pegParent.Find("heartPegs");
                    break;
                case 3://moon
                    shape2 = wheelButton.pegParent.Find("moonPegs");
                    break;
                }

                foreach(Transform peg in shape2) {
                    wheelButtonPegs[i][j].Add(peg.gameObject);
                }

                if(shape.gameObject.active)
                    shape.gameObject.SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// Routes presses by object name: wheel buttons start a drag, the stone is nudged, the door
    /// loads the atrium only once solved, and the intercom string works only once.
    /// </summary>
    public void OnGUIButtonPressed(GUIButton b) {
        if(b.name.Contains("Wheel_btn")) {
            WheelButton wheelButton = b.gameObject.GetComponent<WheelButton>();
            if(wheelButton) {
                // Camera scrolling stays off for the drag; _RotateToTouch turns it back on when
                // the mouse button is released.
                HUD.Instance.canScrollCamera = false;
                wheelButton.RotateToTouch();
            }
        } else if(b.name == "upper_stone") {
            StartCoroutine(NudgeRock());
        } else if(b.name == "open_door" && puzzleCompleted) {
            SceneManager.Instance.OnLoadScene(Scene.house_Atrium, false, true, true, Vignette.None, false, false);
        } else if(b.name == "intercom_string" && !intercomUsed) {
            intercomUsed = true;
            StartCoroutine(PullString());
        }
    }

    /// <summary>
    /// Acts only when the crank is placed and its animation is idle. For example, divisions 1 and 2
    /// do nothing and division 3 arms wasTurnedFarEnough. The next event ends the knob change, then
    /// either opens the door, when all steps are solved and the door is still shut, or plays the
    /// crank animation again.
    /// </summary>
    private void GUIKnobControlChanged(GUIKnobControl.GUIKnobEvent knobEvent) {
        if(this.crankPlaced && !IsPlayingCrankAnimation()) {           
            if(wasTurnedFarEnough) {
                //make sure the knob doesn't trigger this again
                wasTurnedFarEnough = false;
                knobControl.endKnobChange();
                if(!this.puzzleCompleted && this.currentWheelStep >= MAX_WHEEL_STEPS) {
                    StartCoroutine(OpenDoor());
                }
                else {                    
                    PlayCrankAnimation();                    
                }                
            }
            else {                
                wasTurnedFarEnough = knobEvent.newDivision >= TURN_DIVISION_NEEDED_TO_OPEN_DOOR;
            }
        }
    }    

    public void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHitInfo) {
        // Accepts the crank only when an item whose name contains in_crank hits crank_collider and
        // no crank is placed yet.
        if(magnifierHitInfo.item != null && magnifierHitInfo.item.name.Contains("in_crank") && magnifierHitInfo.colliderName == "crank_collider" && !this.crankPlaced) {
            this.crankPlaced = true;

            foreach(Collider col in this.textCollidersToRemove) {
                Destroy(col);
            }
            this.textCollidersToRemove.Clear();

            GameObject animatedCrank = GameObject.Find("ani_crank");
            if(animatedCrank)
            {
                animatedCrank.renderer.enabled = true;
                InventoryManager.Instance.RemoveItem("in_crank", true);
    
                Destroy(magnifierHitInfo.item.gameObject);
            }
            Serialize();

            GestureStacker.Transition(GestureType.House_Door_Crank);
        }
    }

    /// <summary>
    /// Saves and reports completion first, then waits for the animation at currentWheelStep, which
    /// is the crank animation when the step count is 4, before revealing the door. Serialize runs
    /// again at the end because puzzleCompleted and intercomUsed change after the first save.
    /// </summary>
    private IEnumerator OpenDoor() {

        PlayCrankAnimation();
        Serialize();
        AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.STARS_ALIGNED);
        MiniGame.Complete(SceneManager.Instance.currentScene.ToString());

        yield return new WaitForSeconds(this.stepAnimations[this.currentWheelStep].clip.length);
        ComplexGuiUtilities.SetActiveRecursively(this.openDoor, true);
        this.puzzleCompleted = true;

        if (this.currentWheelStep >= MAX_WHEEL_STEPS) {
            ComplexGuiUtilities.SetActiveRecursively(this.navArrow, true);
            this.navArrow.GetComponentInChildren<Animation>().Play();
        }
        // Reaching the door plays the greeting once if the intercom was never pulled.
        if (!this.intercomUsed) {
            this.intercomUsed = true;
            StartCoroutine(DisplayGideonDialog());
        }
        this.Serialize();
    }

    private void PlayCrankAnimation()
    {
        this.stepAnimations[MAX_WHEEL_STEPS].Play();
    }

    private bool IsPlayingCrankAnimation()
    {
        return this.stepAnimations[MAX_WHEEL_STEPS].isPlaying;
    }
    /// <summary>
    /// Input is off while the clip plays. The first two nudges wiggle the rock and the third drops
    /// it; later nudges play nothing and wait zero seconds, but the count is still saved.
    /// </summary>
    private IEnumerator NudgeRock() {
        GUIController.Instance.IsActive = false;
        numberOfRockNudges++;
        float waitTime = 0;
        if(numberOfRockNudges == 3) {
            rock.Play("rockFall_ani");
            waitTime = rock.GetClip("rockFall_ani").length;
        } else if(numberOfRockNudges < 3) {
            rock.Play("rockWiggle_ani");
            waitTime = rock.GetClip("rockWiggle_ani").length;
        }

        yield return new WaitForSeconds(waitTime);

        Serialize();
        GUIController.Instance.IsActive = true;
    }

    /// <summary>
    /// Compares each wheel with the current step's target: a target of 0 is skipped, a mismatch
    /// turns that wheel's stars off, and a match turns them on. For example, with target 4 a wheel
    /// at CurrentRotation 3 matches. Only when no wheel mismatches does DisplayAnswer start, and
    /// nothing happens once currentWheelStep reaches correctRotations.Count.
    /// </summary>
    public void CheckAnswer() {
        if(currentWheelStep < correctRotations.Count) {
            bool startAnimation = true;
            for(int i = 0; i < wheels.Count; i++) {
                int wheelRotation = int.Parse(correctRotationsDictionary[currentWheelStep][i]);
                if(wheelButtons[i].CurrentRotation + 1 != wheelRotation && wheelRotation != 0) {
                    startAnimation = false;
                    foreach(Star pos in starPatterns[currentWheelStep][i]) {
                        // Only Star components whose enabled flag is set are toggled.
                        if(pos.enabled) {
                            pos.Toggle(false);
                        }
                    }
                } else if(wheelRotation != 0) {
                    foreach(Star pos in starPatterns[currentWheelStep][i]) {
                        if(pos.enabled) {
                            pos.Toggle(true);
                        }
                    }
                }
            }
            if(startAnimation) {
                StartCoroutine(DisplayAnswer(currentWheelStep));
            }
        }
    }

    /// <summary>
    /// Plays the pull animation, then shows the greeting after the clip ends.
    /// </summary>
    private IEnumerator PullString() {
        intercomString.Play();
        yield return new WaitForSeconds(intercomString.clip.length);  
        StartCoroutine(DisplayGideonDialog());
    }

    /// <summary>
    /// Hides the intercom bulb, spawns the dialog popup with the greeting and voice, then saves
    /// after the fade time so intercomUsed is stored.
    /// </summary>
    private IEnumerator DisplayGideonDialog() {
        this.intercomBulb.gameObject.active = false;

        GameObject currentDialog = Instantiate(Resources.Load("Prefabs/Popup_dialogue")) as GameObject;

        CameraZoomer.Instance.Reset(3f);
        
        currentDialog.GetComponent<DialogPopup>().OnInitialize(CharacterState.GIDEON, this.GIDEON_GREETING, this.GIDEON_GREETING_DELAY);

        AudioSource.PlayClipAtPoint(this.gideonVoice, Vector2.zero);

        yield return new WaitForSeconds(GIDEO_DIALOG_FADE_TIME);

        this.Serialize();
    }

    /// <summary>
    /// Plays the solved step's effects and animation with input and hints off, then advances
    /// currentWheelStep and sets up the next step with a new star pattern, random wheels and
    /// matching pegs. CheckAnswer runs one frame after the reset, so a random layout that already
    /// matches starts the next step straight away.
    /// </summary>
    private IEnumerator DisplayAnswer(int step) {
        Debug.Log("DisplayAnswer called for step: " + step);
        canUseHint = false;

        GUIController.Instance.IsActive = false;
        // On the last step, the regular peg groups are hidden and the extra moon ring is shown
        // instead.
        if(currentWheelStep == MAX_WHEEL_STEPS - 1) {
            for(int i = 0; i < wheelButtons.Count; i++) {
                if(wheelPegs[i][currentWheelStep].Count > 0) {
                    ComplexGuiUtilities.SetActiveRecursively(wheelPegs[i][currentWheelStep][0].transform.parent.gameObject, false);
                }
            }
            
            foreach (Transform peg in GameObject.Find("moonAniPegs").transform)    // This is the ring of pegs in the moon position that 
                                                                                   //     only show up when the player has reached this puzzle stage.
            {
                peg.renderer.enabled = true;     
            }                                   
        }
        
        Debug.Log("re-enabling the particle effect so that it plays nicely");
        // Particle effects are optional per step; a step without one skips this.
        if(step < particleEffects.Count){
            Debug.Log("Yup we are good to go on playing particle effect, this.particleEffects[step] = " + particleEffects[step]);

            particleEffects[step].Play();
            Debug.Log("SetActive succeeded");
        }
        
        Debug.Log("Waiting a frame to see if that solves unity crash");
        yield return null;
        Debug.Log("wait finished");

        (stepAnimations[currentWheelStep].transform.Find("const_main")).gameObject.renderer.enabled = true;
        Debug.Log("Playing animation");
        
        // The step's const_main renderer was switched on just before this, so the constellation is
        // visible while it animates.
        stepAnimations[currentWheelStep].Play();
        Debug.Log("Playing animation was successful, now waiting for ani to be done");
        
        yield return new WaitForSeconds(stepAnimations[currentWheelStep].clip.length);
        
        // Advancing only after the wait keeps currentWheelStep pointing at the playing animation
        // for its whole length.
        currentWheelStep++;

        SetStarPattern();
        ResetWheels();
        SetWheelPegs();
        yield return null;
        CheckAnswer();
        Serialize();

        GUIController.Instance.IsActive = true;
        canUseHint = true;
    }

    /// <summary>
    /// Gives every wheel a random position through WheelButton.Reset.
    /// </summary>
    private void ResetWheels() {
        foreach(WheelButton wheel in wheelButtons) {
            wheel.Reset();
        }
    }

    /// <summary>
    /// Hides every peg group on each wheel and its button, then shows only the groups for
    /// currentWheelStep; for example, with step 2 only the heart groups stay visible. Empty groups
    /// are skipped, and nothing changes once all steps are solved.
    /// </summary>
    private void SetWheelPegs() {
        if(currentWheelStep >= correctRotations.Count) 
            return;

        for(int i = 0; i < wheelButtons.Count; i++) {
            for(int j = 0; j < wheelPegs[i].Keys.Count; j++) {
                   
                if(wheelPegs[i][j].Count>0){
                    wheelPegs[i][j][0].transform.parent.gameObject.SetActiveRecursively(false);
                    if(j == currentWheelStep) {
                        wheelPegs[i][j][0].transform.parent.gameObject.SetActiveRecursively(true);
                    }
                }
            }
            for(int j = 0; j < wheelButtonPegs[i].Keys.Count; j++) {

                if(wheelButtonPegs[i][j].Count>0){
                    wheelButtonPegs[i][j][0].transform.parent.gameObject.SetActiveRecursively(false);
                    if(j == currentWheelStep) {
                        wheelButtonPegs[i][j][0].transform.parent.gameObject.SetActiveRecursively(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the pickup so Deserialize removes the scene copy of the crank on reload.
    /// </summary>
    public void OnFlyFinished(GameObject collectedItem) {
        if(collectedItem.name == "in_crank")
        {
            this.SceneState.AddObject("CrankPickedUp", true.ToString());
        }
    }

    /// <summary>
    /// Writes each value as a string, with one WheelRotation key per wheel index; Deserialize reads
    /// the same keys back.
    /// </summary>
    public void Serialize() {
        for(int i = 0; i < wheelButtons.Count; i++) {
            this.SceneState.AddObject("WheelRotation" + i, wheelButtons[i].CurrentRotation.ToString());
        }
        this.SceneState.AddObject("CurrentStep", currentWheelStep.ToString());
        this.SceneState.AddObject("NumberOfRockNudges", numberOfRockNudges.ToString());
        this.SceneState.AddObject("PuzzleCompleted", puzzleCompleted.ToString());
        this.SceneState.AddObject("IntercomUsed", intercomUsed.ToString());
        this.SceneState.AddObject("CrankPlaced", crankPlaced.ToString());
    }

    /// <summary>
    /// Restores what Serialize wrote, and missing keys leave current values alone. The
    /// auto-complete cheat overrides the step, completion and crank flags. The scene is then posed
    /// to match: solved animations jump to their end, the rock shows fallen after three nudges, and
    /// pegs, stars and star lights are refreshed.
    /// </summary>
    public void Deserialize() {
        for(int i = 0; i < wheelButtons.Count; i++) {
            if(this.SceneState.hasKey("WheelRotation" + i)) {
                // The setter also snaps the wheel and its pegs to the saved angle.
                wheelButtons[i].CurrentRotation = this.SceneState.getValueAsInt("WheelRotation" + i);
            }
        }

        if(CheatSystem.Instance.AutoCompletePuzzles) {
            currentWheelStep = MAX_WHEEL_STEPS;
        } else {
            if(this.SceneState.hasKey("CurrentStep")) {
                currentWheelStep = this.SceneState.getValueAsInt("CurrentStep");
            }
        }

        if(this.SceneState.hasKey("CrankPickedUp")) {
            GameObject crank = this.transform.Find("_dynamic/crank/complete_moon/in_crank").gameObject;
            if(crank != null)
            {
                Destroy(crank);
            }
        }

        if(CheatSystem.Instance.AutoCompletePuzzles) {
            puzzleCompleted = true;
        } else {
            if(this.SceneState.hasKey("PuzzleCompleted")) {
                puzzleCompleted = bool.Parse(this.SceneState.getValue("PuzzleCompleted"));
            }
        }

        if(this.SceneState.hasKey("IntercomUsed")) {
            this.intercomUsed = bool.Parse(this.SceneState.getValue("IntercomUsed"));
            if(this.intercomUsed)
            {
                this.intercomBulb.gameObject.active = false;
            }
        }

        if(CheatSystem.Instance.AutoCompletePuzzles) {
            crankPlaced = true;
        } else {
            if(this.SceneState.hasKey("CrankPlaced")) {
                crankPlaced = bool.Parse(this.SceneState.getValue("CrankPlaced"));
            }
        }

        // A placed crank repeats on the scene what OnItemMagnifierHit did: the text colliders go,
        // the scene crank is removed and the animated crank is shown.
        if(crankPlaced) {
            foreach(Collider col in textCollidersToRemove) {
                Destroy(col);
            }
            textCollidersToRemove.Clear();
            Transform crankWheel = this.transform.Find("_dynamic/crank/complete_moon/in_crank");
            GameObject animatedCrank = GameObject.Find("ani_crank");
            if(crankWheel != null)
            {
                Destroy(crankWheel.gameObject);
            }
            if(animatedCrank)
            {
                animatedCrank.renderer.enabled = true;
            }
        }

        if(this.SceneState.hasKey("NumberOfRockNudges")) {
            this.numberOfRockNudges = this.SceneState.getValueAsInt("NumberOfRockNudges");
            if(this.numberOfRockNudges >= 3) {
                 this.rock.gameObject.SampleAnimation(this.rock.GetClip("rockFall_ani"), this.rock.GetClip("rockFall_ani").length);
            }
        }

        // Each solved step's animation is posed at its end frame; for example, with
        // currentWheelStep 2, steps 0 and 1 appear finished.
        if(currentWheelStep > 0) {
            for(int i = 0; i < currentWheelStep; i++) {
                Animation stepAnimation = stepAnimations[i];
                stepAnimation.gameObject.SampleAnimation(stepAnimation.clip, stepAnimation.clip.length);
            }
        }

        // When completed, currentWheelStep is normally 4, so this poses the crank animation at its
        // end.
        if(puzzleCompleted) {
            stepAnimations[currentWheelStep].gameObject.SampleAnimation(stepAnimations[currentWheelStep].clip, stepAnimations[currentWheelStep].clip.length);
        }

        SetWheelPegs();
        SetStarPattern();

        CheckAnswer();
    }

    /// <summary>
    /// Hides every step's star groups and shows the current step's groups for all wheels; it
    /// returns early once all steps are solved, leaving the last layout in place.
    /// </summary>
    private void SetStarPattern()
    {
        if (currentWheelStep >= correctRotations.Count)
            return;

        for (int i = 0; i < MAX_WHEEL_STEPS; i++) {
            for (int j = 0; j < wheels.Count; j++) {
                if (starPatterns[i][j].Count > 0) {
                    ComplexGuiUtilities.SetChildrenActiveState(starPatterns[i][j][0].transform.parent.gameObject, false, true);
                    if (i == currentWheelStep) {
                        ComplexGuiUtilities.SetActiveRecursively(starPatterns[i][j][0].transform.parent.gameObject, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Solves the current step by setting each wheel to its target minus one, which makes
    /// CheckAnswer start DisplayAnswer. It returns true only when a hint was spent, and it is
    /// blocked during a step animation or after all steps are solved.
    /// </summary>
    protected override bool OnHintUsed()
    {
        bool resetSerializationFlags = false;

        if (currentWheelStep < MAX_WHEEL_STEPS && canUseHint) {
            canUseHint = false;
            for (int i = 0; i < wheels.Count; i++)
            {
                int pos = int.Parse(correctRotationsDictionary[currentWheelStep][i]);
                wheelButtons[i].CurrentRotation = pos - 1;
            }
            resetSerializationFlags = true;
            HUD.Instance.DecHint();
            SetWheelPegs();
            SetStarPattern();
            CheckAnswer();
        }
        return resetSerializationFlags;
    }
    /// <summary>
    /// Hints are always offered for this scene.
    /// </summary>
    protected override bool HasHints() {
        
        return true;
    }
}
