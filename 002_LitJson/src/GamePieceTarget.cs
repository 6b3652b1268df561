/*
 * A target slot that snaps a dropped piece onto its own position and scale, then reports to a
 * shared ItemTargetCompletionTracker whether that piece belongs here. OnSceneMagnifierFinish runs
 * the pairing first and then sends PiecePlaced to the root object. Start finds a tracker under
 * "Root" if none is assigned, then registers this target with it, so targets missing from the
 * tracker's array are still counted.
 */
using UnityEngine;

public class GamePieceTarget : MonoBehaviour {

	public ItemTargetCompletionTracker watcher = null;

	private void OnSceneMagnifierFinish(System.Object obj)
	{
		OnPairMade(obj);
		// RequireReceiver makes Unity log an error if no component on the root handles
		// PiecePlaced.
		transform.root.SendMessage("PiecePlaced", obj, SendMessageOptions.RequireReceiver);
	}
	
	public void OnPairMade(System.Object obj)
	{
		GameObject member = (GameObject)obj;
		
		Transform oldParent = member.transform.parent;
		// Under this parent, a zero local position and unit local scale put the piece at this
		// target's world position and scale. Restoring the old parent keeps that world placement.
		member.transform.parent = transform;
		member.transform.localPosition = Vector3.zero;
		member.transform.localScale = Vector3.one;
		member.transform.parent = oldParent;
		
		MovableGamePiece m = member.GetComponentInChildren(typeof(MovableGamePiece)) as MovableGamePiece;
		// If no piece component is on the object or its children, the object's parent is tried.
		if(m == null)
			m = member.transform.parent.GetComponent(typeof(MovableGamePiece)) as MovableGamePiece;
		
		if(m != null)
		{
			m.PairToTarget(this);
            // The placement is correct only when the piece's designated collider is this target's
            // collider. Otherwise the tracker flag for this target is cleared.
            if (m.target == this.collider)
            {
                watcher.OnSceneItemCorrectPlace(gameObject);
            }
            else
            {
                watcher.OnSceneItemWrongPlace(gameObject);
            }
		}
	}
	
	public void Unpair()
	{
        watcher.UnpairTarget(gameObject);
	}
	
	void Start()
	{
        if (watcher == null) watcher = GameObject.Find("Root").GetComponentInChildren(typeof(ItemTargetCompletionTracker)) as ItemTargetCompletionTracker;
        if (watcher == null) Debug.LogError("Could not locate ItemTargetCompletionTracker");
        watcher.EnsureTargetPresent(this);
	}
}
