/*
 * Keeps one flag per target, keyed by the target GameObject's name, that is true while the target
 * holds its correct piece. Awake seeds the flags from targetArray, and EnsureTargetPresent adds
 * later targets. Placement and unpairing callbacks set or clear a flag. CheckState reports the
 * puzzle as solved. Names must be unique, because a repeated name makes Dictionary.Add throw.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemTargetCompletionTracker : MonoBehaviour {

	Dictionary<string, bool> complete = new Dictionary<string, bool>();

    public GamePieceTarget[] targetArray = null;
    private List<GamePieceTarget> _targets = new List<GamePieceTarget>();
	
	void Awake()
	{
        for (int i = 0; i < targetArray.Length; i++)
        {
            if (targetArray[i] == null) continue;
            complete.Add(targetArray[i].gameObject.name, false);
            _targets.Add(targetArray[i]);
            // Targets given this tracker here skip the search in their Start. Because Awake runs
            // first, their registration finds them already listed.
            if (targetArray[i].watcher == null) targetArray[i].watcher = this;
        }
	}

    public void EnsureTargetPresent(GamePieceTarget tar)
    {
        // Membership is checked by reference in the list, but the flag is keyed by name.
        if (_targets.Contains(tar)) return;
        _targets.Add(tar);
        complete.Add(tar.name, false);
    }
	
	public void UnpairTarget(GameObject go)
	{
        if (complete.ContainsKey(go.name))
        {
            complete[go.name] = false;
        }
	}
	
	public void OnSceneItemCorrectPlace(GameObject go)
	{
		if(complete.ContainsKey(go.name))
		{
			complete[go.name] = true;
		}
	}
	
	public void OnSceneItemWrongPlace(GameObject go)
	{
		if(complete.ContainsKey(go.name))
		{
			complete[go.name] = false;
		}
	}
	
	public bool CheckState()
	{
		// If targetArray has 3 slots and one is null, at least 2 flags are needed. An empty
		// dictionary counts as incomplete, so a puzzle with no targets is never solved.
		if( complete.Count < System.Array.FindAll(targetArray, t => t != null).Length || complete.Count == 0)
			return false;
		
		foreach(KeyValuePair<string, bool> kvp in complete)
		{
			if(kvp.Value == false)
				return false;
		}
		
		return true;
	}
	
	public bool CheckSingleItem(GameObject go)
	{
		if(complete.ContainsKey(go.name))
		{
			return complete[go.name];
		}
		
		// Unknown names count as not correctly placed.
		return false;
	}
}
