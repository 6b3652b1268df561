/*
 * Keeps the log book's progress in StateManager's "logBookKey" scene state as strings of 't' and
 * 'f'. Each tab has an unlock string indexed by article id, where an article's id is the number
 * after the first underscore in its resource name. TAB_FLAGS holds one read flag per tab, and two
 * one-character flags record whether anything is unlocked and whether the log was opened since the
 * last addition. Unlock writes all four kinds of flag, and LogBookScene reads them to choose
 * articles, highlights and the last page.
 */
using System;
using UnityEngine;

public class PersistentLogBook : MonoBehaviour
{
    public const string LOG_BOOK_KEY = "logBookKey";

    private const string WAS_READ_KEY = "wasRead";
    private const string UNLOCKED_KEY = "logBookUnlocked";

    private const string ENTRIES_KEY = "entries";
    private const string CHARACTERS_KEY = "characters";
    private const string OBJECTIVE_KEY = "objectives";
    private const string NEWSPAPER_KEY = "newspapers";

    public const string CODE_KEY = "code";
    public const string TAB_FLAGS = "TAB_FLAGS";

    public enum Tab : int { Entry, Objectives, Character, Newspaper }

    private static PersistentLogBook instance = null;
    /// <summary>
    /// Set in Awake, so the most recently awakened instance wins; it is null before any Awake.
    /// </summary>
    public static PersistentLogBook Instance { get { return instance; } }

    /// <summary>
    /// Uses the same literal as LOG_BOOK_KEY.
    /// </summary>
    private SceneState State { get { return StateManager.Instance.GetScene("logBookKey"); } }

    private void Awake()
    {
        instance = this;
    }

    public void Unlock(Tab tab, int id)
    {
        if (id >= 0)
        {
            // Only a new unlock writes anything: it sets the article flag, marks the log as
            // unlocked and not yet opened, and marks the tab unread.
            if (!this.IsUnlocked(tab, id))
            {
                this.SetFlag(tab, id, true);
                this.SetUnlockFlag(true);
                this.SetWasOpenFlag(false);
                this.SetReadFlag(tab, false);
            }
        }
        else
        {
            Debug.LogError("Trying to unlock " + tab + " that does not exist in unlock table: id = " + id);
        }
    }

    public bool IsUnlocked(Tab tab, string name)
    {
        int index = this.GetIDNumber(name);
        return this.IsUnlocked(tab, index);
    }

    private bool IsUnlocked(Tab tab, int index)
    {
        string flags = this.GetFlags(tab);

        if (index < 0) return false;
        // Ids past the end of the stored string count as locked.
        if (index >= flags.Length) return false;

        return this.GetCharAsBool(flags[index]);
    }

    public void SetFlag(Tab tab, int index, bool value)
    {
        if (index >= 0)
        {
            char[] flags = this.GetFlags(tab).ToCharArray();

            // Grows the string, padding with 'f': "tf" with index 3 and true becomes "tfft".
            if (index >= flags.Length)
            {
                char[] newFlags = new char[index + 1];

                for (int i = 0; i < flags.Length; i++)
                {
                    newFlags[i] = flags[i];
                }

                for (int i = flags.Length; i < newFlags.Length; i++)
                {
                    newFlags[i] = this.GetBoolAsChar(false);
                }

                flags = newFlags;
            }

            flags[index] = this.GetBoolAsChar(value);
            string newValue = new string(flags);

            this.State.AddObject(this.GetKey(tab), newValue);

            // Plays the log indicator animation on every write, including writes of false.
            this.PlayEntryAnimation();
        }
    }

    private string GetFlags(Tab tab)
    {
        string key = this.GetKey(tab);

        if (this.State.hasKey(key))
        {
            string unlockedValue = this.State.getValue(key);
            return unlockedValue;
        }

        return string.Empty;
    }

    public bool IsLast(Tab tab, string name)
    {
        string flags = this.GetFlags(tab);
        int index = this.GetIDNumber(name);

        // True when the name's id is the highest stored index, e.g. id 2 with "tft".
        return index == (flags.Length - 1);
    }


    private string GetKey(Tab tab)
    {
        switch (tab)
        {
            case Tab.Entry: return ENTRIES_KEY;
            case Tab.Objectives: return OBJECTIVE_KEY;
            case Tab.Character: return CHARACTERS_KEY;
            case Tab.Newspaper: return NEWSPAPER_KEY;
        }

        Debug.LogError("No key found for tab.");
        return null;
    }

