/*
 * Swaps a door between its open and closed objects when either one is pressed, and moves two mask
 * objects to the matching depth; both masks take the turkeyMask Z values.
 */
using UnityEngine;

public class BoatHouseDoor : MonoBehaviour 
{
	public GameObject open;
	public GameObject closed;
	public GameObject pieMask;
	public GameObject turkeyMask;
	public float turkeyMaskOpenZ;
	public float turkeyMaskClosedZ;
	
	/// <summary>
	/// Starts the door closed with both masks at turkeyMaskClosedZ, whatever the scene had placed.
	/// </summary>
	void Awake()
	{
		closed.active = true;
		open.active = false;
		
		Vector3 pos = turkeyMask.transform.position;
		pos.z = turkeyMaskClosedZ;
		turkeyMask.transform.position = pos;
	
		pos = pieMask.transform.position;
		pos.z = turkeyMaskClosedZ;
		pieMask.transform.position = pos;		
	}
	
	public bool Open
	{
		get { return open.active; }
	}
	
	void OnGUIButtonPressed(GUIButton b)
	{	
		Vector3 pos =turkeyMask.transform.position;
		Vector3 pos2 = pieMask.transform.position;
		// A press on any other button writes both positions back unchanged.
		if (b.gameObject == open)
		{
			closed.SetActiveRecursively(true);
			open.SetActiveRecursively(false);
			pos.z = turkeyMaskClosedZ;
			pos2.z = turkeyMaskClosedZ;
		}
		else if (b.gameObject == closed)
		{
			closed.SetActiveRecursively(false);
			open.SetActiveRecursively(true);
			pos.z = turkeyMaskOpenZ;
			pos2.z = turkeyMaskOpenZ;
		}
		
		turkeyMask.transform.position = pos;
		pieMask.transform.position = pos2;
	}
}
