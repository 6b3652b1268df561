/*
 * Data holders: a named chapter containing a list of name/icon/state entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheatState
{
    public string name;
    public string icon;
    public string state;
}

public class CheatChapter
{
    public string name;
    public List<CheatState> states;
}
