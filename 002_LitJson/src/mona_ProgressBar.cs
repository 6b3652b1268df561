/*
 * A row of balls that light up one at a time to show a group's progress. The bar is complete when
 * every ball is lit.
 */
using UnityEngine;

public class mona_ProgressBar : MonoBehaviour
{
	public GameObject[] balls;

	private int currentIndex;
	public bool IsComplete
	{
		get { return (currentIndex >= balls.Length); }
	}
	
	public void Awake()
	{
		Reset();
	}

	/// <summary>
	/// Adding to a full bar logs an error and leaves the count unchanged.
	/// </summary>
	public void Add()
	{
		if (currentIndex >= 0 && currentIndex < balls.Length)
		{
			balls[currentIndex].SetActiveRecursively(true);
			currentIndex++;
		}
		else
		{
			Debug.LogError("Count value out of bounds.");
		}
	}
	
	public void Reset()
	{
		for (int i = 0; i < balls.Length; i++)
		{
			balls[i].SetActiveRecursively(false);
		}
		currentIndex = 0;
	}
	
	/// <summary>
	/// Used for groups already finished; the bar counts as complete afterwards.
	/// </summary>
	public void SetToFull()
	{
		for (int i = 0; i < balls.Length; i++)
		{
			balls[i].SetActiveRecursively(true);
		}
		currentIndex = balls.Length;
	}
}
