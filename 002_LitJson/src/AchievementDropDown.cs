/*
 * Shows queued achievement unlocks one at a time as an animated drop-down and lets the player
 * share the shown achievement to Facebook or Twitter. AddAchievementToQueue only enqueues. Update
 * dequeues when nothing is open and calls Open, which starts the Close coroutine; Close plays the
 * hide animation and clears isOpen so the next item can appear. The share buttons pause that
 * timer, log in first through event subscriptions when needed, and then instantiate a composer
 * prefab. While a composer exists clicks are ignored, and OnComposerClosed restarts Close.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementDropDown : MonoBehaviour
{
	/// <summary>
	/// Pending unlocks, drained one per opening by Update, so unlocks that arrive during a display
	/// wait their turn instead of interrupting it.
	/// </summary>
	private Queue<AchievementSystem.ACHIEVEMENT_TYPE> achievementQueue = new Queue<AchievementSystem.ACHIEVEMENT_TYPE>();
	public TextProcessor achievementName;
	public float timeOnscreen;
	private string currentAchievementName;
	/// <summary>
	/// Seconds CloseTimeOut waits for a Facebook login reply before hiding the drop-down anyway.
	/// </summary>
	private float closeTimeOut = 6.0f;
	private bool isOpen = false;
	private GameObject composer;
	/// <summary>
	/// True only during the hide animation inside Close; share clicks then leave Close running so
	/// the hide can finish.
	/// </summary>
	private bool hiding = false;
	private bool inTheMiddleOfAFBPost = false;
	
	// amount of time in which we can try to log in with FB without double posting
	private const float FB_LOGIN_BUTTON_TIMEOUT = 15f;
	/// <summary>
	/// Starts one timeout below zero so the first check, Time.time &lt; 0, fails and the very first
	/// click is allowed to log in.
	/// </summary>
	private float lastFBLoginTime = -FB_LOGIN_BUTTON_TIMEOUT;
	
	private void Open(string name)
	{
		LORVOZALib.printXCodeLog("AchievementDropDown.Open called");
		setInTheMiddleOfAFBPost(false);
		isOpen = true;

		// Update passes the enum name, which serves as the translation key; the translated text is
		// kept so the composers receive the displayed name.
		currentAchievementName = LanguageManager.Instance.GetTranslation(name);
		achievementName.OnSetTextNoLocalizing(currentAchievementName);
		animation.Play("achievement_show");
		// Started by string name so StopCoroutine("Close") in the click handler can cancel it,
		// because Unity only stops coroutines by name when they were started by name.
		StartCoroutine("Close");
	}
	
	public void AddAchievementToQueue(AchievementSystem.ACHIEVEMENT_TYPE achievementType)
	{
		LORVOZALib.printXCodeLog("AddAchievementToQueue called for achievement: " + achievementType);
		achievementQueue.Enqueue(achievementType);
		LORVOZALib.printXCodeLog("achievementQueue.Count = " + achievementQueue.Count);
	}
	
	private bool canTryLoggingIntoFBAgain()
	{
		// True for 15 seconds after a login attempt. For example, an attempt at t=20 keeps this
		// true until t=35, so a second click at t=30 is skipped below.
		return Time.time < lastFBLoginTime + FB_LOGIN_BUTTON_TIMEOUT;
	}
	
	/// <summary>
	/// Unity reports a destroyed object as null, so the buttons respond again once the composer
	/// instance has been destroyed.
	/// </summary>
	private void OnGUIButtonClicked(GUIButton b)
	{
		// if the composer is open don't do anything
		if (composer != null)
			return;

		switch(b.name)
		{
			case "facebook":
				// if the achievement is going down, don't let it then
				if (!hiding)
					StopCoroutine("Close");
				
				// If we are already logged in succeed right away	
				if(SocialNetworkingSystem.Instance.IsFacebookLoggedIn || Application.isEditor)
				{
					Debug.Log("oh we are logged into FB so we are good to go");
					PostToFacebook();
					return;
				}
				
				// loging into FB here crashes the app if they are already logging in (don't know why!)
				// so check to make sure we don't double post by accident
				if (!canTryLoggingIntoFBAgain())
				{
					// Recording the attempt time opens the 15-second window; PostToFacebook and
					// FBLoginFail reset it so another attempt is allowed at once.
					lastFBLoginTime = Time.time;
					
					Debug.Log("Oh, we aren't logged into FB we should do that first");
					FacebookManager.loginSucceededEvent += SocialNetworkingSystem.Instance.FacebookLoginSuccess;
					// Both PostToFacebook and FBLoginFail remove these two handlers, so a later
					// login does not trigger another post from this drop-down.
					SocialNetworkingSystem.facebookLoginSuccess += PostToFacebook;
					
					FacebookManager.loginFailedEvent += SocialNetworkingSystem.Instance.FacebookLoginFailure;
					SocialNetworkingSystem.facebookLoginFailure += FBLoginFail;

					string[] parms = new string[] {"email", "publish_stream"};
					FacebookAndroid.loginWithRequestedPermissions( parms );
					
					// If no login reply arrives within closeTimeOut seconds, the drop-down closes
					// anyway; either login outcome stops this coroutine.
					StartCoroutine("CloseTimeOut");
				}
				else
				{
					Debug.Log("Skipping fb login because we are already doing that");
				}
				
				break;
			case "twitter":
				// if the achievement is going down, don't let it then
				if (!hiding)
					StopCoroutine("Close");
				
				if(SocialNetworkingSystem.Instance.IsTwitterLoggedIn || Application.isEditor)
				{
					PostToTwitter();
					return;
				}

				TwitterAndroidManager.loginDidSucceedEvent += TwitterLoginSucceededEvent;
				TwitterAndroidManager.loginDidFailEvent+=TwitterLoginFailedEvent;
				TwitterAndroid.showLoginDialog();
				break;
		}
	}
	
	public void OnComposerClosed()
	{
		LORVOZALib.printXCodeLog("OnComposerClosed called");
		StartCoroutine("Close");		
	}
	
	private void FBLoginFail()
	{
		Debug.Log("FBLoginFail called");
		// Clearing the timestamp lets the player press the Facebook button again immediately after
		// a failed login.
		lastFBLoginTime = -FB_LOGIN_BUTTON_TIMEOUT;
		SocialNetworkingSystem.facebookLoginSuccess -= PostToFacebook;
		SocialNetworkingSystem.facebookLoginFailure -= FBLoginFail;
		StopCoroutine("CloseTimeOut");
		StartCoroutine("Close");
	}
	
	public void setInTheMiddleOfAFBPost(bool newValue)
	{
		LORVOZALib.printXCodeLog("setInTheMiddleOfAFBPost called newValue = " + newValue);
		inTheMiddleOfAFBPost = newValue;
	}
	
	private void PostToFacebook()
	{
		LORVOZALib.printXCodeLog("PostToFacebook called");
		// Open resets this flag to false for each new achievement; it is otherwise set through the
		// public setInTheMiddleOfAFBPost.
		if (inTheMiddleOfAFBPost)
		{
			LORVOZALib.printXCodeLog("we are already in the middle of posting to FB so we shouldn't start again");
			return;
		}
		
		lastFBLoginTime = -FB_LOGIN_BUTTON_TIMEOUT;
		SocialNetworkingSystem.facebookLoginSuccess -= PostToFacebook;
		SocialNetworkingSystem.facebookLoginFailure -= FBLoginFail;
		StopCoroutine("CloseTimeOut");
		
		// Assigning composer here is what makes OnGUIButtonClicked ignore further clicks while the
		// composer is up.
		composer = Instantiate(Resources.Load("Prefabs/SocialComposers/FacebookComposer")) as GameObject;
		FacebookComposer fbComposer = composer.GetComponent<FacebookComposer>();
		fbComposer.setAchievementName(currentAchievementName);
	}
	
	private void TwitterLoginSucceededEvent(string username)
	{
		Debug.Log("LoginSucceededEvent called, username = " + username);
		TwitterAndroidManager.loginDidSucceedEvent -= TwitterLoginSucceededEvent;
		TwitterAndroidManager.loginDidFailEvent -= TwitterLoginFailedEvent;
		PostToTwitter();
	}
	
	private void TwitterLoginFailedEvent(string error)
	{
		Debug.Log("login failed: " + error);
		TwitterAndroidManager.loginDidSucceedEvent -= TwitterLoginSucceededEvent;
		TwitterAndroidManager.loginDidFailEvent -= TwitterLoginFailedEvent;
		StartCoroutine("Close");
	}

	private void PostToTwitter()
	{
		composer = Instantiate(Resources.Load("Prefabs/SocialComposers/TwitterComposer")) as GameObject;
		TwitterComposer twitterComposer = composer.GetComponent<TwitterComposer>();
		twitterComposer.setAchievementName(currentAchievementName);
	}

	public void Update()
	{
		// isOpen stays true from Open until Close finishes the hide animation, so only one
		// drop-down is on screen at a time.
		if(!isOpen && achievementQueue.Count > 0)
		{
			AchievementSystem.ACHIEVEMENT_TYPE type = achievementQueue.Dequeue();
			Open(type.ToString());
		}
	}
	
	IEnumerator CloseTimeOut()
	{
		LORVOZALib.printXCodeLog("AchievementDropDown CloseTimeOut called");
		yield return new WaitForSeconds(closeTimeOut);	
		StartCoroutine("Close");
	}
	IEnumerator Close()
	{
		LORVOZALib.printXCodeLog("AchievementDropDown Close called");
		// Waits for the show animation plus the on-screen time. For example, a 0.5 s show with
		// timeOnscreen 3 starts hiding 3.5 s after Close begins.
		yield return new WaitForSeconds(animation["achievement_show"].length + timeOnscreen);
		animation.Play("achievement_hide");
		hiding = true;
		yield return new WaitForSeconds(animation["achievement_hide"].length);
		// Clearing isOpen only after the hide animation ends lets Update open the next queued
		// achievement without overlapping the current one.
		isOpen = false;
		hiding = false;
	}
}
