/// <summary>
/// Declares the calls that game code makes into a platform library. They cover cross-sale and
/// support links, ads, rating and sharing prompts, and analytics events for menus, scenes, chapters
/// and mini-games. They also cover in-app purchase commands, build and device queries, and
/// expansion file location. Only signatures are given, so each implementing class decides how a
/// call is carried out. Most members return void and serve as notifications, while the bool, int,
/// long and string members let callers branch on build type, purchase state or platform values.
/// </summary>
public interface LORVOZALibInterface
{

	void init();

	// Cross-sales
	void showMoreGames();
	void showStrategyGuide();

	// Ads
	void showAd();
	void removeAd();
	void showiSplash();

	// Footer
	void showSupport();
	void showPrivacyPolicy();
	void showTermsOfUse();

	void showTellAFriend(string subjectLine, string hey, string firstLine, string link);
	void promptForRate();

	void showRatePopupNow();

	// achievements
	void achievementGainedEvent(string achievementID);

	// analytics event logging

	// Menus
	void mainMenuShownEvent();
	void mainMenuRateRequested();
	void mainMenuRateOpened();
	void mainMenuRateCancelledEvent();

	void optionsMenuShownEvent();
	
	// scenes and chapters
	void sceneStartEvent(string sceneID);
	void sceneEndEvent(string sceneID);
	void chapterStartEvent(int chapter);
	void chapterEndEvent(int chapter);

	void miniGameStartedEvent(string miniGameName);
	void miniGameCompletedEvent(string miniGameName);
	void miniGameSkippedEvent(string miniGameName);
	
	void gameCompletedEvent();

	// missclicked objects
	void errantTouchesEvent(int numberOfTouches, string sceneID);

	void hintUsedEvent(int numberOfHintsUsed);

	// iAP commands
	void startPurchase();
	void restorePurchase();
	/// <summary>
	/// Takes one product ID, unlike the parameterless variant declared right after it.
	/// </summary>
	void requestPurchaseInformation(string productID);
	void requestPurchaseInformationAuto();
	
	// information methods
	void sendEmail(string recipients, string subject, string body);
	
	void displayBadObjectAlert(string title, string body);
	
	bool isPremium();
	
	bool isGooglePlayBuild();
	bool isAppleDemoBuild();

	void displayAlert(string title, string body);
		
	bool hasSentNewsletter();
	bool hasRatedGame();

	void openedCrossSaleURL(string gameViewed);
	string getURLForOurApp();
	string getPlatformString();

	void printXCodeLog(string message);

	void upSellMenuOpened();
	void upSellMenuClosed();

	void paywallBuyButtonPressed();
	void paywallRestoreButtonPressed();
	void paywallLaterButtonPressed();

	void logOptionsShown();
	void logPurchaseMainMenuShown();
	void logPurchasePayWallShown();

	void setSkipNextResumeMessage();

	void resetAmazonGameCircleAchievements();

	bool isEnglishOnlyBuild();

	bool isCheatModeEnabled();

	bool isTablet();

	void setObbFileLocation( string newObbLocation );

	string getExternalStorageDirectory();

	string getOurPackageName();
	/// <summary>
	/// Returned as int, while the expected file size below is a long.
	/// </summary>
	int getOurBundleVersionCode();

	string getOurDownloadBaseURL();
	/// <summary>
	/// Declared as long, so a size beyond the int range can be returned without overflow.
	/// </summary>
	long getOurExpectedFileSize();

	void softUpSellMenuShown();
	void softUpSellMenuPurchaseCanceled();
	void softUpSellMenuPurchaseAttempted();
	void softUpSellMenuPurchaseSuccessful();
	
	void closeAllActivities();

	void shutDownLORVOZALib();

	bool obbFileIsInObbDirectory();
	bool obbFileIsInDataDirectory();

	void callResumeOnMainActivity();
}
