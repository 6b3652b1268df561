/*
 * A clickable dial with eight sections. Each click advances it one section, and it rotates to
 * section × 45 degrees. Once a game is attached, every SetSector tells the game to save and
 * reports a correct section.
 */
using UnityEngine;

public class mona_Dial : GUIButton
{
	private const int NUMBER_OF_TURNS = 8;
	/// <summary>
	/// Section 3 gives 0.375 × 360 = 135 degrees.
	/// </summary>
	private const float TURN_AMOUNT = 0.125f;	// 360 / NUMBER_TURNS = TURN_AMOUNT * 360;
	
	private house_Mona game;
    public house_Mona Game
    {
        // A null value is logged and the previous game is kept.
        set
        {
            if(value != null)
            {
                game = value;
            }
            else
            {
                Debug.LogError("Cannot set game to be null.");
            }
        }
    }
    
	public int correctSection;
	public bool IsCorrect
	{
		get { return currentSection == correctSection; }
	}
	
	private int currentSection;
	public int CurrentSection
	{
		get { return currentSection; }
	}

	public AudioClip turnSound;
	
	public void Awake()
	{
		base.Awake();
		// Game is still unset here, so the initial sector fires no callbacks.
		SetSector(0);
	}

	protected override void OnButtonClicked()
	{
		base.OnButtonClicked();
		if (!disabled)
		{
			AudioSource.PlayClipAtPoint(turnSound, Vector3.zero);
			// Wraps after the last section, so section 7 goes to 0.
			SetSector((currentSection + 1)%NUMBER_OF_TURNS);
		}
	}
	
	public void SetSector(int section)
	{
		currentSection = section;
		SetRotation(currentSection);
		if (game != null)
		{
			game.OnDialTurned();
			// This fires on every set that lands on the correct section, hints included; restores
			// come before Game is set.
			if (IsCorrect)
			{
				game.OnDialCorrect();
			}
		}
	}

	private void SetRotation(int section)
	{
		float amount = (TURN_AMOUNT * section) * 360;
    	transform.localEulerAngles = Vector3.forward * amount;
	}
}
