/*
 * Shows exactly one of its objects at a time, and starts on index 0.
 */
using UnityEngine;

public class mona_ObjectToggler : MonoBehaviour
{
	public GameObject[] gameObjects;
	
	private int currentIndex;
	public int CurrentIndex
	{
		get { return currentIndex; }
	}
	
	public void Awake()
	{
		Set(0);
	}

	/// <summary>
	/// An out-of-range index is logged and the current object stays shown.
	/// </summary>
	public void Set(int index)
	{
		if (index >= 0 && index < gameObjects.Length)
		{
			currentIndex = index;
			for (int i = 0; i < gameObjects.Length; i++)
			{
				gameObjects[i].SetActiveRecursively(i == index);
			}
		}
		else
		{
			Debug.LogError("Index out of bounds.");
		}
	}
}
