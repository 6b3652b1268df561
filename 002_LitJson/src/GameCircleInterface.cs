/*
 * Implements the achievement service on top of GameCircle while mirroring every unlock into a
 * LocalInterface it owns. The constructor builds the local copy and calls Login, which subscribes
 * the GameCircle event handlers and starts initialization. ServiceReadyHandler then marks the
 * interface logged in and builds its own achievement map from the local one. A CANNOT_BIND
 * not-ready error instead makes AchievementSystem switch to the local copy. Until the service is
 * ready the map is empty, so unlocks reach only the local copy and progress calls have no effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

	public class GameCircleInterface : AchievementService
	{
		private SceneState achievementStates;
		/// <summary>
		/// Filled only by ServiceReadyHandler, and keyed by the same enum values as the local map.
		/// </summary>
		private Dictionary<AchievementSystem.ACHIEVEMENT_TYPE, GameCenterAchievement> achievements = new Dictionary<AchievementSystem.ACHIEVEMENT_TYPE, GameCenterAchievement>();
		private Dictionary<AchievementSystem.ACHIEVEMENT_TYPE, string> achievementNames = new Dictionary<AchievementSystem.ACHIEVEMENT_TYPE, string>();
		
		private string lastError = string.Empty;
		
		private AchievementSystem.OnLogin onLogin;
		private AchievementSystem.OnResult onResult;
		
		private LocalInterface local;
		
		// we can't rely 100% that GameCircle is really working right now
		// ServiceReadyEvent it kind of crappy so we have to keep track of if
		// be actually got the service running so we don't cause an endless loop
		// of trying to log into the service
		private bool _LoggedIn = false;
		
		public GameCircleInterface()
		{
			// Created first so that the local map exists before any GameCircle event reads it.
			local = new LocalInterface();
			Login(null);
		}
		
		public bool isLoggedIn()
		{
			return LoggedIn;
		}
		
		public bool LoggedIn
		{
			get
			{
				return _LoggedIn;
			}
		}
		
		public void UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE achievementType)
		{
			Debug.Log("GameCircle UnlockAchievement called for: " + achievementType.ToString());
			// With this interface as the active service and logged in, the local copy sees
			// AchievementSystemSetUp as true and UsingLocal as false, so only this branch queues
			// the drop-down. When this interface is not logged in, the local copy queues the
			// drop-down instead.
			if(LoggedIn && achievements.ContainsKey( achievementType ) && !achievements[achievementType].completed)
			{
				AchievementSystem.Instance.achievementDropDown.AddAchievementToQueue(achievementType);
				
				Debug.Log("GameCircle unlocked " + achievementType.ToString());
				AudioSource.PlayClipAtPoint(AchievementSystem.Instance.unlockSound, Vector3.zero);
				LORVOZALib.achievementGainedEvent(achievementType.ToString());
				achievements[achievementType].percentComplete = 100.0f;
				// The remote id is the enum's integer value as text; for example, STARS_ALIGNED is
				// sent as "1004".
				GameCircle.updateAchievementProgress(((int) achievementType).ToString(), 100.0f);
				achievements[achievementType].completed = true;
			}
			// Called in both cases, so the local copy handles the unlock even before GameCircle is
			// ready.
			local.UnlockAchievement(achievementType);
		}
		
		public string GetAchievementName(AchievementSystem.ACHIEVEMENT_TYPE type)
		{
			// Names exist only after the service is ready; before that, an empty string is
			// returned.
			return achievementNames.ContainsKey(type) ? achievementNames[type] : string.Empty;
		}
		
		public void LoadAchievements()
		{
		}
		
		public void ResetAchievements()
		{
			// Both maps stay empty after the reset until ServiceReadyHandler runs again.
			LORVOZALib.resetAmazonGameCircleAchievements();
			local.ResetAchievements();
			achievements.Clear();
			achievementNames.Clear();
			LoadAchievements();
		}
		
		public bool IsAchievementUnlocked(AchievementSystem.ACHIEVEMENT_TYPE achievementType)
		{
			return achievements.ContainsKey(achievementType) ? achievements[achievementType].completed : false;
		}

		public void Login(AchievementSystem.OnLogin onLogin)
		{
			this.onLogin = onLogin;
			GameCircleManager.serviceReadyEvent += ServiceReadyHandler;
			GameCircleManager.serviceNotReadyEvent += ServiceNotReadyEvent;
			GameCircleManager.onSynchronizeFailureEvent += SyncFailHandler;
			GameCircleManager.onNewGameDataEvent += NewGameDataHandler;
			GameCircleManager.onSynchronizeFailureEvent += onSynchronizeFailureEvent;
			Debug.Log("Initializing GameCircle");
			GameCircle.init(true, false, true, false);
		}
		
		private void ServiceReadyHandler ()
		{
			_LoggedIn = true;
			GameCircle.setPopUpLocation(GameCirclePopupLocation.TOP);
			// Only values present in the local map are added, so NONE and MAX are skipped. The
			// ContainsKey check keeps a repeated ready event from adding a key twice, which
			// Dictionary.Add would reject with an exception.
			foreach (AchievementSystem.ACHIEVEMENT_TYPE a in Enum.GetValues(typeof(AchievementSystem.ACHIEVEMENT_TYPE)))
			{
				if (local.Achievements.ContainsKey(a) && !achievements.ContainsKey(a))
				{
					// Passes each local entry's completed flag into the new entry, so achievements
					// already unlocked locally stay marked completed.
					achievements.Add(a, new GameCenterAchievement(((int)a).ToString(), false, local.Achievements[a].completed, new DateTime(0), 0.0f));
					achievementNames.Add(a, a.ToString());
				}
			}
		}
		
		private void ServiceNotReadyEvent (string error)
		{
			Debug.Log("GameCircle ServiceNotReadyEvent: error = " + error);
			
			// Any other error string leaves this interface as the service and leaves _LoggedIn
			// unchanged.
			if (error == "CANNOT_BIND")
			{
				Debug.Log("We aren't on a kindle device so we can't use GameCircle, so fall back on using the local system");
				AchievementSystem.Instance.setAchievementService(local);
				// Handing the system its existing local copy keeps the progress already loaded
				// there instead of creating a new LocalInterface.
				_LoggedIn = false;
			}
		}

		private void SyncFailHandler(string error)
		{
			Debug.Log("GameCircle SyncFailHandler called with error: " + error);
		}
		
		private void NewGameDataHandler()
		{
			Debug.Log("GameCircle NewGameDataHandler called");
		}
		
		private void onSynchronizeFailure(string error)
		{
			Debug.Log("GameCircle onSynchronizeFailure called, error = " + error);
		}
		
		private void onSynchronizeFailureEvent(string error)
		{
			Debug.Log("GameCircle updateAchievementFailedEvent called, error = " + error);
		}
		
		private void updateAchievementSucceededEvent()
		{
			Debug.Log("GameCircle updateAchievementSucceededEvent called");
		}

		public void LaunchDashboard()
		{
			Debug.Log("GameCircle Dashboard going up");
			// When not logged in, initialization is started again instead of showing the overlay.
			if(LoggedIn)
			{
				Debug.Log("We are logged in so showing the achievements");
				LORVOZALib.setSkipNextResumeMessage();
				GameCircle.showAchievementsOverlay();
			}
			else
			{
				Debug.Log("LaunchDashaboard called but we aren't logged in... so re-prompt to get them to sign up for Game Circle");
				GameCircle.init(true, false, true, false);
			}
		}
		
		public void ProgressAchievement(AchievementSystem.ACHIEVEMENT_TYPE type, double percent)
		{
			if (achievements.ContainsKey(type))
			{
				// Stored as a float. The value goes no further unless it reaches 100, at which
				// point UnlockAchievement takes over.
				achievements[type].percentComplete = (float) percent;
				
				if (achievements[type].percentComplete >= 100.0)
					UnlockAchievement(type);
			}
		}
		
		public void Logout()
		{
		}
		
		public void SyncWithLocalAchievements(List<LocalAchievement> localAchievements)
		{
		}
		
		public string GetLastError()
		{
			return lastError;
		}
		
		private void OnLogin()
		{
		}
		
		private void OnLoginFailed(string error)
		{
		}
		
		private void OnAchievementsLoaded(List<GameCenterAchievementMetadata> gameCenterAchievements)
		{
		}
		
		private void OnCompletedAchievementsLoaded(List<GameCenterAchievement> gameCenterAchievements)
		{
		}
	}
