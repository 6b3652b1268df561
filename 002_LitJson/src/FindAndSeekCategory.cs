/*
 * Tracks a category's remaining count, giving its singular name only when exactly one remains.
 */
using UnityEngine;

public class FindAndSeekCategory : MonoBehaviour
{
	public int objectsRemaining;
	public string singularName;
	public string pluralName;
	
	public string getCurrentName() 
	{
		if(objectsRemaining == 1)
		{
			return singularName;
		}
		
		return pluralName;
	}
}
