/*
 * Runs the in-game heads-up display as a singleton. It slides a middle bar and an inventory panel
 * between closed and open mount points, and loads mini-game HUD prefabs under a mount. It routes
 * HUD button presses by GameObject name and keeps a stored hint count that recharges over time.
 * Show and hide calls mostly just set target lerp factors (0 closed, 1 open), and Update moves the
 * current factors toward those targets each frame. A forced-show coroutine disables the toggles
 * and holds the inventory open while items fly in, and blocks toggle input while it runs. Every
 * change to the hint count goes through SetNumHints, which refreshes the display and may start the
 * recharge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUD : MonoBehaviour
  {
    /// <summary>
    /// Passed together with hudMaterialsLocations to LanguageManager.LocalizeMaterials in Start.
    /// </summary>
    public List<Material> hudMaterialsToLocalize;
    public List<string> hudMaterialsLocations;

    public GameObject findAndSeekHUD;
    public GameObject categoryFindAndSeekHUD;
    public GameObject matchPairHUD;
    public GameObject toolPuzzleHUD;
    public GameObject logBookButton;
    public InGameOptions inGameOptionsMenu;
    public TextProcessor specialMessage;
    /// <summary>
    /// Hint count used when none is stored yet, and the value DecHint writes back while
    /// UnlimitedHints is on.
    /// </summary>
    public const int DEFAULT_HINTS_REMAINING = 4;
    public const string NO_HINT_MESSAGE = "Hmm, I am not sure...";
    public bool _canScrollCamera = true;
    public bool canScrollCamera {
      set{ _canScrollCamera = value; }
      get{ return _canScrollCamera; }
    }

    /// <summary>
    /// Key under which the remaining hint count is stored, as a string, in the GAME_STATE scene
    /// state.
    /// </summary>
    const string HINTS_LEFT_KEY = "HINTS_LEFT";
    /// <summary>
    /// hintRecharger counts this down in 0.1 s waits, so one recharge is roughly 300 waits.
    /// </summary>
    const float HINT_RECHARGE_SECONDS = 30.0f;
    /// <summary>
    /// Panel factors: 1 places a panel at its open mount and 0 at its closed mount. ToggleInventory
    /// and IDisableMiniGame compare against these values exactly.
    /// </summary>
    const float OPEN_FACTOR = 1.0f;
    const float CLOSE_FACTOR = 0.0f;

    /// <summary>
    /// Assigned in Awake, so whichever HUD woke last is the one Instance returns.
    /// </summary>
    static HUD instance = null;
    Camera hudCamera;
    public static HUD Instance
    	{ get { return instance; } }
    public Camera HUDCamera
      { get { return hudCamera; } }

    public Transform silhouetteMount;
    SceneObject currentSceneObject;
    GameObject currentSilhouette;
    public TextMesh hintsLeftText;
    public GUIButton hintButton;
    public GUIToggleButton inventoryToggle;
    public GUIToggleButton miniGameToggle;
    public GUIToggleButton hideToggle;
    HintObject forcedHintObject;
    public Animation bottomSectionAnimator;
    GameObject currentGameHUD;
    MiniGameHUD miniGameHud;
    public Transform minigameMount;
    bool isHidden;
    public GameObject backButton;
    public GUIButton lookCloserButton;
    public GameObject hintCharger;
    public Renderer hintChargeBar;

    public AudioClip hintUseSound;
    public AudioClip lastHintUseSound;
    public AudioClip inventoryOpenSound;
    public AudioClip inventoryCloseSound;

    public GameObject BadObjectNotice;

    Scene returnScene;

    bool isHintRecharging = false;

    public Transform middleBar;
    public Transform middleBarMountOpen;
    public Transform middleBarMountClosed;
    /// <summary>
    /// Moved toward targetMiddleBarMountLerp by UpdateMiddleBarPosition once per frame.
    /// </summary>
    float currentMiddleBarMountLerp;
    float targetMiddleBarMountLerp;
    public bool IsHidingMiddleBar {
        get { return isHidden; }
    }

    public Transform inventory;
    public Transform inventoryMountOpen;
    public Transform inventoryMountClosed;
    float currentInventoryMountLerp;
    /// <summary>
    /// Current starts at 0 and the target at open, so the inventory slides open over about the
    /// first third of a second.
    /// </summary>
    float targetInventoryMountLerp = OPEN_FACTOR;

    /// <summary>
    /// Factor units per second, so a full 0 to 1 slide takes about 1/3 s.
    /// </summary>
    const float HUD_OPEN_CLOSE_SPEED = 3.0f;

    /// <summary>
    /// True while IForceShowInventory runs. It blocks toggle input and holds back the mini-game
    /// toggle coroutines.
    /// </summary>
    bool isUnderForceControl;

    GameObject currentTextPopup;

    void Awake()
    {
        instance = this;
        // Requires an object tagged "HUDCamera". isHitting and GetLogBookCoordinates both use this
        // camera.
        hudCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
        
        // Snaps the bar closed at once (current factor set to 0), so the HUD starts hidden without
        // a slide.
        HideMiddleBar(true);

        inGameOptionsMenu.Close();
    
    }

    void Start() {
        LanguageManager.Instance.LocalizeMaterials(hudMaterialsToLocalize,hudMaterialsLocations);
    }


    void Update()
    {
        UpdateMiddleBarPosition();
        UpdateInventoryPosition();
    }

    void UpdateMiddleBarPosition()
      {
      // The step is linear, not eased. At 60 fps it is 3 × 0.0167 ≈ 0.05, so about 20 frames for a
      // full slide. Targets are only ever 0 or 1, so Clamp01 stops any overshoot exactly on the
      // target: 0.98 + 0.05 = 1.03 clamps to 1.
      float timeToMove = HUD_OPEN_CLOSE_SPEED * Time.deltaTime;
      if(currentMiddleBarMountLerp > targetMiddleBarMountLerp)
        {
        currentMiddleBarMountLerp -= timeToMove;  
        }
      else if(currentMiddleBarMountLerp < targetMiddleBarMountLerp)
        {
        currentMiddleBarMountLerp += timeToMove;  
        }
      currentMiddleBarMountLerp = Mathf.Clamp01(currentMiddleBarMountLerp);

      middleBar.position = Vector3.Lerp(middleBarMountClosed.position, middleBarMountOpen.position,currentMiddleBarMountLerp);
      }

    void UpdateInventoryPosition()
      {
      // Same stepping as the middle bar. Clamping to exactly 1.0 is what lets IDisableMiniGame's
      // equality wait finish.
      float timeToMove = HUD_OPEN_CLOSE_SPEED * Time.deltaTime;
      if(currentInventoryMountLerp > targetInventoryMountLerp)
        {
        currentInventoryMountLerp -= timeToMove;  
        }
      else if(currentInventoryMountLerp < targetInventoryMountLerp)
        {
        currentInventoryMountLerp += timeToMove;  
        }
      currentInventoryMountLerp = Mathf.Clamp01(currentInventoryMountLerp);

      inventory.position = Vector3.Lerp(inventoryMountClosed.position, inventoryMountOpen.position,currentInventoryMountLerp);
      }

    //=========================================================================

    public FindAndSeekHUD LoadFindAndSeekHUD() {
        // Replaces any loaded mini-game HUD with a new instance and returns that component from
        // it.
        CreateMiniGameHUD(findAndSeekHUD);

        return currentGameHUD.GetComponent<FindAndSeekHUD>();
    }
    public CategoryFindAndSeekHUD LoadCategoryFindAndSeekHUD() {
        CreateMiniGameHUD(categoryFindAndSeekHUD);

        return currentGameHUD.GetComponent<CategoryFindAndSeekHUD>();
    }
    public MatchPairHUD LoadMatchPairHUD() {
        CreateMiniGameHUD(matchPairHUD);

        return currentGameHUD.GetComponent<MatchPairHUD>();
    }
    public ToolPuzzleHUD LoadToolPuzzleHUD() {
        CreateMiniGameHUD(toolPuzzleHUD);

        return currentGameHUD.GetComponent<ToolPuzzleHUD>();
    }
    public EngineMiniGameHUD LoadEngineGameHUD() {
      // The engine HUD is found in the scene, not instantiated. Unlike CreateMiniGameHUD, it
      // neither enables the mini-game toggle nor switches panels.
      if(currentGameHUD != null) { Destroy(currentGameHUD); }

      EngineMiniGameHUD returnVal = FindObjectOfType( typeof(EngineMiniGameHUD) ) as EngineMiniGameHUD;
      
      //this should break if there's not a single engine hud in the prefab 
      currentGameHUD = returnVal.gameObject;
      miniGameHud = currentGameHUD.GetComponent<MiniGameHUD>();
      return returnVal;
    }

    void CreateMiniGameHUD(GameObject reference) {
      // Destroy is deferred to the end of the frame, but currentGameHUD is reassigned straight
      // away, so the field always refers to the newest HUD.
      if(currentGameHUD != null) { Destroy(currentGameHUD); }

      currentGameHUD = Instantiate(reference) as GameObject;
      miniGameHud = currentGameHUD.GetComponent<MiniGameHUD>();
      // Parented to the mount with zero local position and rotation, so it sits exactly on
      // minigameMount.
      currentGameHUD.transform.parent = minigameMount;
      currentGameHUD.transform.localPosition = Vector3.zero;
      currentGameHUD.transform.localEulerAngles = Vector3.zero;
      
      // The toggle is enabled only after any forced control ends, but the panel switch happens
      // immediately.
      EnableMiniGameToggle();
      ShowMiniGamePanel();
    }


    void EnableMiniGameToggle() { StartCoroutine(IEnableMiniGameToggle()); }
    IEnumerator IEnableMiniGameToggle()
      {
      // Polls once per frame so this does not interleave with IForceShowInventory disabling and
      // restoring the toggles.
      while(isUnderForceControl)
        {
        yield return null; 
        }
      miniGameToggle.enable();
      miniGameToggle.setOn();
      }
    
    /// <summary>
    /// Per-scene reset. setDefaultState disables the mini-game toggle and removes any mini-game HUD
    /// before UpdateHintDisplay runs, and that may start a recharge if the count is zero.
    /// </summary>
    public void OnLoaded() {
        if(!CheatSystem.Instance.BadObjectMessaging)
        {
          Destroy(BadObjectNotice);
        }
        SetSpecialMessage(string.Empty);
        // Passing null clears both the silhouette and currentSceneObject.
        OnAddSilhouette(null);
        setDefaultState();
        UpdateHintDisplay();
        LogIndicator.Instance.Load();
    }

    public void DisableMiniGamePanel() { StartCoroutine(IDisableMiniGame()); }

    void setDefaultState() {
      miniGameToggle.disable();
      ShowInventoryPanel();

      if(currentGameHUD != null) { Destroy(currentGameHUD); }
    }

    IEnumerator IDisableMiniGame() { 
      // Waits out forced control and shows the inventory. It removes the mini-game HUD only after
      // the inventory panel has fully reached its open mount.
      while(isUnderForceControl)
        {
        yield return null; 
        }
      ShowInventoryPanel();
      miniGameToggle.disable();
      ShowInventory();

      
      // An exact comparison works here because UpdateInventoryPosition clamps the factor to
      // exactly 1.0.
      while(currentInventoryMountLerp != OPEN_FACTOR) {
        yield return null;
      }

      if(currentGameHUD != null) { Destroy(currentGameHUD); }

    }

    public void SetSpecialMessage(string message) {
      // A non-empty message reveals a hidden bar with animation. An empty or null message only
      // clears the text and leaves the bar as it is.
      if(IsHidingMiddleBar && message != string.Empty && message != null)
      {
        ShowMiddleBar(false);
      }
      specialMessage.OnSetText(message);
    }

    public void OnGUIButtonToggle(GUIToggleButton b) {
      if(isUnderForceControl) return;
        // Both the inventory and mini-game buttons flip the same panel state. Unknown names are
        // ignored.
        switch(b.name) {
        case "btn_inventory":
            ToggleInventory();
            break;
        case "btn_minigame":
            ToggleInventory();
            break;
        case "btn_Show":
            ToggleShow();
            break;
    		}
    }

    void ToggleShow() {
      if(!isHidden)
      {
        HideMiddleBar();
      }
      else
      {
        ShowMiddleBar();
      }
    }

    void ToggleInventory()
      {
      // With the mini-game toggle disabled, the inventory panel is always reopened.
      if(miniGameToggle.IsDisabled)
        {
        ShowInventoryPanel();
        return;
        }
      
      // Decides by target rather than current position, so a press during a slide reverses its
      // direction.
      if(targetInventoryMountLerp == OPEN_FACTOR)
        {
        ShowMiniGamePanel();
        }
      else if (targetInventoryMountLerp == CLOSE_FACTOR)
        {
        ShowInventoryPanel();  
        }
      else
        {
        Debug.LogWarning("The inventory mount target factor has not been set correctly, defaulting to show the inventory panel");
        ShowInventoryPanel();
        }
      }

    public void ShowInventory()
      {
      ShowMiddleBar();
      ShowInventoryPanel();
      }
    
    public void TryShowMiniGame()
      {
      if(miniGameToggle.IsDisabled) return;
      ShowMiddleBar();
      ShowMiniGamePanel();

      }
      
    public void ShowMiddleBar(bool instant = false)
      {
      // With no SceneRoot present, nothing changes, including isHidden and the toggle.
      SceneRoot sceneRoot = GetCurrentSceneRoot();
      if(sceneRoot == null)
        {
        return;
        }
      // Notifies the scene root's GameObject. A missing receiver is allowed.
      sceneRoot.SendMessage("OnShowMiddleBar",SendMessageOptions.DontRequireReceiver);  

      // instant snaps the factor. Otherwise the open sound plays only when coming from the hidden
      // state.
      if(instant)
        {
        currentMiddleBarMountLerp = OPEN_FACTOR;  
        UpdateMiddleBarPosition();
        }
      else if(isHidden)
        {
        AudioSource.PlayClipAtPoint(inventoryOpenSound,Vector3.zero);
        }
     
      targetMiddleBarMountLerp = OPEN_FACTOR;
      isHidden = false;
      hideToggle.setOn();
      }
      
    public void HideMiddleBar(bool instant = false)
      {
      // Unlike ShowMiddleBar, this needs no scene root and sends no message.
      if(instant)
        {
        currentMiddleBarMountLerp = CLOSE_FACTOR;  
        UpdateMiddleBarPosition();
        }
      else if(!isHidden)
        {
        AudioSource.PlayClipAtPoint(inventoryCloseSound,Vector3.zero);
        }

      
      targetMiddleBarMountLerp = CLOSE_FACTOR;
      isHidden = true;
      hideToggle.setOff();
      }
      
    void ShowInventoryPanel()
      {
      // Inventory panel open means target 1. The two toggles are set to match so they always show
      // opposite states.
      targetInventoryMountLerp = OPEN_FACTOR;
      inventoryToggle.setOn();
      miniGameToggle.setOff();
      }
      
    void ShowMiniGamePanel()
      {
      // The mini-game panel is shown by sliding the inventory to its closed mount.
      targetInventoryMountLerp = CLOSE_FACTOR;
      inventoryToggle.setOff();
      miniGameToggle.setOn();
      }
    
    public void ForceShowInventory()
      {
      // Ignored while a forced show is already running. The zero state is sampled before the
      // coroutine starts.
      if(!isUnderForceControl)
        {
        bool isInZeroState = IsMiddleBarInZeroState();
        StartCoroutine(IForceShowInventory(isInZeroState));
        }
      }
    
    IEnumerator IForceShowInventory(bool isInZeroState)
      {
      isUnderForceControl = true;
      
      // Records the targets, not the current positions, so a slide that was in progress is
      // restored to where it was heading.
      bool cachedMiddleBarState = targetMiddleBarMountLerp == OPEN_FACTOR;
      bool cachedInventoryState = targetInventoryMountLerp == OPEN_FACTOR;
      
      LORVOZALib.printXCodeLog("disabling hud buttons");
      
      // Each toggle's disabled flag is remembered, so only toggles that were enabled get
      // re-enabled at the end.
      bool hideToggleWasDisabled = hideToggle.IsDisabled;
      hideToggle.disable();
      
      bool inventoryToggleWasDisabled = inventoryToggle.IsDisabled;
      inventoryToggle.disable();

      bool miniGameToggleWasDisabled = miniGameToggle.IsDisabled;
      miniGameToggle.disable();

      ShowInventory();
      
      LORVOZALib.printXCodeLog("entering wait for inventory");
      float timeWaiting = 0.0f;
      // There is no timeout. It polls every 0.25 s, and since timeWaiting passes 2.0 at 2.25
      // before resetting, a log is written about every 2.25 s while items keep flying.
      while(CollectibleInventoryItem.AreItemsFlying() || FlyToInventory.AreItemsFlying())
        {
        yield return new WaitForSeconds(0.25f);
        timeWaiting += 0.25f;
        if(timeWaiting > 2.0f)
          {
          LORVOZALib.printXCodeLog("we are still waiting for the fly to finish, CollectibleInventoryItem.AreItemsFlying() = "+CollectibleInventoryItem.AreItemsFlying()+", FlyToInventory.AreItemsFlying() = "+FlyToInventory.AreItemsFlying());
          timeWaiting = 0.0f;  
          }
        }
    
      // The bar is hidden again only if it was hidden before and the HUD was not in the zero
      // state. In the zero state it stays shown.
      if(!cachedMiddleBarState && !isInZeroState)
        {
        HideMiddleBar();  
        }
      
      // Returns to the mini-game panel only if that panel was showing before and a mini-game HUD
      // is still loaded.
      if(!cachedInventoryState && miniGameHud != null)
        {
        ShowMiniGamePanel();
        }

      LORVOZALib.printXCodeLog("enabling hud buttons");

      if(!hideToggleWasDisabled)
        {
        hideToggle.enable();
        }
      
      if(!inventoryToggleWasDisabled)
        {
        inventoryToggle.enable();
        }
      
      if(!miniGameToggleWasDisabled)
        {
        miniGameToggle.enable();
        }

      isUnderForceControl = false;
      
      }

    public void EnableReturnButton() {
      backButton.SetActiveRecursively(true);
      
      // The back gesture type depends on whether Bootloader reports a tablet.
      GestureType transitionType = GestureType.Back_Phone;
      if(Bootloader.Instance.IsTablet())
      {
        transitionType = GestureType.Back_Tablet;
      }
      GestureStacker.Transition(transitionType); 
    }
    public void DisableReturnButton() {
      backButton.SetActiveRecursively(false);
    }

    public void SetReturnSceneFor(SceneRoot scene) {
      // With no return scene the back button is hidden, and the returnScene field keeps its
      // previous value.
      SceneSpecifier returnScene = scene.GetReturnScene();
      if(returnScene != null) {
        this.returnScene = returnScene.sceneToGoBackTo;
        EnableReturnButton();
      } else {
        DisableReturnButton();
      }
    }

    public void OnGUIButtonClicked(GUIButton b) {
      switch(b.name) {
          case "btn_options":
              OnMenuButtonPressed();
              break;
          case "btn_hint":
              OnHintButtonPressed();
              break;
          case "btn_lookclose":
              OnLookCloserButtonPressed();
              break;
          case "btn_logbook":
              OnLogBookButtonPressed();
               break;
          case "btn_back":
              OnBackButtonPressed();
              break;
      }
    }
    
    public void OnMenuButtonPressed() {
      inGameOptionsMenu.Open();
    }
    public void ToggleInGameOptions() {
      inGameOptionsMenu.Toggle();
    }

    void OnHintButtonPressed() {
      // Resets the camera zoom before any hint is used.
      CameraZoomer.Instance.Reset(3.0f);

      int hints = GetNumHints();
      // With zero hints and no cheat, nothing happens. The hint button is also hidden while a
      // recharge runs.
      if(hints > 0 || CheatSystem.Instance.UnlimitedHints) {
        bool hintWorked = false; 
        
        // Priority order: forced hint object, then loaded mini-game HUD, then open vignette, then
        // scene root. Only the forced branch decrements the count in this method.
        if(forcedHintObject != null)
          {
          UseForcedHint();
          hintWorked = true;
          }
        else if(currentGameHUD != null) { 
          hintWorked = miniGameHud.UseHint(); 
        }
        else {
          SceneRoot root = GetCurrentSceneRoot();
          if(root != null) {
            VignetteRoot vig = root.getCurrentVignette();
            if(vig != null) {
              hintWorked = vig.UseHint();
            } else {
              hintWorked = root.UseHint();
            }
          } else {
            Debug.LogError("Missing scene root but HUD is active.");
          }
        }

        if(!hintWorked)
        {
          // Any branch that reports failure shows NO_HINT_MESSAGE as a popup.
          Instance.DisplayPopupText(NO_HINT_MESSAGE);
        }

      }
    }

    void OnLookCloserButtonPressed() {
      CameraZoomer.Instance.Reset(3.0f);
      playLookAnimations();
    }
    void OnLogBookButtonPressed() {
      // Leaving is refused while scene objects are flying, and the current can't-leave message is
      // shown instead.
      if(SceneObject.AreThereFlyingObjects())
      {
        DisplayPopupText(SceneObject.GetCurrentCantLeaveMessage());
      }
      else
      {
        // The last argument is true only on non-tablets.
        SceneManager.Instance.OnLoadScene(Scene.LogBook, true, false, !Bootloader.Instance.IsTablet());
      }
    }
    void OnBackButtonPressed() {
      if(SceneObject.AreThereFlyingObjects())
      {
        Instance.DisplayPopupText(SceneObject.GetCurrentCantLeaveMessage());
      }
      else if(VignetteRoot.IsVignetteOpen) {
        VignetteRoot.CurrentlyOpen.Close();
      } else {
        SceneManager.Instance.OnLoadScene(returnScene, false, true, true);
      }
    }



    public void UpdateLookCloserButton() {
      // Expects a SceneRoot in the scene. It looks for a "_nav" child under the current vignette
      // if there is one, else under the root.
      SceneRoot root = FindObjectOfType( typeof(SceneRoot) ) as SceneRoot;
      Transform navInCurrentScene; 
      if(root.getCurrentVignette() != null) {
        navInCurrentScene = root.getCurrentVignette().transform.Find("_nav");
      } else {
        navInCurrentScene = root.transform.Find("_nav");
      }

      // Disabled first, then re-enabled only if "_nav" holds at least one Animation.
      DisableLookCloserButton();
      if(navInCurrentScene != null) {
        Animation[] anims = navInCurrentScene.GetComponentsInChildren<Animation>();
        if(anims != null && anims.Length > 0) {
              EnableLookCloserButton();
        }
      }
    }

    public void EnableLookCloserButton() { lookCloserButton.enable(); }
    public void DisableLookCloserButton() { lookCloserButton.disable(); }

    void playLookAnimations() {
      SceneRoot root = FindObjectOfType( typeof(SceneRoot) ) as SceneRoot;
      Transform navInCurrentScene; 
      if(root.getCurrentVignette() != null) {
        navInCurrentScene = root.getCurrentVignette().transform.Find("_nav");
      } else {
        navInCurrentScene = root.transform.Find("_nav");
      }

      if(navInCurrentScene != null) {
        Animation[] anims = navInCurrentScene.GetComponentsInChildren<Animation>();
        // Plays every Animation under "_nav", matching the condition UpdateLookCloserButton uses
        // to enable the button.
        foreach(Animation anim in anims) {
          anim.Play();
        }
      }
    }

    void UpdateHintDisplay() {
      int hints = GetNumHints();
      if(CheatSystem.Instance.UnlimitedHints)
        {
        // The cheat shows "inf" instead of the stored count.
        hintsLeftText.text = "inf";
        }
      else
        {
        hintsLeftText.text = "" + hints;
        }
      // While a recharge runs, only the text is updated. Otherwise a zero count without the cheat
      // starts a recharge, and any other count hides the charger and shows the button.
      if(!isHintRecharging) {
        if(hints == 0 && !CheatSystem.Instance.UnlimitedHints) {
          StartCoroutine(hintRecharger());
        } else {
            hintCharger.SetActiveRecursively(false);
            hintButton.gameObject.SetActiveRecursively(true);
        }
      }
    }

    IEnumerator hintRecharger() {
      
      isHintRecharging = true;
      
      hintCharger.SetActiveRecursively(true);
      hintButton.gameObject.SetActiveRecursively(false);
      float timeLeft = HINT_RECHARGE_SECONDS;
      while(timeLeft > 0.0f) {
        // The offset grows from 0 to 0.5 as time runs out. For example, timeLeft 15 gives 0.5 −
        // 0.5 × 0.5 = 0.25.
        hintChargeBar.material.mainTextureOffset = new Vector2((0.5f - (timeLeft / HINT_RECHARGE_SECONDS) * 0.5f), 0);

        yield return new WaitForSeconds(0.1f);
        timeLeft -= 0.1f;
      }
      // Cleared before AwardHint, so the UpdateHintDisplay it triggers takes the non-recharging
      // path and shows the hint button again with a count of 1.
      isHintRecharging = false;
        
      AwardHint();
    }

    public void SetForceHintObject(HintObject hintObject) {
        // A non-null value takes precedence over every other hint source in OnHintButtonPressed.
        forcedHintObject = hintObject;
    }

    void UseForcedHint() {
      forcedHintObject.PlayHintEffect();
      DecHint();
    }

    public void DecHint() {
      
      int hints = GetNumHints();
      if(!CheatSystem.Instance.UnlimitedHints) {
        hints--;
      } else {
        // With UnlimitedHints on, the stored count is reset to the default instead of going down.
        hints = DEFAULT_HINTS_REMAINING;
      }
      // The last-hint clip plays when the count reaches exactly zero.
      if(hints == 0) {
          AudioSource.PlayClipAtPoint(lastHintUseSound,Vector3.zero);
      } else {
          AudioSource.PlayClipAtPoint(hintUseSound,Vector3.zero);
      }
      SceneManager.CumulativeStats.numberOfHintsUsedInScene++;
      SceneManager.CumulativeStats.totalNumberOfHintsUsed++;
      
      SceneRoot root = FindObjectOfType( typeof(SceneRoot) ) as SceneRoot;
      if(root != null)
        {
        // Uses exact type equality, so subclasses of these scene types don't add to the chapter
        // counter.
        if(root.GetType() == typeof(MatchPairsScene) || root.GetType() == typeof(FindAndSeekScene) || root.GetType() == typeof(CategoryFindAndSeekScene))
          {
          SceneManager.CumulativeStats.totalNumberOfHintsUsedInFindAndSeekInChapter++;
          }
        }
      
      SetNumHints(hints);
    }

    public void OnRemoveSilhouette(string objectName) {
      // Removes the silhouette only when its name matches, relying on OnAddSilhouette naming it
      // after the scene object.
      if(currentSilhouette != null && currentSilhouette.name == objectName) {
        Destroy(currentSilhouette);
        currentSceneObject = null;
      }
    }



    public void OnAddSilhouette(SceneObject sceneObject) {

      currentSceneObject = sceneObject;

      if(currentSilhouette != null) {
          Destroy(currentSilhouette);
      }
      
      // After any old silhouette is destroyed, null leaves the mount empty.
      if(sceneObject == null) { return; }

      // Clones the GameObject that holds the renderer of the scene object's first child.
      currentSilhouette = Instantiate(sceneObject.transform.GetChild(0).renderer.gameObject) as GameObject;
      currentSilhouette.name = sceneObject.name;
      currentSilhouette.transform.parent = silhouetteMount;
      currentSilhouette.transform.localPosition = Vector3.zero;
      currentSilhouette.transform.localEulerAngles = Vector3.zero;

      currentSilhouette.layer = LayerMask.NameToLayer("HUD");

      Renderer render = currentSilhouette.GetComponent<Renderer>();
      
        // Blacked out only when the material exposes _Color, giving a silhouette look.
        if(render.material.HasProperty("_Color"))
		  {
          Color col = render.material.color;
          col = Color.black;
          render.material.color = col;
		  }

      // Measures the larger of the world-space x and y extents after parenting.
      float size = Mathf.Max(render.bounds.size.x,render.bounds.size.y);

      SphereCollider box = silhouetteMount.GetComponent<SphereCollider>();
      // Scales so that extent matches the mount sphere's diameter. Radius 0.5 and size 2 give 1 /
      // 2 = 0.5.
      float scaleFactor = (box.radius * 2) / size; //make sure our silhouette is always the same size
      currentSilhouette.transform.localScale = currentSilhouette.transform.localScale*scaleFactor;

    }

    public SceneObject getCurrentSceneObject() {
        return currentSceneObject;
    }

    public void setLastObject(SceneObject obj) {
        currentSceneObject = obj;
    }

    public bool isHitting(Vector2 touchPosition) {
        Ray ray = hudCamera.ScreenPointToRay(touchPosition);
        RaycastHit hit;

        // Casts up to 10000 units from the HUD camera, hitting only the layers that camera
        // renders.
        return Physics.Raycast(ray.origin, ray.direction, out hit, 10000, hudCamera.cullingMask);
    }

    public Vector2 GetLogBookCoordinates() {
      // Converts the logbook button's world position to HUD-camera screen coordinates.
      return Instance.HUDCamera.WorldToScreenPoint(logBookButton.transform.position);
    }

    public void DestroyPopupText() {
      if(currentTextPopup != null) {
        Destroy(currentTextPopup);
      }
    }
    public void DisplayPopupText(string textToDisplay) {
      // Any existing popup is removed first, even when null is passed and nothing new appears.
      DestroyPopupText();
      if(textToDisplay != null) {
        // Loads the prefab from Resources on each call. RequireReceiver logs an error if nothing
        // handles OnSetText.
        currentTextPopup = Instantiate(Resources.Load("prefabs/popupText") as GameObject) as GameObject;
        currentTextPopup.SendMessage("OnSetText", textToDisplay, SendMessageOptions.RequireReceiver);
      }
    }

    public void AwardHint() {
      SetNumHints(GetNumHints() + 1);
    }

    void SetNumHints(int hints) {
      // Stores the count as a string, then refreshes the text and recharge state.
      GetState().AddObject(HINTS_LEFT_KEY, hints.ToString());
      UpdateHintDisplay();
    }
    int GetNumHints() {
      int hints = DEFAULT_HINTS_REMAINING;
      if(GetState().hasKey(HINTS_LEFT_KEY))
      {
      // int.Parse throws if the stored value isn't a whole number.
      hints = int.Parse( GetState().getValue(HINTS_LEFT_KEY));
      }
      return hints;
    }
    
    bool IsMiddleBarInZeroState()
      {
      // Zero state means the inventory is empty and no mini-game HUD is loaded.
      return InventoryManager.Instance.InventoryItems.Count == 0 && miniGameHud == null;
      }
    static SceneState GetState() {
      return StateManager.Instance.GetScene("GAME_STATE");
    }
    static SceneRoot GetCurrentSceneRoot() {
        return FindObjectOfType( typeof(SceneRoot) ) as SceneRoot;
    }
}
