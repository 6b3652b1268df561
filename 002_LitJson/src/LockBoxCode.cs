/*
 * Shows the Chapter1 trunk code on the attached text mesh at start, or logs an error if none is
 * set.
 */
using UnityEngine;

public class LockBoxCode : MonoBehaviour 
{
	public TextMesh textMesh;
	// Use this for initialization
	void Start () 
	{
		if(textMesh != null)
			textMesh.text = GetCode();
		else
			Debug.LogError(gameObject.name + " needs to have a text mesh attached to it");
	}

	string GetCode()
	{
		SceneState state = Chapter1.GetChapterSceneState();
		string code = state.getValue("TRUNK_CODE");
		// Colons are removed, so "1:2:3" shows as "123".
		code = code.Replace(":", string.Empty);
		return code;
	}

}
