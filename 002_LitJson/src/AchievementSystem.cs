/*
 * Scene singleton that owns the active achievement service and the drop-down, and forwards unlock,
 * progress, name, reset, login and dashboard calls to that service. Awake registers the instance.
 * Initialize must run before any forwarding member, because it loads the saved flag, instantiates
 * the drop-down prefab and sets the service to a LocalInterface. Unlock and progress calls save
 * the achievement state after the service updates it, and setAchievementService lets another
 * service swap the active one at run time.
 */
using System;
using UnityEngine;

public class AchievementSystem : MonoBehaviour
{
	public enum ACHIEVEMENT_TYPE
	{
		/// <summary>
		/// NONE lies outside the loaded range. Members 1000 to 1027 double as the saved ids, and
		/// MAX serves only as the exclusive loop bound.
		/// </summary>
		NONE = -1,
		ESCAPED_FROM_THE_TRIANGLE = 1000,
		I_SOUGHT_AND_FOUND = 1001,
		ENGINE_INTERRUPTED = 1002,
		THE_SECRET_TO_BEING_A_GOOD_KING = 1003,
		STARS_ALIGNED = 1004,
		THAT_WHICH_GOES_BOOM_IN_THE_NIGHT = 1005,
		A_G_IN_TIME_SAVES_9 = 1006,
		NUMBER_NUMBER_ON_THE_WALL = 1007,
		FEEDING_BEARS_FOR_FUN_AND_PROFIT = 1008,
		JUST_LIKE_IN_THE_ACTION_MOVIES = 1009,
		PHANTOM_OF_THE_ADVENTURER = 1010,
		FINDING_PRIVATE_PHOEBE = 1011,
		HE_REALLY_GOT_INTO_THE_NEWSPAPER = 1012,
		I_FOUND_I_SOUGHT_I_CONQUERED = 1013,
		PERFECT_PAIRER = 1014,
		HINTS_WE_DONT_NEED_NO_STINKING_HINTS = 1015,
		MECHANICAL_GENIUS = 1016,
		SHORT_ORDER_COOK = 1017,
		TUBULAR_TROMBONES = 1018,
		MASTER_OF_PRESSING_BUTTONS = 1019,
		TAKE_THAT_G_MAN = 1020,
		HINT_HOARDER = 1021,
		OK_ITS_OFFICIAL_IM_LOST = 1022,
		OVERLOAD_SCHMOVERLOAD = 1023,
		IVE_FINALLY_MET_MY_MATCH = 1024,
		LONG_WINDED = 1025,
		THOROUGHNESS_SCOUT_BADGE = 1026,
		ALWAYS_BE_PREPARED = 1027,
		MAX = 1028
	}
	
	public delegate void OnLogin(bool success);
	public delegate void OnResult(bool result, ACHIEVEMENT_TYPE type);
	
	/// <summary>
	/// Null until Awake runs on the first AchievementSystem.
	/// </summary>
	private static AchievementSystem instance = null;
	private bool _isInitialized = false;
	public bool isIntialized()
	{
		return _isInitialized;
	}
	
	public static AchievementSystem Instance 
	{
		get 
		{
			return instance;
		}
	}
	
    private AchievementService service = null;
	public string lastError 
	{
		get 
		{
			return service.GetLastError();
		}
	}
	
	private string username;
	public string Username
	{
		get
		{
			return username;
		}
	}
	
	public SceneState achievementSystemState
	{
		get
		{
			return StateManager.Instance.GetAchievementSystemState();
		}
	}
	
	private bool usedLocalLastLoad = false;
	
	public bool UsingLocal
	{
		get
		{
			Debug.Log("service = " + service + ", service.GetType() = " + service.GetType() + ", typeof(LocalInterface) = " + typeof(LocalInterface));
			// Requires an exact type match, so a class derived from LocalInterface would not count
			// as local.
			return (service.GetType() == typeof(LocalInterface));
		}
	}
	
