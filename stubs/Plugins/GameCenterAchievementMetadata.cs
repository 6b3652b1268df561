// Stand-in for the GameCircle plug-in's GameCenterAchievementMetadata (an achievement's description; the game only names the type).
public class GameCenterAchievementMetadata
{
}
