using UnityEngine;
using System.Collections.Generic;

public class TextPopupButton : MonoBehaviour
{
	public SceneState textPopupState;
	
	private int nextIndex;
	
	//This is the array of sounds that will be played whenever they open the text popup
	public AudioClip[] soundsToPlay;
	
	//If set to false, the button won't have any responses at this time, useful to turn off until you pick up something you need
	public bool disabled;
	
	//This is the list of messages that we're displaying.  If we get to the end of this list, we start again from the first message
	public List<string> messagesToDisplay = new List<string>();
	
	protected void Start()
	{
		// The button is put on the Text layer.
		gameObject.layer = LayerMask.NameToLayer("Text"); 
		if (messagesToDisplay.Count <= 0)
		{
			Debug.LogError("TextPopupButton : " + name + " not assigned any messagesToDisplay");
			return;
		}
		// The state key is "TEXT_POPUPS" plus the first message cut to 15 characters, so "Hello"
		// gives "TEXT_POPUPSHello". Buttons whose first messages share their first 15 characters
		// share one SEEN state.
		textPopupState = StateManager.Instance.GetScene("TEXT_POPUPS" + messagesToDisplay[0].Substring(0, messagesToDisplay[0].Length > 15 ? 15 : messagesToDisplay[0].Length));
	}
	
	protected void OnButtonClicked()
	{
		if (!disabled)
		{
			if ( soundsToPlay.Length > 0 )
			{
				AudioSource.PlayClipAtPoint(soundsToPlay[UnityEngine.Random.Range(0, soundsToPlay.Length)], Vector3.zero);
			}
			
			HUD.Instance.DisplayPopupText(messagesToDisplay[nextIndex]);
			// After the last message the cycle returns to the first.
			++nextIndex;
			if (nextIndex >= messagesToDisplay.Count)
			{
				nextIndex = 0;
			}
			// Each popup state counts toward textPopupsSeen only once. The badge unlocks when the
			// count reaches the threshold.
			if (!textPopupState.hasKey("SEEN"))
			{
				textPopupState.AddObject("SEEN", true.ToString());
				SceneManager.CumulativeStats.textPopupsSeen++;
				LORVOZALib.printXCodeLog("SceneManager found a new text popup, total found so far = " + 
				                     SceneManager.CumulativeStats.textPopupsSeen);
				SceneManager.CumulativeStats.ReportTextPopupsSeen();
				if (SceneManager.CumulativeStats.textPopupsSeen >= 
				    SceneManager.CumulativeStats.scoutBadgeThreshold)
				{
					AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.THOROUGHNESS_SCOUT_BADGE);
				}
			}
			
			SendMessageUpwards("TextPopupButtonClicked", gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