	public AchievementDropDown achievementDropDown;
	public AudioClip unlockSound;
	
	public bool AchievementSystemSetUp
	{
		get
		{
			// Reads the current service's login flag; LocalInterface reports true only after Login
			// has been called.
			return service.isLoggedIn();
		}
	}
	
	public bool UsedPlayerPrefsLastLoad
	{
		get
		{
			return usedLocalLastLoad;
		}
		
		// Setting the flag saves it at once under USED_PLAYER_PREFS, the same key Initialize reads
		// back.
		set
		{
			usedLocalLastLoad = value;
			achievementSystemState.AddObjectNoSave("USED_PLAYER_PREFS", usedLocalLastLoad.ToString());
			StateManager.Instance.SaveAchievements();
		}
	}
	
	private void Awake() 
    { 
		// A later AchievementSystem leaves the first one as Instance and is not destroyed here.
		if (!instance)
		{	
			instance = this;
		}
	}
	
	public void Initialize()
    {
		_isInitialized = true;	
		
		usedLocalLastLoad = achievementSystemState.hasKey("USED_PLAYER_PREFS") ? bool.Parse(achievementSystemState.getValue("USED_PLAYER_PREFS")) : false;
		
		UnityEngine.Object dropDownAchievementResource = Resources.Load("Prefabs/dropdown_achievement");
		if(dropDownAchievementResource != null)
		{
			// Parented to this object so the drop-down lives in its hierarchy; if the prefab is
			// missing, achievementDropDown keeps whatever value was assigned to it.
			GameObject dropdown = Instantiate(dropDownAchievementResource) as GameObject;
			dropdown.transform.parent = transform;
			achievementDropDown = dropdown.GetComponent<AchievementDropDown>();
		}
		else
		{
			Debug.Log("Hey wait a second, dropDownAchievementResource is null");
		}
		
		// kill code to try to log into game circle
		Debug.Log("We now always use the Local Interface for Android, Game Circle turned off on Amazon.");
		// LocalInterface loads every achievement from the saved state in its constructor.
		service = new LocalInterface();
	
		StateManager.Instance.SaveAchievements();
    }
	
	public void setAchievementService(AchievementService newService)
	{
		service = newService;
	}
	
	public void UsePlayerPrefs()
	{
		// this will be called by the ChangeCenterPopup when we have changed the Achievement Center to Local
		service = new LocalInterface();
		// Records that the local service is in use and then saves; the fresh LocalInterface has
		// already reloaded progress from the saved state.
		achievementSystemState.AddObjectNoSave("USED_PLAYER_PREFS", true.ToString());
		StateManager.Instance.SaveAchievements();
	}

    public bool IsAchievementUnlocked(ACHIEVEMENT_TYPE type)
	{
		return service.IsAchievementUnlocked(type);
	}
    
    public void UnlockAchievement(ACHIEVEMENT_TYPE type)
    {
		service.UnlockAchievement(type);
		// Saving after the service call persists whatever the service stored during the unlock.
		StateManager.Instance.SaveAchievements();
    }
	
	public void ProgressAchievement(ACHIEVEMENT_TYPE type, double percent)
	{
		service.ProgressAchievement(type, percent);
		StateManager.Instance.SaveAchievements();
	}

	public string GetAchievementName(ACHIEVEMENT_TYPE type)
	{
		return service.GetAchievementName(type);
	}
	
	public void ResetAchievements()
	{
		// Unlike unlock and progress, no SaveAchievements call follows the reset.
		service.ResetAchievements();
	}
	
	public void Login(OnLogin onLogin)
	{
		service.Login(onLogin);
	}
	
	public void LaunchDashboard()
	{
		service.LaunchDashboard();
	}
	
	public void Logout()
	{
		username = string.Empty;
		service.Logout();
	}

	private void LoginCallback()
	{
	}
}