    public bool IsLogUnlocked()
    {
        string wasRead = this.GetUnlockFlag();
        // Reads as "f" when nothing is stored.
        return this.GetCharAsBool(wasRead[0]);
    }

    public bool WasOpenSinceLastAddition()
    {
        string wasRead = this.GetWasOpenFlag();
        // Reads as "t" when nothing is stored.
        return this.GetCharAsBool(wasRead[0]);
    }

    public bool GetReadFlag(Tab tab)
    {
        bool value = false;
        int index = (int)tab;
        string tabFlags = string.Empty;

        if (this.State.hasKey(TAB_FLAGS))
        {
            tabFlags = this.State.getValue(TAB_FLAGS);
        }

        // A missing flag reads as unread.
        if (index < tabFlags.Length)
        {
            value = this.GetCharAsBool(tabFlags[index]);
        }        
        return value;
    }

    public void SetReadFlag(Tab tab, bool flagValue)
    {
        int index = (int)tab;

        string tabFlags = string.Empty;

        if (this.State.hasKey(TAB_FLAGS))
        {
            tabFlags = this.State.getValue(TAB_FLAGS);
        }

        // New slots are filled with 't', unlike the missing-flag default in GetReadFlag; e.g. with
        // nothing stored, marking Character (index 2) unread gives "ttf".
        char[] flags = new char[Mathf.Max(index + 1, tabFlags.Length)];

        for (int i = 0; i < flags.Length; i++)
        {
            flags[i] = this.GetBoolAsChar(true);
        }

        for (int i = 0; i < tabFlags.Length; i++)
        {
            flags[i] = tabFlags[i];
        }

        flags[index] = this.GetBoolAsChar(flagValue);

        this.State.AddObject(TAB_FLAGS, new string(flags));
    }

    public void MarkedAsOpened()
    {
        this.SetWasOpenFlag(true);
    }

    private string GetWasOpenFlag()
    {
        if (this.State.hasKey(WAS_READ_KEY))
        {
            return this.State.getValue(WAS_READ_KEY);
        }

        return this.GetBoolAsChar(true).ToString();
    }

    private void SetWasOpenFlag(bool value)
    {
        string newValue = string.Empty + this.GetBoolAsChar(value);

        this.State.AddObject(WAS_READ_KEY, newValue);
    }

    private string GetUnlockFlag()
    {
        if (this.State.hasKey(UNLOCKED_KEY))
        {
            return this.State.getValue(UNLOCKED_KEY);
        }

        return this.GetBoolAsChar(false).ToString();
    }

    private void SetUnlockFlag(bool value)
    {
        string newValue = this.GetBoolAsChar(value).ToString();

        this.State.AddObject(UNLOCKED_KEY, newValue);
    }

    private char GetBoolAsChar(bool b)
    {
        return b ? 't' : 'f';
    }

    private bool GetCharAsBool(char c)
    {
        return c == 't';
    }

    private int GetIDNumber(string filename)
    {
        // first underscore indciates the end of the file prefix. The rest of the string is the ID
        int num = 0;
        // Every character after the first underscore is read as a decimal digit, so "Item_12"
        // gives 1*10+2 = 12. Without an underscore, IndexOf returns -1 and parsing starts at 0.
        int start = filename.IndexOf('_') + 1; // find start of the id
        for (int i = start; i < filename.Length; i++)
        {
            char c = filename[i];
            num *= 10;
            num += c - 48; // '0' is 48 in ASCII so we can get back a number from a character
        }

        return num;
    }
    
    private void PlayEntryAnimation()
    {
        if (LogIndicator.Instance != null)
        {
            LogIndicator.Instance.PlayLogEntry();
        }
    }

    public void ResetForNewChapter()
    {
        // Objectives unlocks are emptied, so they count as locked again; other tabs keep theirs.
        this.ClearFlags(Tab.Objectives);
    }

    private void ClearFlags(Tab tab)
    {
        this.State.AddObject(this.GetKey(tab), string.Empty);
    }

    public int GetLastPage(Tab tab)
    {
        string flags = this.GetFlags(tab);
        int endPage = 1;

        if (flags.Length > 0)
        {
            // Maps the highest stored index to a page through LogBookPageIndexing; with no flags
            // the log book opens at page 1.
            endPage = LogBookPageIndexing.GetPageNumber(tab, flags.Length - 1);
        }

        return endPage;
    }
}
