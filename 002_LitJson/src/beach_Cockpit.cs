/*
 * Tracks whether an ID card and a book have been collected here, storing each as a "t"/"f" string
 * in SceneState and hiding the small on-scene version of each once it is taken. When a large item
 * finishes flying, OnFlyFinished unlocks a log-book entry and records the flag through SetState,
 * which saves and then refreshes the display. Once both flags are set, it waits half a second,
 * marks the scene complete and loads the airplane scene. UpdateDisplay rereads the flags from
 * SceneState, so the stored state, not the fields, drives what is shown.
 */
using UnityEngine;

using System.Collections;
public class beach_Cockpit : SceneRoot
{
    private const string CARD_STATE = "idCardState";
    private const string BOOK_STATE = "bookState";

    private bool isCardTaken = false;
    private bool isBookTaken = false;

    public GameObject smallCard;
    public GameObject largeCard;

    public GameObject smallBook;
    public GameObject largeBook;

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        // The large versions start hidden, and the null checks let the scene run without them.
        if (largeCard != null)
            largeCard.SetActiveRecursively(false);
        if (largeBook != null)
            largeBook.SetActiveRecursively(false);

        UpdateDisplay();
    }

    private void SetState(bool isCardTaken, bool isBookTaken)
    {
        this.isCardTaken = isCardTaken;
        this.isBookTaken = isBookTaken;

        // Serialize must come first because UpdateDisplay overwrites both fields from SceneState.
        // In the reverse order the new values would be replaced by the old stored ones.
        Serialize();
        UpdateDisplay();
    }

    private void OnFlyFinished(GameObject collectedItem)
    {
        if (collectedItem == largeCard)
        {
            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 25);
            SetState(true, isBookTaken);
        }
        else if (collectedItem == largeBook)
        {
            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 24);
            SetState(isCardTaken, true);
        }

        // This runs on every finished flight, not only for the two large items. Once both flags
        // are true, any later flight starts another DelayClose.
        if (isCardTaken && isBookTaken)
        {
            StartCoroutine( DelayClose() );
        }
    }

    private IEnumerator DelayClose()
    {
        yield return new WaitForSeconds(0.5f);
        OnCompleteScene();
        SceneManager.Instance.OnLoadScene(Scene.beach_Airplane, false, true, true, Vignette.None, false, false);
    }

    private void UpdateDisplay()
    {
        isCardTaken = GetFlag(CARD_STATE);
        isBookTaken = GetFlag(BOOK_STATE);

        smallCard.SetActiveRecursively(!isCardTaken);
        smallBook.SetActiveRecursively(!isBookTaken);
    }

    private void Serialize()
    {
        SceneState.AddObject(CARD_STATE, BoolAsString(isCardTaken));
        SceneState.AddObject(BOOK_STATE, BoolAsString(isBookTaken));
        // Mirrors the book flag into the chapter-wide state so other scenes in the chapter can see
        // it. It is written on every save, including the card save, so the key exists even while
        // the value is "f".
        Chapter2.GetChapterSceneState().AddObject("SEEN_BLANDINGS_BOOK", BoolAsString(isBookTaken));
    }

    private bool GetFlag(string key)
    {
        bool flag = false;

        // A missing key reads as false, so a first visit shows both small items.
        if (SceneState.hasKey(key))
        {
            flag = StringToBool(SceneState.getValue(key));
        }

        return flag;
    }

    private static string BoolAsString(bool b)
    {
        if (b)
        {
            return "t";
        }
        else
        {
            return "f";
        }
    }

    private static bool StringToBool(string s)
    {
        // Only the first character is compared, matching the single-letter output of BoolAsString.
        return s[0] == 't';
    }
}
