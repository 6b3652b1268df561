using UnityEngine;

/// <summary>
/// A gap in the glass window where one part of a shape (pieceName, such as "star") goes. It sits on
/// a leaf and is in place when its leaf is at correctPosition, turned correctRotation degrees; the
/// glass piece can be used on a shape once all of its blanks are in place.
/// </summary>
public class BlankPiece : MonoBehaviour
{
	public string pieceName;
	public int correctPosition;
	public int correctRotation;

	private int currentPosition = -1;
	private int currentRotation;

	/// <summary>
	/// Takes the place and turn of the leaf that carries this blank.
	/// </summary>
	public void UpdatePosition(int position, int rotation)
	{
		currentPosition = position;
		currentRotation = rotation;
	}

	public bool IsInCorrectPosition()
	{
		return currentPosition == correctPosition && Normalized(currentRotation) == Normalized(correctRotation);
	}

	private static int Normalized(int degrees)
	{
		return ((degrees % 360) + 360) % 360;
	}
}
