using UnityEngine;

/// <summary>
/// On a click the object moves under newParent, keeping its place on screen, so the messages it
/// sends upwards from then on (such as OnFlyFinished) reach the new parent.
/// </summary>
public class ChangeParentOnClick : MonoBehaviour
{
	public Transform newParent;

	void OnButtonClicked()
	{
		if (newParent != null)
		{
			transform.parent = newParent;
		}
	}
}
