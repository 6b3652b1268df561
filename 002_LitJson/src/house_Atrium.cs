/*
 * Keeps the collectible puzzle piece hidden once it has been taken. The taken flag is stored in
 * SceneState as the string "true" or "false". UpdateDisplay reads it when the scene loads, and
 * OnFlyFinished sets it when the piece's fly finishes, so the piece stays hidden on later visits.
 */
using UnityEngine;

public class house_Atrium : SceneRoot
{
	#region Constants
	private const string PUZZLE_PIECE_KEY = "PUZZLE_PIECE_KEY";
	
	private const string TRUE_STRING = "true";
	private const string FALSE_STRING = "false";
	#endregion
	
	#region Variables
	public GameObject collectiblePuzzlePiece;
	#endregion
	
	#region Methods
	protected override void OnSceneLoaded()
	{
		if (collectiblePuzzlePiece == null)
		{
			Debug.LogError("Missing reference to the collectible puzzle piece.");
		}
		
		base.OnSceneLoaded();
		UpdateDisplay();
	}
	
	private void OnFlyFinished(GameObject gameObject)
	{
		if (gameObject == collectiblePuzzlePiece)
		{
			SetTookPuzzlePieceValue(true);
		}
	}
	
	private void UpdateDisplay()
	{
		if (collectiblePuzzlePiece != null)
		{
			collectiblePuzzlePiece.SetActiveRecursively(!GetTookPuzzlePieceValue());
		}
	}
	
	private bool GetTookPuzzlePieceValue()
	{
		bool tookPiece = false;
		if (SceneState.hasKey(PUZZLE_PIECE_KEY))
		{
			// Any stored value other than exactly "true" counts as not taken, and so does a
			// missing key.
			tookPiece = SceneState.getValue(PUZZLE_PIECE_KEY) == TRUE_STRING;
		}
		return tookPiece;
	}
	
	/// <summary>
	/// Only the stored flag changes here; the piece's visibility is recomputed by UpdateDisplay,
	/// which runs on scene load.
	/// </summary>
	private void SetTookPuzzlePieceValue(bool value)
	{
		string str = FALSE_STRING;
		if (value)
		{
			str = TRUE_STRING;
		}
		SceneState.AddObject(PUZZLE_PIECE_KEY, str);
	}
	#endregion
}
