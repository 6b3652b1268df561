/*
 * Sets up the shed exterior from chapter flags. On a first visit it opens Earl's conversation
 * popup, and closing that popup records TALKED_TO_EARL, removes Earl and unlocks log book entries.
 * A defused bomb removes the bomb popup, the sparks and the navigation button. A picked-up
 * cannonball is removed on later loads.
 */
using UnityEngine;

public class city_ShedExterior : SceneRoot
{
	private const string CANNON_BALL_PICKED_UP = "CANNON_BALL_PICKED_UP";
	public TextAsset conversationFile;
	
	public AudioClip EarlSting;
	
	public GameObject EarlArt;
	public GameObject EarlsShedTextPopup;
	
	public GameObject BombSparks;
	public GameObject BombNavButton;
	public GameObject cannonBall;
	
	private GameObject earlConversation;
	private ConversationSystem earlConversationSystem;
	
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		// TALKED_TO_EARL lives in the chapter-wide state, so the windy city scene also hides Earl
		// once it is set.
		if(Chapter5.GetChapterSceneState().hasKey("TALKED_TO_EARL"))
		{
			Destroy(EarlArt);
		}
		else
		{			
			startEarlConversation(true);
		}
		
		//Destroy the sparks and hide the bomb image when the player has solved the bomb puzzle
		if(Chapter5.GetChapterSceneState().hasKey("DEFUSED_BOMB"))
		{
			Destroy(EarlsShedTextPopup);
			Destroy(BombSparks);
			Destroy(BombNavButton);
		}
		
		if(SceneState.hasKey(CANNON_BALL_PICKED_UP)) {
			Destroy(cannonBall);	
		}
	}
	
	private void startEarlConversation(bool showPart1) {
		//Create the Conversation dialog
		earlConversation = Instantiate(Resources.Load("prefabs/Popup_conversation")) as GameObject;
		// Parenting the popup to this scene root means it is destroyed along with the scene.
		earlConversation.transform.parent = this.transform;
		
		//Pass in the conversation file to dialog
		earlConversationSystem = earlConversation.GetComponent<ConversationSystem>();
		// The conversation starts from its "start" entry; the three log book entries unlock when
		// the popup is created.
		earlConversationSystem.Initialize(conversationFile, "start");	
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Character, 6);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 36);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 77);
	}
	
	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete();
		// The sting and conversation audio play only on a visit where the conversation was
		// created, because the field stays null otherwise.
		if(earlConversationSystem != null) {
			SoundManager.Instance.PlayClipAtPoint(EarlSting, Vector3.zero, SoundManager.AudioType.MUSIC);
			earlConversationSystem.startPlaySoundIfAppropriate();
		}
		// Checked on every fade-in: whenever the bomb scene has its completed key, the achievement
		// unlock is requested.
		if(StateManager.Instance.GetScene(Scene.city_Bomb.ToString()).hasKey(COMPLETED_KEY))
		{
			AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.JUST_LIKE_IN_THE_ACTION_MOVIES);
		}
	}
	
	private void OnConversationClosed()
	{
		Chapter5.GetChapterSceneState().AddObject("TALKED_TO_EARL", "Y");
		Destroy(EarlArt);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 38);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 40);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 78);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 79);
	}
	
	private void OnFlyFinished(GameObject flyingObject)
	{
		if(flyingObject == cannonBall) {
			SceneState.AddObject(CANNON_BALL_PICKED_UP, "Y");
		}
	}
}
