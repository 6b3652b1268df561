// Stand-in for the GameCircle plug-in's GameCenterAchievement (one achievement's progress).
using System;

public class GameCenterAchievement
{
	public string identifier;
	public bool isHidden;
	public bool completed;
	public DateTime lastReportedDate;
	public float percentComplete;

	public GameCenterAchievement(string identifier, bool isHidden, bool completed, DateTime lastReportedDate, float percentComplete)
	{
		this.identifier = identifier;
		this.isHidden = isHidden;
		this.completed = completed;
		this.lastReportedDate = lastReportedDate;
		this.percentComplete = percentComplete;
	}
}
