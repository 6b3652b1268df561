/*
 * Cycles the room through light states, where each state hides one or all of seven text popups.
 * The chosen index is saved under LIGHT_STATE. The last light is the starting state and is never
 * returned to. A click steps the index forward and wraps it back to 0 once it reaches the last
 * index, so with seven lights the cycle is 0 to 5 and index 6 is seen only before the first click.
 * SetRoomState maps the index through disabledLightStates to the popup it hides, and unlocks log
 * entries at indexes 3 and 5.
 */
using UnityEngine;

public class cave_Crystals : SceneRoot
{
	private const string LIGHT_STATE = "LIGHT_STATE";
	private const string STONE_PIECE = "STONE_PIECE";
    private const string PIECE_NAME = "in_block_triangle";
		
	public GameObject[] lights;
    public GameObject stonePiece;
    public TextPopupButton doorway;
    public TextPopupButton water;
    public TextPopupButton jetpack;
    public TextPopupButton leftPlane;
    public TextPopupButton bgPlane1;
    public TextPopupButton bgPlane2;
    public TextPopupButton bgPlane3;
    private TextPopupButton[] textButtons;

    public AudioClip lightTurnOn;
    public AudioClip lightChange;

    private int lightIndex;
	/// <summary>
	/// Indexed by lightIndex from 0 to 5, and each value is a textButtons slot to hide. For
	/// example, index 3 hides slot 2 (jetpack), and -1 at index 5 hides all seven.
	/// </summary>
	public int[] disabledLightStates = new int[]{4, 5, 6, 2, 3, -1};

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();

        // The order of this array is what the values in disabledLightStates index into.
        textButtons = new TextPopupButton[7]{doorway, water, jetpack, leftPlane, bgPlane1, bgPlane2, bgPlane3};

		// Defaults to the last light, which SetRoomState treats as the state where every popup is
		// shown.
		lightIndex = lights.Length - 1;
		if (SceneState.activeObjects.ContainsKey(LIGHT_STATE)) {
			lightIndex = System.Convert.ToInt32 (SceneState.activeObjects [LIGHT_STATE]);
		}

		if (SceneState.activeObjects.ContainsKey(STONE_PIECE)) {
			Destroy(stonePiece);
		}

		// Leaves only the restored light active.
		for (int i=0; i<lights.Length; i++) {
			if(i == lightIndex)
				continue;
			lights[i].active = false;
		}		

        SetRoomState();
		Chapter.Start();
    }

	public override void OnSceneFadeInComplete()
	{
		base.OnSceneFadeInComplete ();
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 25);
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 56);
	}

    private void Save()
    {
		SceneState.AddObject (LIGHT_STATE, lightIndex.ToString ());
    }

    private void OnGUIButtonClicked(GUIButton b)
    {
		if (b.name.StartsWith ("light")) {

			lights[lightIndex].active = false;
			// The turn-on sound plays only when leaving the starting light; every later step plays
			// the change sound.
			if (lightIndex == lights.Length - 1){
				AudioSource.PlayClipAtPoint(lightTurnOn, Vector3.zero);
			}else {
                AudioSource.PlayClipAtPoint(lightChange, Vector3.zero);
			}
			lightIndex++;
			// Wraps at Length-1 rather than Length. With 7 lights, index 5 becomes 6 and wraps to
			// 0, so index 6 is skipped.
			if (lightIndex >= lights.Length - 1) {
				lightIndex = 0;
			}
			lights[lightIndex].active = true;

            SetRoomState();
            Save();
		}
    }

	private void SetRoomState()
	{
		if (lights.Length < 7) {
			Debug.LogError("Too few light states");
			return;
		}

		for (int i=0; i<textButtons.Length; i++) {
			// At the last index nothing is hidden, so every popup is activated.
			if(lightIndex < lights.Length - 1)
			{
				if(disabledLightStates[lightIndex] == i || disabledLightStates[lightIndex] == -1)
				{
					DeactivateText(textButtons[i]);
					continue;
				}
			}
			ActivateText(textButtons[i]);
		}

		if (lightIndex == 3)
		{
			PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 57);
		}

		if (lightIndex == 5)
		{
			PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 26);
			PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 59);
		}
	}

	private void ActivateText(TextPopupButton b)
	{
		b.gameObject.active = true;
		b.disabled = false;
	}

	private void DeactivateText(TextPopupButton b)
	{
		b.disabled = true;
		b.gameObject.active = false;
	}
    
    private void OnFlyFinished(object obj)
    {
        GameObject flyObject = (GameObject)obj;
        // Matched by name rather than reference, and only the piece's pickup is saved.
        if (flyObject.name == PIECE_NAME)
        {
			SceneState.AddObject(STONE_PIECE, "y");
        }
    }
}
