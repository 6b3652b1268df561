/*
 * Holds all persistent game state as a singleton MonoBehaviour and stores it in PlayerPrefs as
 * LitJson strings. Inventory, the per-scene states and last/previous scene info go under keys
 * prefixed with the current username. The two achievement states use unprefixed keys, so every
 * user shares them. Awake registers the instance and calls Load, so other classes can use Instance
 * only after that Awake. Save refreshes the cached JSON in compoundedData and writes every
 * per-user key. GetCurrentStateJson and LoadCurrentStateJson move the same data as one JSON
 * dictionary of strings.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class StateManager : MonoBehaviour {
  public const string GAME_STATE = "GAME_STATE";
  private const string INVENTORY = "Inventory";
  private const string SCENE = "Scene";
  private const string ACHIEVEMENTS = "Achievements";
  private const string ACHIEVEMENT_SYSTEM = "Achievement_System";
  private const string LAST_SCENE_LOADED = "LAST_SCENE_LOADED";
  private const string LAST_SCENE_NEEDS_HUD = "LAST_SCENE_NEEDS_HUD";
  private const string LAST_SCENE_ALLOWS_ZOOMING = "LAST_SCENE_ALLOWS_ZOOMING";
  private const string LAST_SCENE_OPEN_VIGNETTE = "LAST_SCENE_OPEN_VIGNETTE";
  private const string PREVIOUS_SCENE_LOADED = "PREVIOUS_SCENE_LOADED";
  private const string PREVIOUS_SCENE_NEEDS_HUD = "PREVIOUS_SCENE_NEEDS_HUD";
  private const string PREVIOUS_SCENE_ALLOWS_ZOOMING = "PREVIOUS_SCENE_ALLOWS_ZOOMING";
  private const string PREVIOUS_SCENE_OPEN_VIGNETTE = "PREVIOUS_SCENE_OPEN_VIGNETTE";
  private const string LAST_USERNAME = "LAST_USERNAME";

  private bool lastSceneNeedsHud;
  private bool lastSceneAllowsZooming;
  private Vignette lastSceneOpenVignette;
  private Scene previousScene;
  private bool previousSceneNeedsHUD;
  private bool previousSceneAllowsZooming;
  private Vignette previousSceneOpenVignette;
  public SceneState achievementState;
  private SceneState achievementSystemState;
  private InventoryState inventoryState;
  private Dictionary<string, SceneState> sceneStates;
  /// <summary>
  /// Only used until Load runs, which replaces it with the stored name or "Explorer".
  /// </summary>
  private string username = "Player";
  private Scene lastSceneLoaded = Scene.NY_newspaper;
  /// <summary>
  /// Holds the latest JSON text per section; the Save* helpers refresh it, and Save and
  /// GetCurrentStateJson read from it afterwards.
  /// </summary>
  private Dictionary<string, string> compoundedData = new Dictionary<string, string>();
  public string CurrentUsername {
      get { return this.username; }
      set {
        this.username = value;
        // Must be stored before Load, because Load reads the name back from LAST_USERNAME and then
        // loads that user's keys.
        PlayerPrefs.SetString(LAST_USERNAME, this.username);
        Load();        
      }
  }
  
  public int CurrentChapter {
      // Integer division of the scene's enum value; for example, a value of 305 gives chapter 3.
      get { return (int)lastSceneLoaded / 100; }
  }

  private static StateManager instance = null;
  public static StateManager Instance {
    get {
      return instance;
    }
  }

  void Awake() {
    // Assigned before Load so state objects that call StateManager.Instance during loading or
    // Reset find it; a later StateManager replaces the reference.
    instance = this;
    Load();
  }

  public InventoryState GetInventory() {
    return inventoryState;
  }
  
  /// <summary>
  /// A new state is only added to memory and is written to PlayerPrefs at the next Save.
  /// </summary>
  public SceneState GetScene(string sceneName) {    
    if (!sceneStates.ContainsKey(sceneName)) {
       SceneState newSceneState = new SceneState();
      sceneStates[sceneName] = newSceneState;
      return newSceneState;
    }
    return sceneStates[sceneName];
  }

  public SceneState GetAchievementState()
  {
      return achievementState;
  }

  public SceneState GetAchievementSystemState()
  {
      return achievementSystemState;
  }

  public bool HasScene(string sceneName) {
    return sceneStates.ContainsKey(sceneName);
  }
  
  /// <summary>
  /// This removes the key, so HasScene returns false and GetScene creates a fresh state afterwards.
  /// </summary>
  public void RemoveScene(string sceneName) {
    sceneStates.Remove(sceneName);
  }
  
  private void SaveInventory() {
    compoundedData[INVENTORY] = JsonMapper.ToJson(inventoryState);
  }

  private void SaveScene() {    
    compoundedData[SCENE] = JsonMapper.ToJson(sceneStates);
  }

  public void SaveAchievements()
  {
      compoundedData[ACHIEVEMENTS] = JsonMapper.ToJson(achievementState);
      compoundedData[ACHIEVEMENT_SYSTEM] = JsonMapper.ToJson(achievementSystemState);
      // Unlike Save, this writes the achievements under unprefixed keys and flushes PlayerPrefs at
      // once.
      PlayerPrefs.SetString(ACHIEVEMENTS, compoundedData[ACHIEVEMENTS]);
      PlayerPrefs.SetString(ACHIEVEMENT_SYSTEM, compoundedData[ACHIEVEMENT_SYSTEM]);
      PlayerPrefs.Save();
  }

  private InventoryState LoadInventory(string inventory) {
    return JsonMapper.ToObject<InventoryState>(inventory);
  }

  private Dictionary<string, SceneState> LoadScene(string scene) {
    return JsonMapper.ToObject<Dictionary<string, SceneState>>(scene);
  }

  private SceneState LoadAchievements(string achievements)
  {
      if (string.IsNullOrEmpty(achievements))
      {
          // With no stored data, the current in-memory state is kept if there is one, so switching
          // users does not clear achievements.
          return achievementState == null ? new SceneState() : achievementState;
      }

      return JsonMapper.ToObject<SceneState>(achievements); 
  }

  private SceneState LoadAchievementSystemState(string achievementSystem)
  {
      if (string.IsNullOrEmpty(achievementSystem)) {
          return achievementSystemState == null ? new SceneState() : achievementSystemState;
      }
      return JsonMapper.ToObject<SceneState>(achievementSystem);
  }

  public void ResetInventory() {
    inventoryState = new InventoryState();
  }
  
  /// <summary>
  /// Clears the per-user progress and saves it; achievement state is left untouched.
  /// </summary>
  public void Reset() {
    inventoryState = new InventoryState();
    sceneStates = new Dictionary<string, SceneState>();
    lastSceneLoaded = Scene.NY_newspaper;
    lastSceneNeedsHud = false;
    lastSceneAllowsZooming = true;
    lastSceneOpenVignette = Vignette.None;

    previousScene = Scene.MainMenu;
    previousSceneNeedsHUD = false;
    previousSceneAllowsZooming = false;
    previousSceneOpenVignette = Vignette.None;
    Save();
  }

  public void ResetAchievements()
  {
      achievementState = new SceneState();
      achievementSystemState = new SceneState();
      PlayerPrefs.DeleteKey(ACHIEVEMENTS);
      PlayerPrefs.DeleteKey(ACHIEVEMENT_SYSTEM);
  }
  
  /// <summary>
  /// Only the log book, gesture tutorial, stats, premium, chapter flags and five chapter states
  /// carry over; inventory and every other scene state are dropped.
  /// </summary>
  public void StartNextChapter() {
    Chapter.Complete();

    PersistentLogBook.Instance.ResetForNewChapter();
    // GetScene creates any missing state, so each carried-over key exists in the new dictionary
    // even on a first run.
    SceneState logBookState = GetScene("logBookKey");
    // This literal matches GestureTutorialPlayer's scene name, so tutorials already played are not
    // shown again in the next chapter.
    SceneState gestureTutorialState = GetScene("GESTURE_TUTORIAL_SCENE");
    SceneState cumulativeStatsState = GetScene("CUMULATIVE_STATS");
    SceneState premiumState = GetScene("PREMIUM");
    SceneState chaptersState = GetScene("CHAPTERS");
    List<SceneState> chapters = new List<SceneState>(5);
    for (int x = 1; x <= 5; x++) {
      chapters.Add(GetScene("CHAPTER" + x));
    }
    inventoryState = new InventoryState();
    // The fresh dictionary drops every scene state not re-added below.
    sceneStates = new Dictionary<string, SceneState>();
    sceneStates.Add("logBookKey", logBookState);
    sceneStates.Add("GESTURE_TUTORIAL_SCENE", gestureTutorialState);
    sceneStates.Add("CUMULATIVE_STATS", cumulativeStatsState);
    sceneStates.Add("PREMIUM", premiumState);
    sceneStates.Add("CHAPTERS", chaptersState);
    for (int x = 1; x <= 5; x++){
      sceneStates.Add("CHAPTER" + x, chapters[x-1]);
    }
    
    Save();
  }

  public void Save() {
    // These must run first, because the lines below read the JSON they just put into
    // compoundedData.
    SaveInventory();
    SaveScene();
    // Keys are the username followed by the section name; for example, user "Explorer" stores the
    // inventory under "ExplorerInventory".
    PlayerPrefs.SetString(username + INVENTORY, compoundedData[INVENTORY]);
    PlayerPrefs.SetString(username + SCENE, compoundedData[SCENE]);
    PlayerPrefs.SetString(username + LAST_SCENE_LOADED, lastSceneLoaded.ToString());
    PlayerPrefs.SetString(username + LAST_SCENE_NEEDS_HUD, lastSceneNeedsHud.ToString());
    PlayerPrefs.SetString(username + LAST_SCENE_ALLOWS_ZOOMING, lastSceneAllowsZooming.ToString());
    PlayerPrefs.SetString(username + LAST_SCENE_OPEN_VIGNETTE, this.lastSceneOpenVignette.ToString());
    PlayerPrefs.SetString(username + PREVIOUS_SCENE_LOADED, previousScene.ToString());
    PlayerPrefs.SetString(username + PREVIOUS_SCENE_NEEDS_HUD, previousSceneNeedsHUD.ToString());
    PlayerPrefs.SetString(username + PREVIOUS_SCENE_ALLOWS_ZOOMING, previousSceneAllowsZooming.ToString());
    PlayerPrefs.SetString(username + PREVIOUS_SCENE_OPEN_VIGNETTE, this.previousSceneOpenVignette.ToString());
    PlayerPrefs.Save();
  }

  /// <summary>
  /// Removes only that user's prefixed keys; shared achievements, LAST_USERNAME and the in-memory
  /// state stay as they are.
  /// </summary>
  public void DestroyUser(string userName) {
    PlayerPrefs.DeleteKey(userName + INVENTORY);
    PlayerPrefs.DeleteKey(userName + SCENE);
    PlayerPrefs.DeleteKey(userName + LAST_SCENE_LOADED);
    PlayerPrefs.DeleteKey(userName + LAST_SCENE_NEEDS_HUD);
    PlayerPrefs.DeleteKey(userName + LAST_SCENE_ALLOWS_ZOOMING);
    PlayerPrefs.DeleteKey(userName + LAST_SCENE_OPEN_VIGNETTE);
    PlayerPrefs.DeleteKey(userName + PREVIOUS_SCENE_LOADED);
    PlayerPrefs.DeleteKey(userName + PREVIOUS_SCENE_NEEDS_HUD);
    PlayerPrefs.DeleteKey(userName + PREVIOUS_SCENE_ALLOWS_ZOOMING);
    PlayerPrefs.DeleteKey(userName + PREVIOUS_SCENE_OPEN_VIGNETTE);
    PlayerPrefs.Save();
  }

  public string GetCurrentStateJson() {
    SaveInventory();
    SaveScene();
    // Besides refreshing compoundedData, this also writes the achievements to PlayerPrefs.
    SaveAchievements();
    Dictionary<string, string> state = new Dictionary<string, string>();
    state.Add(INVENTORY, compoundedData[INVENTORY]);
    state.Add(SCENE, compoundedData[SCENE]);
    state.Add(ACHIEVEMENTS, compoundedData[ACHIEVEMENTS]);
    state.Add(ACHIEVEMENT_SYSTEM, compoundedData[ACHIEVEMENT_SYSTEM]);
    state.Add(LAST_SCENE_LOADED, lastSceneLoaded.ToString());
    state.Add(LAST_SCENE_NEEDS_HUD, lastSceneNeedsHud.ToString());
    state.Add(LAST_SCENE_ALLOWS_ZOOMING, lastSceneAllowsZooming.ToString());
    state.Add(LAST_SCENE_OPEN_VIGNETTE, lastSceneOpenVignette.ToString());
    state.Add(PREVIOUS_SCENE_LOADED, previousScene.ToString());
    state.Add(PREVIOUS_SCENE_NEEDS_HUD, previousSceneNeedsHUD.ToString());
    state.Add(PREVIOUS_SCENE_ALLOWS_ZOOMING, previousSceneAllowsZooming.ToString());
    state.Add(PREVIOUS_SCENE_OPEN_VIGNETTE, previousSceneOpenVignette.ToString());
    return JsonMapper.ToJson(state);
  }

  public void LoadCurrentStateJson(string jsonState) {
    Dictionary<string, string> state = JsonMapper.ToObject<Dictionary<string, string>>(jsonState);
    // The inventory, scene and last-scene entries are required, and a missing one throws
    // KeyNotFoundException; the vignette and previous-scene entries are optional.
    string inv = state[INVENTORY];
    string scene = state[SCENE];
    compoundedData[SCENE] = scene;
    inventoryState = LoadInventory(inv);
    sceneStates = LoadScene(scene);
    lastSceneLoaded = (Scene)System.Enum.Parse(typeof(Scene), state[LAST_SCENE_LOADED]);
    // Any text other than "false" in any letter case counts as true; for example, "False" from
    // bool.ToString gives false and an empty string gives true.
    lastSceneNeedsHud = !string.Equals(state[LAST_SCENE_NEEDS_HUD], "false", System.StringComparison.OrdinalIgnoreCase);
    lastSceneAllowsZooming = !string.Equals(state[LAST_SCENE_ALLOWS_ZOOMING], "false", System.StringComparison.OrdinalIgnoreCase);
    if (state.ContainsKey(LAST_SCENE_OPEN_VIGNETTE)) {
        lastSceneOpenVignette = (Vignette)System.Enum.Parse(typeof(Vignette), state[LAST_SCENE_OPEN_VIGNETTE]);
    } else {
        lastSceneOpenVignette = Vignette.None;
    }
    // Without a previous-scene entry, the previous-scene fields keep their current values.
    if (state.ContainsKey(PREVIOUS_SCENE_LOADED)) {
      previousScene = (Scene)System.Enum.Parse(typeof(Scene), state[PREVIOUS_SCENE_LOADED]);
      previousSceneNeedsHUD = !string.Equals(state[PREVIOUS_SCENE_NEEDS_HUD], "false", System.StringComparison.OrdinalIgnoreCase);
      previousSceneAllowsZooming = !string.Equals(state[PREVIOUS_SCENE_ALLOWS_ZOOMING], "false", System.StringComparison.OrdinalIgnoreCase);
      if (state.ContainsKey(PREVIOUS_SCENE_OPEN_VIGNETTE)) {
        previousSceneOpenVignette = (Vignette)System.Enum.Parse(typeof(Vignette), state[PREVIOUS_SCENE_OPEN_VIGNETTE]);
      } else {
        previousSceneOpenVignette = Vignette.None;
      }
    }
  }


  public void Load() {
    // Every key read below depends on this name, so it must be set before anything else is loaded.
    username = PlayerPrefs.GetString(LAST_USERNAME, "Explorer");
    string inv = PlayerPrefs.GetString(username + INVENTORY, string.Empty);
    string sceneInJson = PlayerPrefs.GetString(username + SCENE, string.Empty);
    compoundedData[SCENE] = sceneInJson;
    string achievementsInJson = PlayerPrefs.GetString(ACHIEVEMENTS, string.Empty);
    string achievementSystemInJson = PlayerPrefs.GetString(ACHIEVEMENT_SYSTEM, string.Empty);
    inventoryState = LoadInventory(inv);
    sceneStates = LoadScene(sceneInJson);
    achievementState = LoadAchievements(achievementsInJson);
    achievementSystemState = LoadAchievementSystemState(achievementSystemInJson);
    // Enum.Parse throws if the stored name is no longer a Scene member; the default is used only
    // when the key is absent.
    lastSceneLoaded = (Scene)System.Enum.Parse(typeof(Scene), PlayerPrefs.GetString(username + LAST_SCENE_LOADED, Scene.NY_newspaper.ToString()));
    // bool.TryParse leaves false in the field when the stored text does not parse.
    bool.TryParse(PlayerPrefs.GetString(username + LAST_SCENE_NEEDS_HUD, false.ToString()), out this.lastSceneNeedsHud);
    bool.TryParse(PlayerPrefs.GetString(username + LAST_SCENE_ALLOWS_ZOOMING, true.ToString()), out this.lastSceneAllowsZooming);
    lastSceneOpenVignette = (Vignette)System.Enum.Parse(typeof(Vignette), PlayerPrefs.GetString(username + LAST_SCENE_OPEN_VIGNETTE, Vignette.None.ToString()));
    previousScene = (Scene)System.Enum.Parse(typeof(Scene), PlayerPrefs.GetString(username + PREVIOUS_SCENE_LOADED, Scene.MainMenu.ToString()));
    bool.TryParse(PlayerPrefs.GetString(username + PREVIOUS_SCENE_NEEDS_HUD, false.ToString()), out this.previousSceneNeedsHUD);
    bool.TryParse(PlayerPrefs.GetString(username + PREVIOUS_SCENE_ALLOWS_ZOOMING, true.ToString()), out this.previousSceneAllowsZooming);
    previousSceneOpenVignette = (Vignette)System.Enum.Parse(typeof(Vignette), PlayerPrefs.GetString(username + PREVIOUS_SCENE_OPEN_VIGNETTE, Vignette.None.ToString()));
    // Either part missing triggers a full Reset, which also overwrites the other part and saves.
    if (inventoryState == null || sceneStates == null) {
      Reset();
    }
  }

  public Scene GetLastSceneVisited() {
    return lastSceneLoaded;
  }

  public bool GetLastSceneNeedsHud() {
    return lastSceneNeedsHud;
  }

  public bool GetLastSceneAllowsZooming() {
    return lastSceneAllowsZooming;
  }

  public Vignette GetLastSceneOpenVignette() {
    return this.lastSceneOpenVignette;
  }
  
  public void SetLastSceneLoadedState(Scene loadedScene, bool needsHud, bool allowsZooming) {
    this.lastSceneLoaded = loadedScene;
    this.lastSceneNeedsHud = needsHud;
    this.lastSceneAllowsZooming = allowsZooming;
    // Entering a new scene clears its open vignette before saving.
    this.lastSceneOpenVignette = Vignette.None;
    Save();
  }

  public void SetLastSceneOpenVignette(Vignette lastSceneOpenVignette) {
    this.lastSceneOpenVignette = lastSceneOpenVignette;
    Save();
  }

  public Scene GetPreviousSceneVisited() {
    return this.previousScene;
  }

  public bool GetPreviousSceneNeedsHud() {
    return this.previousSceneNeedsHUD;
  }

  public bool GetPreviousSceneAllowsZooming() {
    return this.previousSceneAllowsZooming;
  }

  public Vignette GetPerviousSceneOpenVignette() {
    return this.previousSceneOpenVignette;
  }

  public void SetPreviousSceneLoadedState(Scene loadedScene, bool needsHud, bool allowsZooming) {
    this.previousScene = loadedScene;
    this.previousSceneNeedsHUD = needsHud;
    this.previousSceneAllowsZooming = allowsZooming;
    // Recording a new previous scene likewise clears its open vignette before saving.
    this.previousSceneOpenVignette = Vignette.None;
    Save();
  }

  public void SetPreviousSceneOpenVignette(Vignette previousSceneOpenVignette) {
    this.previousSceneOpenVignette = previousSceneOpenVignette;
    Save();
  }
}
