/*
 * Handles the shed interior. A book, once collected, can be opened, closed and then sent flying to
 * the log book. A kite string becomes collectible after the find-and-seek finishes, and collecting
 * it plays the victory sound, completes the scene and loads the shed exterior.
 */
using UnityEngine;
using System.Collections;

public class city_Shed : MonoBehaviour
{
	private const string COLLECT_THE_KITE_STRING_MESSAGE = "Collect the KITE STRING";
	
	#region Sheds Info Variables
	public GameObject Book;
    public GameObject KiteString;
	#endregion
	
	#region Audio Variables
	public AudioClip PuzVictorySound;
	#endregion
	
	#region BookObjects
	public GameObject BookClosed;
	public GameObject BookOpen;
	#endregion
	
	#region Built In Functions
	void OnSceneLoaded()
	{
		// Both book states start hidden; BookClosed appears only after the Book object finishes
		// flying.
		BookClosed.SetActiveRecursively(false);
		BookOpen.SetActiveRecursively(false);
	}
	
	void CollectibleInventoryItemFlyStarted(SceneObject itemClicked)
	{
		//kind of unnecessary at this point, left in for future extensibility
		if(itemClicked.gameObject == KiteString) 
		{
			//hide the kite string hint
			HUD.Instance.SetForceHintObject(null);
		}
	}
	
	private void FindAndSeekFinished()
	{		
		CollectibleInventoryItem tempSpring = KiteString.AddComponent<CollectibleInventoryItem>();
		
		// A MeshCollider is added along with the collectible component, giving the kite string a
		// collider to be clicked.
		KiteString.AddComponent<MeshCollider>();

		HUD tempHUD = HUD.Instance;
		tempHUD.SetSpecialMessage(COLLECT_THE_KITE_STRING_MESSAGE);
		tempHUD.SetForceHintObject(tempSpring);
	}
	#endregion
	
	private void OnFlyFinished(GameObject flyingObject)
	{
		if(flyingObject == Book) 
		{
			BookClosed.SetActiveRecursively(true);
			PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 97);
		}
		
		if(flyingObject == KiteString) 
		{
			AudioSource.PlayClipAtPoint(PuzVictorySound, Vector3.zero);
			
			//Load the shed exterior
			this.SendMessage("OnCompleteScene");
			// The exterior loads only after OnCompleteScene has been sent; the windmill scene
			// checks this scene's completion before precaching its video.
			SceneManager.Instance.OnLoadScene(Scene.city_ShedExterior);
		}
	}
	
	private void OnGUIButtonClicked(GUIButton b)
	{
		//Book toggle logic
		if(b.gameObject == BookClosed) {
			// Clicking the closed book opens it; clicking the open book sends it to the log book.
			BookClosed.SetActiveRecursively(false);
			BookOpen.SetActiveRecursively(true);
		}
		
		#region hack
		
		
		if(b.gameObject == BookOpen)
		{
			StartCoroutine(handleBookFlyingSetup());
		}
		
		
		#endregion
		
	}
	
	
	private IEnumerator handleBookFlyingSetup()
	{
		ComplexGuiUtilities.SetActiveRecursively(BookOpen, false);
		ComplexGuiUtilities.SetActiveRecursively(BookClosed, true);
		
		// The book is closed again and scaled to 0.7, then given a LogBookItem with the
		// middle-of-screen and transition scales for a large entry.
		BookClosed.transform.localScale = new Vector3(.7f, .7f, .7f);
		LogBookItem bookClosedLogBookItem = BookClosed.AddComponent<LogBookItem>();
		bookClosedLogBookItem.isLargeLogBookItem = true;
		bookClosedLogBookItem.middleOfScreenScale = new Vector3(.7f, .7f, .7f);
		bookClosedLogBookItem.logBookTransitionScale = new Vector3(.2f, .2f, .2f);
		
		// Waits one frame after adding the component, so Unity runs its startup before startFly is
		// called.
		yield return null;
		
		bookClosedLogBookItem.startFly();
	}
}
