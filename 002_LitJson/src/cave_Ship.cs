/*
 * Scene root for the ship cave, which keeps two flags in SceneState: one set when the pickaxe
 * finishes its flight and one set when the gondola puzzle is solved. On load, these flags decide
 * which objects are destroyed or hidden and whether the hallway exits can be used. Solving the
 * puzzle swaps the lever and gondola to their down versions, plays a video and reopens the exits.
 * Half a second later it unlocks an objective and plays a victory sound.
 */
using System.Collections;
using UnityEngine;

public class cave_Ship : SceneRoot
{
	private const string PICKAXE_STATE	= "PICKAXE_STATE";
	private const string GONDOLA_STATE	= "GONDOLA_STATE";
	
	public GameObject pick;
	public GameObject pickShadow;

	public GameObject leverUp;
	public GameObject leverDown;
	public GameObject gondolaUp;
	public GameObject gondolaDown;

	public TextPopupButton gondolaText;

	public SceneChangeButton[] toHallway;
	
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		if (SceneState.activeObjects.ContainsKey(PICKAXE_STATE))
		{
			Destroy(pick);
			Destroy(pickShadow);
		}
		if (SceneState.activeObjects.ContainsKey(GONDOLA_STATE))
		{
			Destroy(leverUp);
			Destroy(gondolaUp);
			Destroy(gondolaText.gameObject);
		}
		else
		{
			leverDown.active	= false;
			gondolaDown.active	= false;
			foreach(SceneChangeButton scb in toHallway)
				scb.inactive	= true;
		}
	}
	
	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete();
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 29);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 69);
	}
	
	private void OnFlyFinished(object obj)
	{
		GameObject go	= (GameObject) obj;
		if (go.name == pick.name)
			SceneState.AddObject(PICKAXE_STATE, "y");
	}
	
	private void CollectibleInventoryItemFlyStarted(CollectibleInventoryItem obj)
	{
		// The shadow is removed as soon as the flight starts, while the saved flag waits for
		// OnFlyFinished.
		if (obj.name == pick.name)
			Destroy(pickShadow);
	}
	
	private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
	{
		// This runs for any magnifier hit; the hit's item is not checked here.
		StartCoroutine(OnComplete());
	}
	
	private IEnumerator OnComplete()
	{
		SceneState.AddObject(GONDOLA_STATE, "y");
		Destroy(leverUp);
		leverDown.active	= true;
		Bootloader.Instance.playVideo("cave_gondola");
		Destroy(gondolaUp);
		gondolaDown.active	= true;
		foreach(SceneChangeButton scb in toHallway)
			scb.inactive	= false;
		
		yield return new WaitForSeconds(0.5f);
		
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 30);
		
		AudioClip sound	= Resources.Load("Sounds/Effects/puz_victory") as AudioClip;
		AudioSource.PlayClipAtPoint(sound, Vector3.zero);
	}
}
