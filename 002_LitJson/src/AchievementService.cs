/*
 * Keeps per-achievement progress both in memory and in the achievement scene state, and implements
 * the AchievementService calls on top of it. At construction, LocalInterface builds a
 * LocalAchievement for every id from ESCAPED_FROM_THE_TRIANGLE up to MAX and reads each saved
 * percentage. ProgressAchievement stores new percentages and hands anything at 100 or more to
 * UnlockAchievement. UnlockAchievement queues the drop-down, stores 100 and marks the entry
 * completed through LocalAchievement.ReportProgress, which derives completion from the percentage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

	public class LocalAchievement
	{
		public string id;
		public string name;
		public double percentCompleted;
		private bool _completed;
		private DateTime _lastReportedDate;
		
		public LocalAchievement(string name)
		{
			this.name = name;
		}
		
		public bool completed
		{
			get
			{
				return _completed;
			}
			set
			{
				_completed = value;
			}
		}
		
		public DateTime lastReportedDate
		{
			get
			{
				return _lastReportedDate;
			}
		}
		
		/// <summary>
		/// Completion only ever turns on here. For example, 100 sets completed and calls back true,
		/// while 50 calls back false and leaves an earlier completed flag unchanged.
		/// </summary>
		public void ReportProgress(Action<bool> callback, bool loading = false)
		{
			// don't keep updating achievements on load
			// otherwise they will all be unlocked on reload in the order loaded
			if (!loading)
				_lastReportedDate = DateTime.Now;
			
			if(percentCompleted >= 100.0f)
			{
				_completed = true;
			}
			
			if(callback != null)
			{
				if(percentCompleted >= 100.0f)
				{
					callback(true);
				}
				else
				{
					callback(false);
				}
			}
		}
	}
	
	public class LocalInterface : AchievementService
	{
		/// <summary>
		/// Fetched from StateManager on every access rather than cached.
		/// </summary>
		private SceneState achievementStates
		{
			get
			{
				return StateManager.Instance.GetAchievementState();
			}
		}
		
		private Dictionary<AchievementSystem.ACHIEVEMENT_TYPE, LocalAchievement> achievements = new Dictionary<AchievementSystem.ACHIEVEMENT_TYPE, LocalAchievement>();
		private string lastError = string.Empty;
		
		private bool loggedIn = false;
		public bool isLoggedIn()
		{
			return LoggedIn;
		}
		
		private AchievementSystem.OnLogin onLogin;
		private AchievementSystem.OnResult onResult;
		
		public bool LoggedIn
		{
			get
			{
				return loggedIn;
			}
		}
		
		public LocalInterface()
		{
			LoadAchievements();
		}
		
		public Dictionary<AchievementSystem.ACHIEVEMENT_TYPE, LocalAchievement> Achievements
		{
			get
			{
				return achievements;
			}
		}
		
		public string GetAchievementName(AchievementSystem.ACHIEVEMENT_TYPE type)
		{
			// Returns the enum member name stored at load, for example "STARS_ALIGNED". NONE and
			// MAX are not keys, so the indexer throws for them.
			return achievements[type].name;
		}
		
		public void UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE achievementType)
		{
			if (Bootloader.Instance.IsAppleDemoBuild)
				return;
			
			// ReportProgress below sets completed, so repeated unlocks of the same type do
			// nothing.
			if(!achievements[achievementType].completed)
			{
				// The drop-down is queued here when this is the active service or the active
				// service is not logged in. A different, logged-in active service that forwards to
				// this method therefore gets no second drop-down from here.
				if(AchievementSystem.Instance.UsingLocal || !AchievementSystem.Instance.AchievementSystemSetUp)
				{		
					Debug.Log("oh we are using the local system so we should show the achievement");
					AchievementSystem.Instance.achievementDropDown.AddAchievementToQueue(achievementType);
				}
				else
				{
					Debug.Log("oh, we aren't using the Local system so we shouldn't show the achievement");
				}
				
				if(AchievementSystem.Instance.UsingLocal)
				{
					AudioSource.PlayClipAtPoint(AchievementSystem.Instance.unlockSound, Vector3.zero);
					LORVOZALib.achievementGainedEvent(achievementType.ToString());
				}
				
				Debug.Log("marking achievement: " + achievementType + " as complete, and saving");
				
				// Stored as the text "100" under the numeric id, which LoadAchievements later
				// parses back into a completed entry.
				achievementStates.AddObject(achievements[achievementType].id, 100.0f.ToString());
				achievements[achievementType].percentCompleted = 100.0;
				achievements[achievementType].ReportProgress(null);
			}
		}
		
		public void LoadAchievements()
		{	
			// Ids run from 1000 through 1027; MAX is excluded and NONE is never loaded.
			for (int i = (int)AchievementSystem.ACHIEVEMENT_TYPE.ESCAPED_FROM_THE_TRIANGLE; i < (int)AchievementSystem.ACHIEVEMENT_TYPE.MAX; i++)
			{
				LocalAchievement toLoad = new LocalAchievement(((AchievementSystem.ACHIEVEMENT_TYPE)i).ToString());
				toLoad.id = i.ToString();
				// A missing key means no saved progress, so the entry starts at 0 and not
				// completed.
				if(achievementStates.hasKey(toLoad.id))
				{
					toLoad.percentCompleted = double.Parse(achievementStates.getValue(toLoad.id));
					Debug.Log("achievement " + toLoad.id + " has progress: " + toLoad.percentCompleted);
					toLoad.completed = toLoad.percentCompleted >= 100.0;
				}
				else
				{
					Debug.Log("achievement " + toLoad.id + " has progress: 0.0f");
					toLoad.percentCompleted = 0.0f;
				}
				achievements[(AchievementSystem.ACHIEVEMENT_TYPE)i] = toLoad;
				// don't keep updating achievements on load
				// otherwise they will all be unlocked on reload in the order loaded
				toLoad.ReportProgress(null, true);
			}
		}
		
		/// <summary>
		/// After the state is cleared no key is found, so the reload recreates every entry at 0 and
		/// not completed.
		/// </summary>
		public void ResetAchievements()
		{
			// removes all achievements in the state manager out of memory but doesn't write the file
			// file will get written in OnResultRecieved() of StateManager.cs
			achievementStates.activeObjects.Clear();
			achievements.Clear();
			LoadAchievements();
		}
		
		public bool IsAchievementUnlocked(AchievementSystem.ACHIEVEMENT_TYPE achievementType)
		{
			return achievements[achievementType].completed;
		}
		
		public void Login(AchievementSystem.OnLogin onLogin)
		{
			loggedIn = true;
		}
		
		public void LaunchDashboard()
		{	
			Debug.Log("Local Interface LaunchDashboard called");
			SceneManager.Instance.OnLoadScene(Scene.LocalAchievements);
		}
		
		public void ProgressAchievement(AchievementSystem.ACHIEVEMENT_TYPE type, double percent)
		{
			// Any percentage is stored, including one lower than before; a lower value does not
			// clear an existing completed flag.
			achievements[type].percentCompleted = percent;	
			achievementStates.AddObjectNoSave(achievements[type].id, percent.ToString());
			if(achievements[type].percentCompleted >= 100.0)
			{
				UnlockAchievement(type);
			}
		}
		
		public void Logout()
		{
			loggedIn = false;
		}
		
		public void SyncWithLocalAchievements(List<LocalAchievement> localAchievements)
		{
		}
		
		public string GetLastError()
		{
			return lastError;
		}
	}
