/*
 * Runs the toolkit puzzle. Any magnifier drop opens the lid, which enables the knob's collider so
 * it can be collected. The open state is saved. The puzzle completes when the knob's flight
 * finishes.
 */
using UnityEngine;

public class sub_toolkit : VignetteRoot
{
	private const string TOOLKIT_STATE="TOOLKIT_STATE";
	
	public GameObject lid;
	public bool open;
	public GameObject KnobToCollect;
	public AudioClip onOpenSound;
	
	protected override void OnVignetteLoaded(SceneRoot sceneRoot)
	{
		base.OnVignetteLoaded(sceneRoot);
		Load();
		
		if (open)
		{
			Destroy(lid);
		}
		else
		{
			// While closed, the knob's collider is off so it cannot be picked up through the lid.
			KnobToCollect.GetComponentInChildren<Collider>().enabled = false;
		}
	}
	
	void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
	{
		// Opens for any item drop; the item is not checked.
		open=true;
		PlayAudio(onOpenSound);
		
		KnobToCollect.GetComponentInChildren<Collider>().enabled = true;
		Destroy(lid);
		
		Save();
	}
	
	void PlayAudio(AudioClip clip)
	{
		AudioSource.PlayClipAtPoint(clip,Vector3.zero);
	}
	
	void OnFlyFinished(GameObject item) {
		// Only the knob's arrival completes the puzzle.
		if (item == KnobToCollect)
		{
			Complete();
		}
	}
	
	private void Save()
	{
		SceneState.AddObject(TOOLKIT_STATE, open.ToString());
	}
	
	private void Load()
	{
		if (SceneState.hasKey(TOOLKIT_STATE))
		{
			open = bool.Parse(SceneState.getValue(TOOLKIT_STATE));
		}
	}
}
