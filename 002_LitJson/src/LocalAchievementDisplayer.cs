using UnityEngine;

public class LocalAchievementDisplayer : MonoBehaviour
{
	
	public GameObject lockIcon;
	public GameObject unlockedIcon;
	
	public TextProcessor title;
	public TextProcessor description;
	
	public AchievementSystem.ACHIEVEMENT_TYPE ourAchievement;
	
	public string englishTitle;
	public string englishLockedDescription;
	public string englishUnlockedDescription;
	
	
	/// <summary>
	/// Reached only through the BroadcastMessage from LocalAchievements.loadPage, so the method
	/// name must stay "ActivatePage" even though it is private.
	/// </summary>
	private void ActivatePage()
	{
		// set the title
		title.OnSetText(englishTitle);
		
		// set the lock/unlocked stuff
		if(AchievementSystem.Instance.IsAchievementUnlocked(this.ourAchievement))
		{
			lockIcon.SetActive(false);
			unlockedIcon.SetActive(true);
			
			// set the English unlocked description
			description.OnSetText(englishUnlockedDescription);
		}
		else
		{
			lockIcon.SetActive(true);
			unlockedIcon.SetActive(false);
		
			// set the English locked description
			description.OnSetText(englishLockedDescription);
		}
	}
}
