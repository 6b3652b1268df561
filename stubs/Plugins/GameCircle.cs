// Stand-in for the Amazon GameCircle plug-in's GameCircle: records calls; init reports the service ready.
using UnityEngine;

public static class GameCircle
{
	public static void init(bool supportsAchievements, bool supportsLeaderboards, bool supportsWhispersync, bool supportsWhispersyncBlob)
	{
		Device.Record("GameCircle", "init", new object[] { supportsAchievements, supportsLeaderboards, supportsWhispersync, supportsWhispersyncBlob });
		// This always reports ready a frame later and never raises serviceNotReadyEvent.
		Engine.After(0f, GameCircleManager.OnServiceReady);
	}

	public static void setPopUpLocation(GameCirclePopupLocation location)
	{
		Device.Record("GameCircle", "setPopUpLocation", new object[] { location });
	}

	public static void showAchievementsOverlay()
	{
		Device.Record("GameCircle", "showAchievementsOverlay", new object[0]);
	}

	public static void updateAchievementProgress(string achievementId, float progress)
	{
		Device.Record("GameCircle", "updateAchievementProgress", new object[] { achievementId, progress });
	}
}
