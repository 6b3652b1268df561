using UnityEngine;

#if UNITY_EDITOR
#elif UNITY_ANDROID
public static class LORVOZALib {
  static LORVOZALibInterface lorvozaLibAdapter = null;
  static LORVOZALibInterface LORVOZALibAdapter {
    get {
      if (lorvozaLibAdapter == null) {
        lorvozaLibAdapter = new LORVOZALibAndroidAdapter();
        LORVOZALibAdapter.init();
      }
      return lorvozaLibAdapter;
    }
  }

  public static void showMoreGames() { LORVOZALibAdapter.showMoreGames(); }
  public static void showStrategyGuide() { LORVOZALibAdapter.showStrategyGuide(); }
  public static void showAd() { LORVOZALibAdapter.showAd(); }
  public static void removeAd() { LORVOZALibAdapter.removeAd(); }
  public static void showiSplash() { LORVOZALibAdapter.showiSplash(); }
  public static void showSupport() { LORVOZALibAdapter.showSupport(); }
  public static void showPrivacyPolicy() { LORVOZALibAdapter.showPrivacyPolicy(); }
  public static void showTermsOfUse() { LORVOZALibAdapter.showTermsOfUse(); }
  public static void showTellAFriend(string subjectLine, string hey, string firstLine, string link) {
    Debug.Log("showTellAFriend called");
    LORVOZALibAdapter.showTellAFriend(subjectLine, hey, firstLine, link);
  }
  public static void promptForRate() { LORVOZALibAdapter.promptForRate(); }
  public static void showRatePopupNow() { LORVOZALibAdapter.showRatePopupNow(); }
  public static void achievementGainedEvent(string achievementID) { LORVOZALibAdapter.achievementGainedEvent(achievementID); }
  public static void paywallBuyButtonPressed() { LORVOZALibAdapter.paywallBuyButtonPressed(); }
  public static void paywallRestoreButtonPressed() { LORVOZALibAdapter.paywallRestoreButtonPressed(); }
  public static void paywallLaterButtonPressed() { LORVOZALibAdapter.paywallLaterButtonPressed(); }
  public static void mainMenuShownEvent() { LORVOZALibAdapter.mainMenuShownEvent(); }
  public static void mainMenuRateOpened() { LORVOZALibAdapter.mainMenuRateOpened(); }
  public static void mainMenuRateRequested() { LORVOZALibAdapter.mainMenuRateRequested(); }
  public static void optionsMenuShownEvent() { LORVOZALibAdapter.optionsMenuShownEvent(); }
  public static void mainMenuRateCancelledEvent() { LORVOZALibAdapter.mainMenuRateCancelledEvent(); }
  public static void sceneStartEvent(string sceneID) { LORVOZALibAdapter.sceneStartEvent(sceneID); }
  public static void sceneEndEvent(string sceneID) { LORVOZALibAdapter.sceneEndEvent(sceneID); }
  public static void chapterStartEvent(int chapter) { LORVOZALibAdapter.chapterStartEvent(chapter); }
  public static void chapterEndEvent(int chapter) { LORVOZALibAdapter.chapterEndEvent(chapter); }
  public static void miniGameStartedEvent(string miniGameName) { LORVOZALibAdapter.miniGameStartedEvent(miniGameName); }
  public static void miniGameCompletedEvent(string miniGameName) { LORVOZALibAdapter.miniGameCompletedEvent(miniGameName); }
  public static void miniGameSkippedEvent(string miniGameName) { LORVOZALibAdapter.miniGameSkippedEvent(miniGameName); }
  public static void gameCompletedEvent() { LORVOZALibAdapter.gameCompletedEvent(); }
  public static void errantTouchesEvent(int numberOfTouches, string sceneID) { LORVOZALibAdapter.errantTouchesEvent(numberOfTouches, sceneID); }
  public static void hintUsedEvent(int numberOfHintsUsed) { LORVOZALibAdapter.hintUsedEvent(numberOfHintsUsed); }
  public static void logOptionsShown() { LORVOZALibAdapter.logOptionsShown(); }
  public static void logPurchaseMainMenuShown() { LORVOZALibAdapter.logPurchaseMainMenuShown(); }
  public static void upSellMenuOpened() { LORVOZALibAdapter.upSellMenuOpened(); }
  public static void upSellMenuClosed() { LORVOZALibAdapter.upSellMenuClosed(); }
  public static void startPurchase(bool fromMainMenu) { LORVOZALibAdapter.startPurchase(); }
  public static void restorePurchase() { LORVOZALibAdapter.restorePurchase(); }
  public static void requestPurchaseInformation(string productID) { LORVOZALibAdapter.requestPurchaseInformation(productID); }
  public static void requestPurchaseInformationAuto() { LORVOZALibAdapter.requestPurchaseInformationAuto(); }
  public static void sendEmail(string recipients, string subject, string body) { LORVOZALibAdapter.sendEmail(recipients, subject, body); }
  public static void displayBadObjectAlert(string title, string body) { LORVOZALibAdapter.displayBadObjectAlert(title, body); }
  public static bool isPremium() { return LORVOZALibAdapter.isPremium(); }
  public static bool isGooglePlayBuild() { return LORVOZALibAdapter.isGooglePlayBuild(); }
  public static bool isAppleDemoBuild() { return false; }
  public static void displayAlert(string title, string body) { }
  public static bool hasSentNewsletter() { return LORVOZALibAdapter.hasSentNewsletter(); }
  public static bool hasRatedGame() { return LORVOZALibAdapter.hasRatedGame(); }
  public static void openedCrossSaleURL(string gameViewed) { }
  public static string getURLForOurApp() { return LORVOZALibAdapter.getURLForOurApp(); }
  public static string getPlatformString() { return "Android Device"; }
  public static void printXCodeLog(string message) { Debug.Log(message); }
  public static void setSkipNextResumeMessage() { LORVOZALibAdapter.setSkipNextResumeMessage(); }
  public static void resetAmazonGameCircleAchievements() { LORVOZALibAdapter.resetAmazonGameCircleAchievements(); }
  public static bool isEnglishOnlyBuild() { return LORVOZALibAdapter.isEnglishOnlyBuild(); }
  public static bool isCheatModeEnabled() { return LORVOZALibAdapter.isCheatModeEnabled(); }
  public static bool isTablet() { return LORVOZALibAdapter.isTablet(); }
  public static void setObbFileLocation(string newObbLocation) { LORVOZALibAdapter.setObbFileLocation(newObbLocation); }
  public static string getOurPackageName() { return LORVOZALibAdapter.getOurPackageName(); }
  public static int getOurBundleVersionCode() { return LORVOZALibAdapter.getOurBundleVersionCode(); }
  public static string getExternalStorageDirectory() { return LORVOZALibAdapter.getExternalStorageDirectory(); }
  public static void softUpSellMenuShown() { LORVOZALibAdapter.softUpSellMenuShown(); }
  public static void softUpSellMenuPurchaseCanceled() { LORVOZALibAdapter.softUpSellMenuPurchaseCanceled(); }
  public static void softUpSellMenuPurchaseAttempted() { LORVOZALibAdapter.softUpSellMenuPurchaseAttempted(); }
  public static void softUpSellMenuPurchaseSuccessful() { LORVOZALibAdapter.softUpSellMenuPurchaseSuccessful(); }
  public static void closeAllActivities() { LORVOZALibAdapter.closeAllActivities(); }
  public static string getOurDownloadBaseURL() { return LORVOZALibAdapter.getOurDownloadBaseURL(); }
  public static long getOurExpectedFileSize() { return LORVOZALibAdapter.getOurExpectedFileSize(); }
  public static void shutDownLORVOZALib() { LORVOZALibAdapter.shutDownLORVOZALib(); }
  public static bool obbFileIsInObbDirectory() { return LORVOZALibAdapter.obbFileIsInObbDirectory(); }
  public static bool obbFileIsInDataDirectory() { return LORVOZALibAdapter.obbFileIsInDataDirectory(); }
  public static void callResumeOnMainActivity() { LORVOZALibAdapter.callResumeOnMainActivity(); }
}
#endif // UNITY_ANDROID
