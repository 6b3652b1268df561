/*
 * A find-and-seek scene that reports it needs no middle bar open.
 */
using UnityEngine;

public class NY_Port_FindAndSeek : FindAndSeekScene
{
	// FindAndSeekScene Overrides
	protected override bool NeedsMiddleBarOpen()
	{
		return false;
	}
}
