/*
 * Starts the chapter when the scene loads. After the fade-in, it unlocks two objectives and shows
 * one of two popup messages, picked at random.
 */
using System;
using UnityEngine;

public class house_Gideon : SceneRoot
{
	private const string PLAYED_ELEVATOR_VIDEO = "PLAYED_ELEVATOR_VIDEO";
	private const string SEEN_FALLING_OBJECT = "SEEN_FALLING_OBJECT";
	
	
	private static string[] messages = new string[] {"Something big just crashed into Gideon's house!", 
		"Those terrible pirates are going to destroy Gideon's beautiful house!"};
	
	protected override void OnSceneLoaded ()
	{
		base.OnSceneLoaded ();
		Chapter.Start();
	}
	
	public override void OnSceneFadeInComplete ()
	{
		base.OnSceneFadeInComplete ();
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 18);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 19);
		
		DisplayRandomMessage (messages);
	}
	
	private static void DisplayRandomMessage(string[] messages) {
		string text = GetRandomString(messages);
		HUD.Instance.DisplayPopupText(text);
	}
	
	private static string GetRandomString(string[] strings) {
		// The integer form of Range excludes its maximum, so with two messages the index is 0 or
		// 1.
		int randomIndex = UnityEngine.Random.Range(0, strings.Length);
		return strings[randomIndex];
	}
}
