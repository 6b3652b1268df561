/*
 * Plays Phoebe's two-part conversation on load, then hands over the stone key and moves on to the
 * lost pilot scene. Closing the first part starts the second at the checkHeart message, and when
 * that message is displayed the key flies in and is added to the inventory. tryToCloseScene leaves
 * only once the second conversation is closed and the key has either finished flying or is absent.
 * Every conversation start also marks TALKED_TO_PHOEBE in chapter 4 state.
 */
using UnityEngine;
using System.Collections;
public class cave_Phoebe : SceneRoot {
	private const string CHECK_HEART_MESSAGE = "checkHeart";
	private const string STONE_KEY_PICKED_UP = "STONE_KEY_PICKED_UP";
	private const string STONE_KEY_INVENTORY_ITEM = "in_tombstonekey";
	
	public TextAsset conversationFile;
	public AudioClip PhoebeSting;
	
	public GameObject StoneKey = null;
	
	private bool finishedFirstConversation = false;
	private bool keyFinishedFlying = false;
	private bool conversationClosed = false;
	
	private GameObject phoebeConversation;
	private ConversationSystem phoebeConversationSystem;
	
	protected override void OnSceneLoaded () {
		base.OnSceneLoaded ();
		
		if (this.SceneState.hasKey(STONE_KEY_PICKED_UP)) {
			Destroy(this.StoneKey);
		} else {
			// Hidden rather than destroyed so that playStoneKeyFlyAnimation can show it later.
			StoneKey.active = false;
		}
		SoundManager.Instance.PlayClipAtPoint( this.PhoebeSting, Vector3.zero, SoundManager.AudioType.MUSIC);
		startPhoebeConversation( true );
	}
	
	private void startPhoebeConversation( bool showPart1 ) {
		// A new popup instance is created for each part and parented to this scene.
		this.phoebeConversation = Instantiate(Resources.Load("prefabs/Popup_conversation")) as GameObject;
		phoebeConversation.transform.parent = transform;
		phoebeConversationSystem = phoebeConversation.GetComponent<ConversationSystem>();
		
		//these lines would only be used in chapter 4
		Chapter4.GetChapterSceneState().AddObject("TALKED_TO_PHOEBE", "Y");
		if( showPart1 ) {
			this.phoebeConversationSystem.Initialize( this.conversationFile, "start" );
		} else {
			// Setting the flag here makes the next close count as the final one, even if
			// checkHeart is never displayed.
			finishedFirstConversation = true;
			this.phoebeConversationSystem.Initialize( this.conversationFile, CHECK_HEART_MESSAGE );
		}
	}
	
	public override void OnSceneFadeInComplete () {
		base.OnSceneFadeInComplete ();
		if ( this.phoebeConversationSystem != null ) {
			this.phoebeConversationSystem.startPlaySoundIfAppropriate();
		}
		
		AchievementSystem.Instance.UnlockAchievement( AchievementSystem.ACHIEVEMENT_TYPE.FINDING_PRIVATE_PHOEBE );
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Character, 5 );
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Entry, 61 );
	}
	
	private void OnConversationClosed() {
		if ( this.finishedFirstConversation ) {
			conversationClosed = true;
			tryToCloseScene();
		} else {
			//Start second part of conversation:
			startPhoebeConversation( false );
		}
	}
	
	private void OnChatMessageDisplayed( string messageName ) {
		if ( messageName == CHECK_HEART_MESSAGE ) {
			finishedFirstConversation = true;
			// If the key was picked up earlier, it was destroyed on load, so no flight plays and
			// tryToCloseScene relies on its null check.
			if( this.StoneKey != null ) {
				StartCoroutine( playStoneKeyFlyAnimation() );
			}
		}
	}
	
	IEnumerator playStoneKeyFlyAnimation()
	{
		if (this.StoneKey != null) {
			StoneKey.active = true;
			Animation stoneKeyAnimation = this.StoneKey.animation;
			stoneKeyAnimation.Play();
			yield return new WaitForSeconds(stoneKeyAnimation.clip.length);
			InventoryManager.Instance.OnAddItem(cave_Phoebe.STONE_KEY_INVENTORY_ITEM, false);
			keyFinishedFlying = true;
			this.SceneState.AddObject(cave_Phoebe.STONE_KEY_PICKED_UP, "y");
			tryToCloseScene();
		}
	}
	
	private void tryToCloseScene() {
		// Example: if the key was picked up earlier, StoneKey is null, so closing the second
		// conversation alone completes the scene. Otherwise both the key flight and the close are
		// needed, and whichever finishes last gets through.
		if (keyFinishedFlying || StoneKey == null ) {
			if (conversationClosed) {
				OnCompleteScene();
				SceneManager.Instance.OnLoadScene( Scene.cave_Lostpilot, false, true, true, Vignette.None, false, false );
			}
		}
	}
}
