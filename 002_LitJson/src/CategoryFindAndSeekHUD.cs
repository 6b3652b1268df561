/*
 * Fills a fixed set of HUD text slots with category names and remaining counts for a find-and-seek
 * round, then keeps them in sync as objects are found. InitializeFindAndSeekList fills slots in
 * list order and destroys slots with nothing left. It also records name-to-text links, which
 * GetTextPosition turns into screen points for fly-to animations. OnDiscoverCategorySceneObject
 * refreshes the text, fades finished categories, and a second later restacks the remaining ones
 * vertically. Hints go to whichever object setNextHintObject last stored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CategoryFindAndSeekHUD : MiniGameHUD
{
    /// <summary>
    /// Row is the number of categories still active minus one, and column is the slot's order among
    /// them; each entry is a local y. With two active categories the first gets -317.7944 and the
    /// second -361.4871.
    /// </summary>
    private static float[,] CATEGORY_POSITIONS = new float[3,3] { { -338.8651f, 0, 0 }, { -317.7944f, -361.4871f, 0 }, { -305.4548f, -338.8651f, -370.8453f } };

    public GameObject[] findAndSeekGameObjects;
    /// <summary>
    /// Parallel to findAndSeekGameObjects: index x holds the TextProcessor of slot x, filled in
    /// Awake.
    /// </summary>
    private TextProcessor[] findAndSeekFontResizers;



    /// <summary>
    /// Maps a category name to its text slot. Only categories with objects left at initialization
    /// are added, and Dictionary.Add throws if two categories share a name.
    /// </summary>
    private Dictionary<string, TextProcessor> findAndSeekLinks = new Dictionary<string, TextProcessor>();

    // for hints
    private SceneObject nextHintObject;

    // for the celebration at the end
    public AudioClip puzzleVictorySound;

    // default position of find and seek animations if they need to fly to something that doesn't exist
    private Vector3 defaultFlyToPosition;

    private void Awake()
    {
        findAndSeekFontResizers = new TextProcessor[findAndSeekGameObjects.Length];
        for (int x = 0; x < findAndSeekGameObjects.Length; x++)
        {
            findAndSeekFontResizers[x] = findAndSeekGameObjects[x].GetComponent<TextProcessor>();
        }
    }

    public override void OnLoaded()
    {
        for (int x = 0; x < findAndSeekGameObjects.Length; x++)
        {
            findAndSeekFontResizers[x].OnSetText(string.Empty);
        }
    }

    public void InitializeFindAndSeekList(List<FindAndSeekCategory> catObjects)
    {
        // Taken from slot 0 before any slot is destroyed, so GetTextPosition has a fallback for
        // categories without a link.
        defaultFlyToPosition = HUD.Instance.HUDCamera.WorldToScreenPoint(findAndSeekFontResizers[0].transform.position);
        for (int x = 0; x < Mathf.Min(catObjects.Count, findAndSeekGameObjects.Length); x++)
        {
            // Categories already finished get no slot. Destroy makes the entry compare equal to
            // null, which the discovery handler checks.
            if (catObjects[x].objectsRemaining <= 0)
            {
                Destroy(findAndSeekGameObjects[x]);
                continue;
            }
            findAndSeekGameObjects[x].SetActiveRecursively(true);

            findAndSeekGameObjects[x].name = catObjects[x].name;

            string nameToShow = LanguageManager.Instance.GetTranslationWithNumber(catObjects[x].getCurrentName(), catObjects[x].objectsRemaining);
            findAndSeekFontResizers[x].OnSetTextNoLocalizing(nameToShow);
            findAndSeekLinks.Add(catObjects[x].name, findAndSeekFontResizers[x]);
        }
        // Destroys slots past the last category; when there are more categories than slots this
        // loop does nothing.
        for (int x = catObjects.Count; x < findAndSeekGameObjects.Length; x++)
        {
            Destroy(findAndSeekGameObjects[x]);
        }

        updateCategoryPositions(catObjects);
    }

    public Vector2 GetTextPosition(string objectName)
    {
        if (findAndSeekLinks.ContainsKey(objectName))
        {
            return HUD.Instance.HUDCamera.WorldToScreenPoint(findAndSeekLinks[objectName].transform.position);
        }
        // The Vector3-to-Vector2 conversion drops z.
        return defaultFlyToPosition;
    }

    public void setNextHintObject(SceneObject nextHintObject)
    {
        this.nextHintObject = nextHintObject;
    }

    protected override bool OnHintUsed()
    {
        bool hintActuallyUsed = false;
        // While the middle bar is hidden, the first press only brings it back and spends no hint.
        if (HUD.Instance.IsHidingMiddleBar)
        {
            HUD.Instance.ShowMiddleBar(false);
            return false;
        }
        if (nextHintObject != null)
        {
            nextHintObject.PlayHintEffect();
            HUD.Instance.DecHint();
            hintActuallyUsed = true;
        }
        return hintActuallyUsed;
    }

    public void OnDiscoverCategorySceneObject(List<FindAndSeekCategory> catObjects)
    {
        for (int x = 0; x < catObjects.Count; x++)
        {
            // Skips slots that are beyond the array, were destroyed at setup or are already
            // fading, so each finished category fades once.
            if (x < findAndSeekGameObjects.Length && findAndSeekGameObjects[x] != null && findAndSeekGameObjects[x].GetComponent<FadeOut>() == null)
            {
                findAndSeekGameObjects[x].name = catObjects[x].name;

                string nameToShow = LanguageManager.Instance.GetTranslationWithNumber(catObjects[x].getCurrentName(), catObjects[x].objectsRemaining);
                findAndSeekFontResizers[x].OnSetTextNoLocalizing(nameToShow);
                if (catObjects[x].objectsRemaining == 0)
                {
                    findAndSeekGameObjects[x].AddComponent<FadeOut>();
                }
            }
        }
        // Delayed so the category that just reached zero starts fading before the others are
        // moved.
        StartCoroutine(waitForSecondThenUpdatePosition(catObjects));
    }

    private IEnumerator waitForSecondThenUpdatePosition(List<FindAndSeekCategory> catObjects)
    {
        yield return new WaitForSeconds(1f);

        updateCategoryPositions(catObjects);
    }

    private void updateCategoryPositions(List<FindAndSeekCategory> catObjects)
    {
        int objectsRemaining = 0;
        for (int x = 0; x < catObjects.Count; x++)
        {
            if (catObjects[x].objectsRemaining > 0)
            {
                objectsRemaining++;
            }
        }

        int currentPosition = 0;
        for (int x = 0;
            x < Mathf.Min(catObjects.Count, findAndSeekGameObjects.Length);
            x++)
        {
            // Slots with zero remaining keep their position and take no column, so the remaining
            // slots close the gap in list order.
            if (catObjects[x].objectsRemaining > 0)
            {
                Vector3 pos = findAndSeekGameObjects[x].transform.localPosition;
                pos.y = CATEGORY_POSITIONS[objectsRemaining - 1, currentPosition];

                findAndSeekGameObjects[x].transform.localPosition = pos;

                ++currentPosition;
            }
        }
    }
}
