using UnityEngine;

public abstract class MiniGameHUD : MonoBehaviour
{
	public abstract void OnLoaded();
	
	/// <summary>
	/// Called from the HUD, handles the mechanism for using the hint in the puzzle
	/// </summary>
	/// <returns>
	/// A <see cref="System.Boolean"/> - true if the hint was successfull, false otherwise.
	/// </returns>
	protected abstract bool OnHintUsed();
	
	/// <summary>
	/// This lets the HUD run the protected hint handling of any mini-game.
	/// </summary>
	public bool UseHint()
	{
		return OnHintUsed();
	}
}
