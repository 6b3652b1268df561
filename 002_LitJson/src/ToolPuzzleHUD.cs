/*
 * Mini-game HUD listing up to four objects to find as text labels, each slot paired with a
 * silhouette. InitializeList fills the slots, renaming each label game object after its scene
 * object and linking that name to its text in objectNameLinks. Clicks on buttons named with fs_ or
 * in_ highlight the matching label and pass its silhouette to the HUD. OnDiscoverSceneObject fades
 * a label out and drops its link, and hints are handed to the scene root.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToolPuzzleHUD : MiniGameHUD
{
	private const int MAX_NUM_ITEMS = 4;
	private const string OPEN_ANIMATION = "Open";
	private const string CLOSE_ANIMATION = "Close";

	private SceneObject[] silhouettes;

	/// <summary>
	/// Keyed by scene object name and holding only undiscovered labels; ResetObjectColors and
	/// GetTextPosition work on these entries alone.
	/// </summary>
	private Dictionary<string, TextProcessor> objectNameLinks = new Dictionary<string, TextProcessor>();

	public GameObject[] objectNameGameObject;
	private TextProcessor[] objectNameFontResizers;

	public Color objectColor;
	public Color objectSelectedColor;

	public AudioClip silhouetteSelectSound;

	private static ToolPuzzleHUD current = null;
	public static ToolPuzzleHUD Current { get { return current; } }
	void Awake() {
		current = this;

		// InitializeList writes slots 0 through 3, so these arrays need at least four entries.
		silhouettes = new SceneObject[objectNameGameObject.Length];
		objectNameFontResizers = new TextProcessor[objectNameGameObject.Length];
		for(int i = 0; i < objectNameGameObject.Length; i++) {
			objectNameFontResizers[i] = objectNameGameObject[i].GetComponent <TextProcessor>();
		}
	}
	
	//================================================
	#region MinigameHUD Interface
	//================================================

	public override void OnLoaded()
	{
		for (int i = 0; i < objectNameFontResizers.Length; ++i)
		{
			objectNameFontResizers[i].OnSetText(string.Empty);
		}
	}

	public void OnGUIButtonClicked(GUIButton b) {
		if(b.name.StartsWith("fs_") || b.name.StartsWith("in_")) {
			// All labels return to objectColor first, so at most one shows the selected color.
			ResetObjectColors();
			if(objectNameLinks.ContainsKey(b.name)) {
				
				objectNameLinks[b.name].renderer.material.color = objectSelectedColor;

				HUD.Instance.OnAddSilhouette(GetObjectFromName(b.name));

				AudioSource.PlayClipAtPoint(silhouetteSelectSound, Vector3.zero);
			}
			
		}
	}


	#endregion
	
	private SceneObject GetObjectFromName(string name) 
	{
		SceneObject obj = null;
		// Stops at the first label whose name matches; if that slot's silhouette is null it is
		// still reported as not found.
		for(int i = 0; i < (objectNameGameObject.Length) && (obj == null); i++) 
		{
			if(objectNameGameObject[i].name == name) 
			{
				obj = silhouettes[i];
			}
		}
		if(obj == null) 
		{
			Debug.LogError(string.Format("Could not find the object {0} in the list of current objects.", name));
		}
		
		return obj;
	}

	public void InitializeList(SceneObject obj1, SceneObject silhouette1, 
	                           SceneObject obj2, SceneObject silhouette2, 
	                           SceneObject obj3, SceneObject silhouette3,
	                           SceneObject obj4, SceneObject silhouette4)
	{
		AddObjectAt(obj1, silhouette1, 0);
		AddObjectAt(obj2, silhouette2, 1);
		AddObjectAt(obj3, silhouette3, 2);
		AddObjectAt(obj4, silhouette4, 3);
		ResetObjectColors();
	}

	private void AddObjectAt(SceneObject obj, SceneObject silhouette, int index)
	{
		silhouettes[index] = silhouette;
		if (obj != null)
		{
			string name = obj.name;
			objectNameGameObject[index].SetActiveRecursively(true);
			// Drops the first three characters and turns underscores into spaces, e.g. fs_Old_Map
			// becomes Old Map; the name needs at least three characters.
			string sname = name.Substring(3);
			sname = sname.Replace('_', ' ');
			objectNameGameObject[index].name = name;
			objectNameFontResizers[index].OnSetText(sname);
			objectNameFontResizers[index].gameObject.AddComponent<FadeIn>();
			// Dictionary.Add throws if the same object name is already linked.
			objectNameLinks.Add(name, objectNameFontResizers[index]);
		}
		else
		{
			objectNameFontResizers[index].OnSetText(string.Empty);
		}
	}

	private void ResetObjectColors() {
		foreach(KeyValuePair<string, TextProcessor> pair in objectNameLinks) {
			// Only RGB is reset; each label's current alpha is kept so fades in progress continue.
			Color c = new Color(objectColor.r, objectColor.g, objectColor.b, pair.Value.renderer.material.color.a);
				pair.Value.renderer.material.color = c;
		}
	}

	public Vector2 GetTextPosition(string objectName)
	{
		if (objectNameLinks.ContainsKey (objectName))
		{
			return HUD.Instance.HUDCamera.WorldToScreenPoint(objectNameLinks[objectName].collider.bounds.center);
		}
		else
		{
			Debug.LogWarning("no text position for find and seek object: " + objectName);
			return Vector2.zero;
		}
	}

	public void OnDiscoverSceneObject(string objectName)
	{
		if (objectNameLinks.ContainsKey(objectName))
		{
			objectNameLinks[objectName].gameObject.AddComponent<FadeOut>();
			// Clearing the name stops later GetObjectFromName calls from matching this slot.
			objectNameLinks[objectName].name = string.Empty;
			objectNameLinks.Remove(objectName);
		}
		else
		{
			Debug.LogWarning("trying to discover a non-existent object: " + objectName);
		}
	}

	public bool IsFadingOut()
	{
		bool fadingOut = false;
		for (int i = 0; i < objectNameFontResizers.Length && !fadingOut; ++i)
		{
			// Unity's object-to-bool conversion is false when no FadeOut is attached, so any label
			// with one counts as fading.
			fadingOut = (bool)objectNameFontResizers[i].gameObject.GetComponent<FadeOut>();
		}
		return fadingOut;
	}

	/// <summary>
	/// Always reports success; the SceneRoot found at runtime does the hint work.
	/// </summary>
	protected override bool OnHintUsed() {
		SceneRoot root = FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
		root.UseHint();
		return true;
	}
}
