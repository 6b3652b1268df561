/*
 * Wraps the Facebook and Twitter plugin bindings for Unity on Android. Start initializes both
 * plugins. PostMessageToFacebook posts at once when the cached login flag is set; otherwise it
 * subscribes to the plugin's login events and starts a login. Both login handlers unsubscribe, and
 * the success handler also sets the flag, after which each handler raises its static event for
 * listeners.
 */
using UnityEngine;
using System.Collections;
using System.Net.Sockets;
using System;

public class SocialNetworkingSystem : MonoBehaviour
{
    public static event System.Action facebookLoginSuccess;
    public static event System.Action facebookLoginFailure;

	/// <summary>
	/// Set only in FacebookLoginSuccess and never cleared here.
	/// </summary>
	private bool		isFacebookLoggedIn;


	private static SocialNetworkingSystem instance;
	public static SocialNetworkingSystem Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		// The first instance to wake becomes Instance; later copies stay alive but are not
		// exposed.
		if( instance == null )
			instance = this;
	}

	public bool IsTwitterLoggedIn
	{
		get { return TwitterBinding.isLoggedIn(); }
	}

	public bool IsFacebookLoggedIn
	{
		get { return isFacebookLoggedIn; }
	}

	public static ArrayList FBSessionPermissions
	{
		get { return FacebookBinding.getSessionPermissions(); }
	}

	void Start () 
	{
		string twitterConsumerKey = "YOUR_TWITTER_CONSUMER_KEY";
		string twitterConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";
		string appId = "YOUR_FACEBOOK_APP_ID";
		
		
		FacebookAndroid.init( appId );		
		TwitterAndroid.init( twitterConsumerKey, twitterConsumerSecret );
	}

	public void PostMessageToFacebook( string message, System.Action<string, object> callback )
	{
		// When not logged in, the message is dropped and callback is not called; callers must post
		// again after facebookLoginSuccess fires.
		if( IsFacebookLoggedIn )
		{
		  Debug.Log ("posting " + message);
			Facebook.instance.postMessage(message, callback );
		}
		else
		{
			// Both handlers detach themselves on either outcome, so each login attempt subscribes
			// afresh.
			FacebookManager.loginSucceededEvent += FacebookLoginSuccess;
			FacebookManager.loginFailedEvent += FacebookLoginFailure;

			string[] permissions = new string[] { "email", "publish_stream" };
			FacebookAndroid.loginWithRequestedPermissions( permissions );
		}
	}

	public void FacebookLoginSuccess()
	{
		Debug.Log( "Logged in to facebook!" );
		FacebookManager.loginSucceededEvent -= FacebookLoginSuccess;
		FacebookManager.loginFailedEvent -= FacebookLoginFailure;
		
		// set our status
		isFacebookLoggedIn = true;
		
		// request publish permissions
		string[] permissions = new string[] { "publish_stream" };
		FacebookBinding.reauthorizeWithPublishPermissions( permissions, FacebookSessionDefaultAudience.Friends );
		
		// The null check skips raising the event when nothing has subscribed.
		if( facebookLoginSuccess != null )
			facebookLoginSuccess();
	}

	public void FacebookLoginFailure( string error )
	{
		FacebookManager.loginSucceededEvent -= FacebookLoginSuccess;
		FacebookManager.loginFailedEvent -= FacebookLoginFailure;
		Debug.Log( "Failed to login to Facebook, with error: " + error );
		
		if( facebookLoginFailure != null )
			facebookLoginFailure();
	}
}
