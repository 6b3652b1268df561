/*
 * Adapts the game's platform-neutral library interface to Android. Most methods forward by name to
 * static Java methods through one shared AndroidJavaClass handle, while purchases go through
 * either the Google Play billing plugin or the Amazon in-app purchase plugin. init chooses the
 * store once, using LORVOZALib.isGooglePlayBuild, and subscribes this instance's responders to
 * that store's events. startPurchase, restorePurchase and the verified-signature responder choose
 * the store again through the Java isGooglePlayApp call. Store callbacks set or clear the
 * in-memory upgrade flag and report success or failure to LORVOZALibEventListener.Instance, and
 * isPremium combines that flag with the Java side's own premium check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Store events reach these responders only after init has subscribed them, so init must run before
/// any purchase or restore call. Each extra init call adds another subscription, and every
/// responder would then run once per call.
/// </summary>
public class LORVOZALibAndroidAdapter : LORVOZALibInterface
{
	// Path to the integration class in the jar file.
	private const string PATH_TO_INTEGRATION_CLASS = "com.dravador.DevilsTriangleIntegration";
	
	// Google Play base64 representation of the public key
	// used when communicating with Google Play.
	public const string GOOGLE_PLAY_ACCOUNT_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	
	/// <summary>
	/// Product identifiers. They are sent when starting a purchase and are matched by substring
	/// against signed data, SKUs and receipts in the responders below.
	/// </summary>
	public const string GOOGLE_PLAY_GAME_UNLOCK_CODE = "com.dalrivel.google.dtfree.seunlock";
	public const string AMAZON_GAME_UNLOCK_CODE = "com.dalrivel.amazon.hedtfree.seunlock";
	
	
	/// <summary>
	/// Set true by Google success or verified signature, by Amazon success, by "Already Entitled"
	/// and by a matching restored receipt. Cleared by cancel, refund and the revoked-SKU check. It
	/// starts false on every new instance, so premium status after a launch depends on the restore
	/// flow or the Java check.
	/// </summary>
	private bool isFreeVersionThatUpgraded = false;
	
	
	/// <summary>
	/// Static, so every instance shares one handle to the Java class; it is created when the
	/// class's static fields are first initialized.
	/// </summary>
	private static AndroidJavaClass integrationClass = new AndroidJavaClass( PATH_TO_INTEGRATION_CLASS );
	
	/// <summary>
	/// Starts true and is cleared by the first item data response, so only that response triggers
	/// recoverAllPurchases; later responses only log.
	/// </summary>
	public static bool isFirstTimeitemDataRequestFinishedEvent_ResponderWasCalled = true;
	

	public void init()
	{
		if( LORVOZALib.isGooglePlayBuild() )
		{
			Debug.Log ( "Intializing IABAndroid" );
			
			IABAndroid.enableLogging( true );
			IABAndroid.init( GOOGLE_PLAY_ACCOUNT_PUBLIC_KEY );
			
			
			IABAndroidManager.billingSupportedEvent += billingSupportedEvent_Responder;
			IABAndroidManager.purchaseSucceededEvent += purchaseSucceededEvent_Responder;
			IABAndroidManager.purchaseSignatureVerifiedEvent += purchaseSignatureVerifiedEvent_Responder;
			IABAndroidManager.purchaseSignatureVerificationFailedEvent += purchaseSignatureVerificationFailedEvent_Responder;
			IABAndroidManager.purchaseCancelledEvent += purchaseCancelledEvent_Responder;
			IABAndroidManager.confirmationFailedEvent += confirmationFailedEvent_Responder;
			IABAndroidManager.purchaseRefundedEvent += purchaseRefundedEvent_Responder;
			IABAndroidManager.purchaseFailedEvent += purchaseFailedEvent_Responder;
			IABAndroidManager.transactionsRestoredEvent += transactionsRestoredEvent_Responder;
			IABAndroidManager.transactionRestoreFailedEvent += transactionRestoreFailedEvent_Responder;
		}
		else
		{
			Debug.Log ( "Initializing Amazon responders" );
			AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent_Responder;
			AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent_Responder;
			AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent_Responder;
			AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent_Responder;
			AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent_Responder;
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent_Responder;
			AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent_Responder;
			AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent_Responder;
			
			// On Amazon the restore chain starts here: the item data request's finished event
			// calls recoverAllPurchases, whose result arrives in
			// purchaseUpdatesRequestSuccessfulEvent_Responder.
			string[] COOL_ITEMS = new string[] { AMAZON_GAME_UNLOCK_CODE };
			AmazonIAP.initiateItemDataRequest(COOL_ITEMS );
		}
	}
	
	/// <summary>
	/// Restore is requested whether isSupported is true or false; the value is only logged.
	/// </summary>
	private void billingSupportedEvent_Responder( bool isSupported )
	{
		Debug.Log ( "billingSupportedEvent_Responder called, isSupported = " + isSupported );
		IABAndroid.restoreTransactions();
		
	}
	
	private void purchaseSucceededEvent_Responder( string itemID, string developerPayload )
	{
		Debug.Log ( "purchaseSucceededEvent_Responder called, itemID = " + itemID + ", developerPayload = " + developerPayload );
		// The itemID is not checked here, unlike the verified-signature path, which matches the
		// unlock code and records ReportedPurchase.
		isFreeVersionThatUpgraded = true;
		LORVOZALibEventListener.Instance.PurchaseSuccess( string.Empty );
	}
	
	private void purchaseSignatureVerificationFailedEvent_Responder( Hashtable jsonResults )
	{
		Debug.Log ( "purchaseSignatureVerificationFailedEvent_Responder called, jsonResults = " + jsonResults );
		// Each key is cast to string by the foreach, so a non-string key would throw
		// InvalidCastException.
		foreach( string curKey in jsonResults.Keys )
		{
			Debug.Log ( "curKey = " + curKey + " -> Value = " + jsonResults[curKey] );
		}
		LORVOZALibEventListener.Instance.PurchaseFailed( string.Empty );
	}
	
	private void purchaseSignatureVerifiedEvent_Responder( Hashtable jsonResults )
	{
		Debug.Log ( "purchaseSignatureVerifiedEvent_Responder called, jsonResults = " + jsonResults );
		
		// Asks the Java side on every call rather than using the LORVOZALib check that init used.
		if( isGooglePlayBuild() )
		{
			if( jsonResults.ContainsKey ("signedData") )
			{
				// Direct cast; a non-string value under "signedData" would throw instead of
				// reporting failure.
				string signedData = (string)jsonResults["signedData"];
				Debug.Log ( "signedData = " + signedData );
				// Substring match: any signed data that contains the unlock code anywhere counts
				// as the upgrade purchase.
				if( signedData.Contains( GOOGLE_PLAY_GAME_UNLOCK_CODE ) )
				{
					isFreeVersionThatUpgraded = true;
					LORVOZALibEventListener.Instance.PurchaseSuccess( string.Empty );
					// The ReportedPurchase preference is shared with the Amazon success responder,
					// so reportPurchaseSuccessful is sent at most once while that key exists,
					// whichever store reported first.
					if( !PlayerPrefs.HasKey( "ReportedPurchase" ) )
					{
						PlayerPrefs.SetString( "ReportedPurchase", "yes" );
						integrationClass.CallStatic( "reportPurchaseSuccessful" );
					}
				}
				else
				{
					LORVOZALibEventListener.Instance.PurchaseFailed( string.Empty );
				}
			}
			else
			{
				LORVOZALibEventListener.Instance.PurchaseFailed( string.Empty );
			}
		}
		else
		{
			Debug.Log ( "Not google play build" );
		}
	}
	
	private void purchaseCancelledEvent_Responder( string itemID, string developerPayload )
	{
		Debug.Log ( "purchaseCancelledEvent_Responder called, itemID = " + itemID + ", developerPayload = " + developerPayload );
		// Clearing the flag leaves isPremium to the Java isPremiumVersion check alone.
		isFreeVersionThatUpgraded = false;
		LORVOZALibEventListener.Instance.PurchaseFailed( string.Empty );
	}
	
	private void confirmationFailedEvent_Responder( string itemID, string developerPayload )
	{
		Debug.Log ( "confirmationFailedEvent_Responder called, itemID = " + itemID + ", developerPayload = " + developerPayload );
		LORVOZALibEventListener.Instance.PurchaseFailed( string.Empty );
	}
	
	private void purchaseRefundedEvent_Responder( string itemID, string developerPayload )
	{
		Debug.Log ( "purchaseRefundedEvent_Responder called, itemID = " + itemID + ", developerPayload = " + developerPayload );
		// A refund revokes the upgrade for this session in the same way as a cancel.
		isFreeVersionThatUpgraded = false;
		LORVOZALibEventListener.Instance.PurchaseFailed( string.Empty );
	}
	
	/// <summary>
	/// This two-argument overload is bound to the Google Play failure event. The one-argument
	/// overload further down is bound to the Amazon failure event.
	/// </summary>
	private void purchaseFailedEvent_Responder( string itemID, string developerPayload )
	{
		Debug.Log ( "purchaseFailedEvent_Responder called, itemID = " + itemID + ", developerPayload = " + developerPayload );
		LORVOZALibEventListener.Instance.PurchaseFailed( string.Empty );
	}
	
	private void transactionsRestoredEvent_Responder()
	{
		Debug.Log ( "transactionsRestoredEvent_Responder called" );
		
	}
	
	private void transactionRestoreFailedEvent_Responder( string reason )
	{
		Debug.Log ( "transactionRestoreFailedEvent_Responder called, reason = " + reason );
	}
	
	public void itemDataRequestFailedEvent_Responder()
	{
		Debug.Log ( "itemDataRequestFailedEvent_Responder called" );
	}
	
	/// <summary>
	/// Only logs the returned data, apart from starting purchase recovery once. A null list would
	/// throw before that point.
	/// </summary>
	public void itemDataRequestFinishedEvent_Responder( List<string> skus, List<AmazonItem> items )
	{
		Debug.Log ( "itemDataRequestFinishedEvent_Responder called" );
		for( int index = 0; index < skus.Count; index++ )
		{
			Debug.Log ( "sku " + index + ": " + skus[index] );
		}
		
		for( int index = 0; index < items.Count; index++ )
		{
			Debug.Log ( "item " + index + ": " + items[index] );
		}
		
		if( isFirstTimeitemDataRequestFinishedEvent_ResponderWasCalled )
		{
			isFirstTimeitemDataRequestFinishedEvent_ResponderWasCalled = false;
			AmazonIAP.recoverAllPurchases();
		}
	}
	
	/// <summary>
	/// Amazon failure handler. An exact, case-sensitive match on "Already Entitled" is treated as
	/// ownership of the item and reported as success. Any other reason is passed on unchanged.
	/// </summary>
	public void purchaseFailedEvent_Responder( string reason )
	{
		Debug.Log ( "purchaseFailedEvent_Responder called, reason = " + reason );
		if( reason == "Already Entitled" )
		{
			isFreeVersionThatUpgraded = true;
			LORVOZALibEventListener.Instance.PurchaseSuccess( string.Empty );
		}
		else
		{
			Debug.Log ( "Telling LORVOZAEventListener that the purchase failed" );
			LORVOZALibEventListener.Instance.PurchaseFailed( reason );
		}
	}
	
	public void purchaseSuccessfulEvent_Responder( AmazonReceipt purchaseRecipt )
	{
		Debug.Log ( "purchaseSuccessfulEvent_Responder called, purchaseRecipt = " + purchaseRecipt );
		isFreeVersionThatUpgraded = true;
		
		LORVOZALibEventListener.Instance.PurchaseSuccess( string.Empty );
		// The same once-only reporting guard as in the Google verified-signature path.
		if( !PlayerPrefs.HasKey( "ReportedPurchase" ) )
		{
			PlayerPrefs.SetString( "ReportedPurchase", "yes" );
			integrationClass.CallStatic( "reportPurchaseSuccessful" );
		}
	}
	
	public void purchaseUpdatesRequestFailedEvent_Responder()
	{
		Debug.Log ( "purchaseUpdatesRequestFailedEvent_Responder called" );
	}
	
	/// <summary>
	/// Runs in two passes. The SKU pass can clear an already-true flag, and the receipt pass can
	/// set it again. Example: flag true, skus = [unlock code], items = [] leaves the flag false and
	/// reports failure. Adding a receipt with the unlock code sets the flag back to true and
	/// reports success.
	/// </summary>
	public void purchaseUpdatesRequestSuccessfulEvent_Responder( List<string> skus, List<AmazonReceipt> items )
	{
		Debug.Log ( "purchaseUpdatesRequestSuccessfulEvent_Responder called" );
		Debug.Log ( "skus.Count = " + skus.Count );
		Debug.Log ( "items.Count = " + items.Count );
		
		for( int index = 0; index < skus.Count; index++ )
		{
			Debug.Log ( "sku " + index + ": " + skus[index] );
			// if skus contains our code and isFreeVersionThatUpgraded was set to true, then that means our Upgrade 
			// was revoked, so clear isFreeVersionThatUpgraded 
			if( skus[index].Contains( AMAZON_GAME_UNLOCK_CODE ) && isFreeVersionThatUpgraded )
			{
				Debug.Log ( "Oh, found SKU that was revoked" );
				isFreeVersionThatUpgraded = false;
			}
			else
			{
				Debug.Log ( "Oh, SKU doesn't indicate that our upgrade was reovked" );
			}
		}
		
		// Tracks whether any receipt matched, so that failure is reported only once, after the
		// whole list has been checked.
		bool didPurchaseNonConsumableItem = false;
		for( int index = 0; index < items.Count; index++ )
		{
			Debug.Log ( "item " + index + ": " + items[index] );
			AmazonReceipt purchaseRecipt = items[index];
			if( purchaseRecipt.sku.Contains( AMAZON_GAME_UNLOCK_CODE ) )
			{
				Debug.Log ( "oh boy SKU contains com.dalrivel.amazon.hedtfree.seunlock" );
				isFreeVersionThatUpgraded = true;
				didPurchaseNonConsumableItem = true;
				// Reported once per matching receipt, so two matching receipts give two success
				// calls.
				LORVOZALibEventListener.Instance.PurchaseSuccess( string.Empty );
			}
			else
			{
				Debug.Log ( "oh SKU does not contain com.dalrivel.amazon.hedtfree.seunlock" );
			}
		}
		
		// Also taken when the receipt list is empty, so a restore with nothing bought reports a
		// purchase failure.
		if( !didPurchaseNonConsumableItem )
		{
			LORVOZALibEventListener.Instance.PurchaseFailed( string.Empty );
		}
	}
	
	public void onSdkAvailableEvent_Responder( bool debugMode )
	{
		Debug.Log ( "onSdkAvailableEvent_Responder called, debugMode = " + debugMode );
	}
	
	public void onGetUserIdResponseEvent_Responder( string userID )
	{
		Debug.Log ( "onSdkAvailableEvent_Responder called, userID = " + userID );
	}
	
	
	public void showMoreGames()
	{
		integrationClass.CallStatic( "showMoreGames" );
	}
	
	public void showStrategyGuide()
	{
		
	}
	
	public void showAd()
	{
		integrationClass.CallStatic( "showAd" );
	}
	
	public void removeAd()
	{
		integrationClass.CallStatic( "removeAd" );
	}
	
	public void showiSplash()
	{
		integrationClass.CallStatic( "openISplashNewsletter");
	}
	
	public void showSupport()
	{
		// Language code sent to the Java side: EN when the build is English-only. Otherwise the
		// system language maps to FR, DE, NL, ES or JP, and any other language falls back to EN.
		if( isEnglishOnlyBuild() )
		{
			integrationClass.CallStatic( "showSupport", "EN" );
		}
		else
		{
			switch (Application.systemLanguage)
			{
			case SystemLanguage.French:
				integrationClass.CallStatic( "showSupport", "FR" );
				break;
			case SystemLanguage.German:
				integrationClass.CallStatic( "showSupport", "DE" );
				break;
			case SystemLanguage.Dutch:
				integrationClass.CallStatic( "showSupport", "NL" );
				break;
			case SystemLanguage.Spanish:
				integrationClass.CallStatic( "showSupport", "ES" );
				break;
			case SystemLanguage.Japanese:
				integrationClass.CallStatic( "showSupport", "JP" );
				break;
			default:
				integrationClass.CallStatic( "showSupport", "EN" );
				break;
			}
		}
	}
	
	public void showPrivacyPolicy()
	{
		integrationClass.CallStatic( "showPrivacyPolicy" );
	}
	
	public void showTermsOfUse()
	{
		integrationClass.CallStatic( "showTermsOfUse" );
	}
	
	public void showTellAFriend( string subjectLine, string hey, string firstLine, string link )
	{
		Debug.Log ( "showTellAFriend called: subjectLine = " + subjectLine + ", hey = " + hey + ", firstLine = " + firstLine + ", link = " + link );
		string appURL = getURLForOurApp();
		// Builds an HTML body, inserting the arguments unchanged. Example: hey "Hi", firstLine
		// "Try it", link "Get it" and app URL U give Hi<br/><br/>Try it<br/><a href="U">Get
		// it</a><br/><br/>U.
		string sanitizedBody = hey + "<br/>" + "<br/>" + firstLine + "<br/>" + "<a href=\"" + appURL + "\">" + link + "</a>" + "<br/>" + "<br/>" + appURL;
		// Recipients are left empty, and the same Java method is used by sendEmail and
		// displayBadObjectAlert.
		integrationClass.CallStatic( "openEmailClient", string.Empty, subjectLine, sanitizedBody, true );
		integrationClass.CallStatic( "logTellAFriendTapped" );
	}
	
	public void promptForRate()
	{
		integrationClass.CallStatic( "significantEventHappened" );
	}
	
	public void showRatePopupNow()
	{
		integrationClass.CallStatic( "showRatePopupNow" );
	}
	
	/// <summary>
	/// Sends the same Java event as logPurchasePayWallShown.
	/// </summary>
	public void upSellMenuOpened()
	{
		integrationClass.CallStatic( "logPurchasePayWallShown" );
	}
	
	public void upSellMenuClosed()
	{
		integrationClass.CallStatic( "logPurchasePayWallClosed" );
	}

	public void paywallBuyButtonPressed()
	{
		integrationClass.CallStatic( "paywallBuyButtonPressed" );
	}
	
	public void paywallRestoreButtonPressed()
	{
		integrationClass.CallStatic( "paywallRestoreButtonPressed" );
	}
	
	public void paywallLaterButtonPressed()
	{
		integrationClass.CallStatic( "paywallLaterButtonPressed" );
	}
	
	public void achievementGainedEvent(string achievementID)
	{
		integrationClass.CallStatic( "achievementGainedEvent", achievementID );
	}
	
	public void mainMenuShownEvent()
	{
		integrationClass.CallStatic( "mainMenuShownEvent" );
	}
	
	public bool hasRatedGame()
	{	
		// The generic type must match the Java method's return type, or the JNI call fails at run
		// time. The same holds for every typed CallStatic below.
		return integrationClass.CallStatic<bool>( "hasRated" );
	}
	
	public void mainMenuRateRequested()
	{
		integrationClass.CallStatic( "mainMenuRateRequested" );
	}
	
	public void mainMenuRateOpened()
	{
		integrationClass.CallStatic( "mainMenuRateOpened" );
	}
	
	public void mainMenuRateCancelledEvent()
	{
		integrationClass.CallStatic( "mainMenuRateCancelledEvent" );
	}
	
	/// <summary>
	/// Sends the same Java event as logOptionsShown.
	/// </summary>
	public void optionsMenuShownEvent()
	{
		integrationClass.CallStatic( "logOptionsShown" );
	}

	public void sceneStartEvent( string sceneID )
	{
		integrationClass.CallStatic( "sceneStartEvent", sceneID );
	}

	public void sceneEndEvent( string sceneID )
	{
		integrationClass.CallStatic( "sceneEndEvent", sceneID );
	}

	public void chapterStartEvent( int chapter )
	{
		// The int is boxed and passed as a Java int argument, as in the other numeric event calls.
		integrationClass.CallStatic( "chapterStartEvent", chapter );
	}

	public void chapterEndEvent( int chapter )
	{
		integrationClass.CallStatic( "chapterEndEvent", chapter );
	}

	public void miniGameStartedEvent( string miniGameName )
	{
		integrationClass.CallStatic( "miniGameStartedEvent", miniGameName );
	}

	public void miniGameCompletedEvent( string miniGameName )
	{
		integrationClass.CallStatic( "miniGameCompletedEvent", miniGameName );
	}

	public void miniGameSkippedEvent( string miniGameName )
	{
		integrationClass.CallStatic( "miniGameSkippedEvent", miniGameName );
	}

	public void gameCompletedEvent()
	{
		integrationClass.CallStatic( "gameCompletedEvent" );
	}

	public void errantTouchesEvent( int numberOfTouches, string sceneID )
	{
		integrationClass.CallStatic( "errantTouchesEvent", numberOfTouches, sceneID );
	}

	public void hintUsedEvent( int numberOfHintsUsed )
	{
		integrationClass.CallStatic( "hintUsedEvent", numberOfHintsUsed );
	}

	public void logOptionsShown()
	{
		integrationClass.CallStatic( "logOptionsShown" );
	}
	
	public void logPurchaseMainMenuShown()
	{
		integrationClass.CallStatic( "logPurchaseMainMenuShown" );
	}

	public void logPurchasePayWallShown()
	{
		integrationClass.CallStatic( "logPurchasePayWallShown" );
	}

	/// <summary>
	/// Returns at once; the outcome arrives later through the responders that init subscribed.
	/// </summary>
	public void startPurchase()
	{
		if( isGooglePlayBuild() )
		{
			IABAndroid.purchaseProduct( GOOGLE_PLAY_GAME_UNLOCK_CODE );
		}
		else
		{
			AmazonIAP.initiatePurchaseRequest( AMAZON_GAME_UNLOCK_CODE );
		}
	}
	
	/// <summary>
	/// Results come back through the responders. On Amazon a restore with no unlock receipt is
	/// reported as a purchase failure.
	/// </summary>
	public void restorePurchase()
	{
		if( isGooglePlayBuild() )
		{
			IABAndroid.restoreTransactions();
		}
		else
		{
			AmazonIAP.recoverAllPurchases();
		}
	}
	
	public void requestPurchaseInformation( string productID )
	{

	}

	public void requestPurchaseInformationAuto()
	{
	
	}
	
	public void sendEmail( string recipients, string subject, string body ) 
	{
		integrationClass.CallStatic( "openEmailClient", recipients, subject, body, true );
	}

	public void displayBadObjectAlert( string title, string body)
	{
		// Fixed recipients, and the last argument is false, unlike the true passed by sendEmail
		// and showTellAFriend.
		integrationClass.CallStatic( "openEmailClient",
		                            "qa@studio.example, producer@publisher.example",
		                            title,
		                            body,
		                            false );
	}
	
	public bool isPremium()
	{
		// Short-circuits: when the flag is already true, the Java premium check is not called.
		return( isFreeVersionThatUpgraded || integrationClass.CallStatic<bool>( "isPremiumVersion" ) );
	}
	
	public bool isGooglePlayBuild()
	{
		// Queried through JNI on every call; startPurchase and restorePurchase depend on it to
		// choose the store.
		return integrationClass.CallStatic<bool>( "isGooglePlayApp" );
	}

	public bool isAppleDemoBuild()
	{
		// Constant for this platform adapter.
		return false;
	}

	public bool hasSentNewsletter()
	{
		return integrationClass.CallStatic<bool>( "hasSentNewsletter" );
	}

	public void openedCrossSaleURL( string gameViewed )
	{

	}

	public void printXCodeLog( string message )
	{

	}

	public void displayAlert( string title, string body)
	{
		
	}

	public string getURLForOurApp()
	{
		return integrationClass.CallStatic<string>( "getURLForOurApp" );
	}

	public string getPlatformString()
	{
		return "Android";
	}
	
	public void setSkipNextResumeMessage()
	{
		integrationClass.CallStatic( "setSkipNextResumeMessage" );
	}
	
	public void resetAmazonGameCircleAchievements()
	{
		integrationClass.CallStatic( "resetAmazonGameCircleAchievements" );
	}

	public bool isEnglishOnlyBuild()
	{
		// Constant true, so showSupport sends EN on every call.
		return true;
	}
	
	public bool isCheatModeEnabled()
	{
		// Constant false for this adapter.
		return false;
	}
	
	public bool isTablet()
	{
		return integrationClass.CallStatic<bool>( "isTablet" );
	}

	public void setObbFileLocation( string newObbLocation )
	{
		// Passes the new location to the Java side, which also answers the two obbFileIs checks
		// below.
		integrationClass.CallStatic( "setObbFileLocation", newObbLocation );
	}
	
	public String getOurPackageName()
	{
		return integrationClass.CallStatic<string>( "getOurPackageName" );
	}

	public int getOurBundleVersionCode()
	{
		// Read as an int; the Java method must return an int.
		return integrationClass.CallStatic<int>( "getOurBundleVersionCode" );
	}

	public String getExternalStorageDirectory()
	{
		return integrationClass.CallStatic<string>( "getExternalStorageDirectory" );
	}
	
	public void softUpSellMenuShown()
	{
		integrationClass.CallStatic( "softUpSellMenuShown" );
	}
	
	public void softUpSellMenuPurchaseCanceled()
	{
		integrationClass.CallStatic( "softUpSellMenuPurchaseCanceled" );
	}
	
	public void softUpSellMenuPurchaseAttempted()
	{
		integrationClass.CallStatic( "softUpSellMenuPurchaseAttempted" );
	}
	
	public void softUpSellMenuPurchaseSuccessful()
	{
		integrationClass.CallStatic( "softUpSellMenuPurchaseSuccessful" );
	}

	public void closeAllActivities()
	{
		integrationClass.CallStatic( "closeAllActivities" );
	}

	public String getOurDownloadBaseURL()
	{
		return integrationClass.CallStatic<string>( "getOurDownloadBaseURL" );
	}
	
	public long getOurExpectedFileSize()
	{
		// Read as a long; the Java method must return a long.
		return integrationClass.CallStatic<long>( "getOurExpectedFileSize" );
	}
	
	/// <summary>
	/// Forwards the shutdown to Java only. Store event subscriptions made by init stay in place.
	/// </summary>
	public void shutDownLORVOZALib()
	{
		integrationClass.CallStatic( "shutDownLORVOZALib" );
	}
	
	public bool obbFileIsInObbDirectory()
	{
		return integrationClass.CallStatic<bool>( "obbFileIsInObbDirectory" );
	}
	
	public bool obbFileIsInDataDirectory()
	{
		return integrationClass.CallStatic<bool>( "obbFileIsInDataDirectory" );
	}
	
	public void callResumeOnMainActivity()
	{
		integrationClass.CallStatic( "callResumeOnMainActivity" );
	}
}
