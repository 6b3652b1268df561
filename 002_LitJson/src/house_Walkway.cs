/*
 * Sets up a walkway scene from chapter 3 flags. A drained-water flag removes the water background.
 * A blown-up statue removes the waterfall, plays the no-water ambience and hides the waterfall
 * popups; otherwise the water ambience plays. A puzzle piece is hidden once its saved flag reads
 * "true", which OnFlyFinished writes when the piece lands.
 */
using UnityEngine;

public class house_Walkway : SceneRoot 
{
    private const string PUZZLE_PIECE_KEY = "PUZZLE_PIECE_KEY";
    private const string TRUE_STRING = "true";
    private const string FALSE_STRING = "false";

    public GameObject waterBG;
    public GameObject waterfallBG;
    public GameObject waterParticles; 

    SceneState chapterSceneState;
    public GameObject puzzlePiece;

    public AmbiencePlayer noWaterSounds;
    public AmbiencePlayer waterSounds;
    public TextPopupButton[] waterFallTextPopUps;

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        chapterSceneState = Chapter3.GetChapterSceneState();
        if (chapterSceneState.activeObjects.ContainsKey("WATER_DRAINED"))
        {
            Destroy(waterBG);
        }
        if (chapterSceneState.activeObjects.ContainsKey("STATUE_BLOWN_UP"))
        {
            Destroy(waterfallBG);
            Destroy(waterParticles);
            noWaterSounds.Play();

            DisableWaterFallTextPopUps();
        }
        else
        {
            waterSounds.Play();
        }
        UpdateDisplay();
    }

    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 35);
    }

    void OnFlyFinished(GameObject gameObject)
    {
        if (gameObject == puzzlePiece)
        {
            SetTookPuzzlePieceValue(true);
        }
    }

    void UpdateDisplay()
    {
        // The piece is shown only when the key is absent or holds anything other than "true".
        if(puzzlePiece != null)
            puzzlePiece.SetActiveRecursively(!GetTookPuzzlePieceValue());
    }

    bool GetTookPuzzlePieceValue()
    {
        return this.SceneState.hasKey(PUZZLE_PIECE_KEY) && this.SceneState.getValue(PUZZLE_PIECE_KEY) == TRUE_STRING;
    }

    void SetTookPuzzlePieceValue(bool value)
    {
        string stringValue = FALSE_STRING;
        if (value)
        {
            stringValue = TRUE_STRING;
        } 
        
        this.SceneState.AddObject(PUZZLE_PIECE_KEY, stringValue);
    }

    protected override void OnCompleteVignette(string vignetteName)
    {
        base.OnCompleteVignette(vignetteName);

        // Any completed vignette removes the water background, whatever its name.
        Destroy(waterBG);
    }

    void DisableWaterFallTextPopUps()
    {
        // Every popup in the array is deactivated along with its children.
        for (int i = 0; i < waterFallTextPopUps.Length; ++i)
        {
            waterFallTextPopUps[i].gameObject.SetActiveRecursively(false);
        }
    }
}
