/*
 * Removes the nest's coin on load if COIN_STATE is saved, and saves that key when an object whose
 * name matches the coin's finishes flying.
 */
using UnityEngine;

public class city_NestBird : SceneRoot
{
	private const string COIN_STATE = "COIN_STATE";
	
	public GameObject coin;
	
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		if(SceneState.activeObjects.ContainsKey(COIN_STATE))
		{
			Destroy(coin);
		}
	}
	
	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete();
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 94);
	}
	
	private void OnFlyFinished(object obj)
	{
		GameObject flyGameObj = (GameObject)obj;
		if(flyGameObj.name == coin.name)
		{
			SceneState.AddObject(COIN_STATE, "y");
		}
	}
}
