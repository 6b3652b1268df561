/*
 * A Unity component keeping two seven-entry segment sets, front and back, each with the index of
 * its shown display object. Flip swaps the sets and indices and toggles the current side, which
 * SetDisplay reads to choose frontObjects or backObjects. SetDisplay hides that side's objects and
 * parents the chosen one under the spinner.
 */
using UnityEngine;

public class DigitTile : MonoBehaviour 
{
	private GameObject[] segmentObjects;
	private bool[] front = new bool[7];
	private bool[] back = new bool[7];
	public GameObject[] backObjects;
	public GameObject[] frontObjects;
	private int frontIndex = -1;
	private int backIndex = -1;
	private bool currFront = true;
	public GameObject spinner;
	
	public void Flip ()
	{
		for (int i = 0; i < front.Length; i++) 
		{
			bool temp = front[i];
			front[i] = back[i];
			back[i] = temp;
		}
		int tempInt = frontIndex;
		frontIndex = backIndex;
		backIndex = tempInt;
		currFront = !currFront;
	}

	public void SetFront (bool val)
	{
		currFront = val;
	}
	
	public void SetSegments (bool[] segments)
	{
		for (int i = 0 ; i < front.Length; i++) 
		{
			// Only the first seven entries are copied into front, so segments needs at least
			// seven; back is untouched.
			front[i] = segments[i];	
		}
	}
	
	public void ClearDisplay ()
	{
		for (int i = 0; i < frontObjects.Length; i++) 
		{
			frontObjects[i].SetActiveRecursively(false);
			// backObjects is indexed by the length of frontObjects and must be at least as long.
			backObjects[i].SetActiveRecursively(false);
			frontObjects[i].transform.parent = transform;
			backObjects[i].transform.parent = transform;
		}
	}
	
	public void SetDisplay (int index)
	{
		if (currFront) 
			segmentObjects = frontObjects;
		else
			segmentObjects = backObjects;
		for (int i = 0; i < segmentObjects.Length; i++) 
		{
			segmentObjects[i].SetActiveRecursively(false);
			segmentObjects[i].transform.parent = transform;
		}
		// A negative index leaves every object hidden, and frontIndex still becomes that negative
		// value.
		if (index >= 0)
		{
			segmentObjects[index].SetActiveRecursively(true);
			segmentObjects[index].transform.parent = spinner.transform;
		}
		else if (frontIndex >= 0)
		{
			segmentObjects[frontIndex].SetActiveRecursively(false);
			segmentObjects[frontIndex].transform.parent = transform;
		}
		frontIndex = index;
		
	}
	
	public bool[] Merge ()
	{
		bool[] merged = new bool[front.Length];
		for (int i = 0; i < merged.Length; i++) 
		{
			// A segment is lit if either side has it; front true with back false gives true.
			merged[i] = front[i] || back[i];
		}
		return merged;
	}
	
	public int GetFrontIndex() {
		return frontIndex;	
	}
	
	public int GetBackIndex() {
		return backIndex;	
	}
	
	public bool[] GetFrontSegments() {
		// The live array is returned, so a caller's writes change the tile's state.
		return front;
	}	
	
	public bool[] GetBackSegments() {
		return back;
	}
}
