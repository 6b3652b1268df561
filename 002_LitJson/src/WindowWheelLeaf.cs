using UnityEngine;

/// <summary>
/// One leaf of the glass-window puzzle. currentPosition is its place in its row, counted from the
/// right, and currentRotation its turn in degrees; house_GlassWindow and WindowWheel keep both up
/// to date, and the leaf passes them on to the blank pieces it carries. The leaf is in place when
/// both match correctPosition and correctRotation.
/// </summary>
public class WindowWheelLeaf : MonoBehaviour
{
	private const string KEY_PREFIX = "LEAF_";
	private const string POSITION_KEY = "_POSITION";
	private const string ROTATION_KEY = "_ROTATION";

	public int correctPosition;
	public int correctRotation;
	public int currentPosition;
	public int currentRotation;

	public bool InCorrectPosition
	{
		get
		{
			return currentPosition == correctPosition && Normalized(currentRotation) == Normalized(correctRotation);
		}
	}

	void Awake()
	{
		// The blank pieces start from the leaf's place as set up in the scene.
		UpdatePieces();
	}

	/// <summary>
	/// Only collects the values; house_GlassWindow writes the scene state out once for all leaves.
	/// Keys use the leaf's name, so leaf names must be unique.
	/// </summary>
	public void Save()
	{
		SceneState state = Window.SceneState;
		state.AddObjectNoSave(KEY_PREFIX + name + POSITION_KEY, currentPosition.ToString());
		state.AddObjectNoSave(KEY_PREFIX + name + ROTATION_KEY, currentRotation.ToString());
	}

	public void Load()
	{
		SceneState state = Window.SceneState;
		currentPosition = state.getValueAsInt(KEY_PREFIX + name + POSITION_KEY, currentPosition);
		currentRotation = state.getValueAsInt(KEY_PREFIX + name + ROTATION_KEY, currentRotation);
		UpdatePieces();
	}

	private void UpdatePieces()
	{
		foreach (BlankPiece piece in GetComponentsInChildren<BlankPiece>(true))
		{
			piece.UpdatePosition(currentPosition, currentRotation);
		}
	}

	private static house_GlassWindow Window
	{
		get
		{
			return FindObjectOfType(typeof(house_GlassWindow)) as house_GlassWindow;
		}
	}

	private static int Normalized(int degrees)
	{
		return ((degrees % 360) + 360) % 360;
	}
}
