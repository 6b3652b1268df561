/// <summary>
/// What AchievementSystem asks of an achievement service; LocalInterface keeps achievements in the
/// saved state, GameCircleInterface reports them to GameCircle. The file is named apart because
/// AchievementService.cs holds LocalInterface.
/// </summary>
public interface AchievementService
{
	bool isLoggedIn();
	void Login(AchievementSystem.OnLogin onLogin);
	void Logout();
	void LaunchDashboard();
	void UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE achievementType);
	void ProgressAchievement(AchievementSystem.ACHIEVEMENT_TYPE type, double percent);
	bool IsAchievementUnlocked(AchievementSystem.ACHIEVEMENT_TYPE achievementType);
	string GetAchievementName(AchievementSystem.ACHIEVEMENT_TYPE type);
	void ResetAchievements();
	string GetLastError();
}
