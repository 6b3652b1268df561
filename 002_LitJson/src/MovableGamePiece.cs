/*
 * A draggable piece that records its parent at Awake and the target it is currently paired with.
 * GamePieceTarget.OnPairMade calls PairToTarget. SetParentForAnim then moves the piece under that
 * target and closes the slot. UnpairFromTarget reopens the slot and clears the tracker flag. The
 * target field holds the collider of the slot this piece belongs in.
 */
using UnityEngine;

public class MovableGamePiece : MonoBehaviour {

	public Collider target;
	/// <summary>
	/// The paired target's GameObject, or null while the piece is unpaired.
	/// </summary>
	GameObject currPair = null;
	public Renderer backupRenderer;
	
	Transform originalParent = null;
	
	void Awake()
	{
		originalParent = transform.parent;
	}
	
	public void PairToTarget(GamePieceTarget target)
	{
		currPair = target.gameObject;
	}
	
	public void UnpairFromTarget()
	{
		if(currPair != null)
		{
			// The target object and its collider are switched back on before Unpair so the slot can
			// accept a piece again.
			currPair.active = true;
			currPair.collider.enabled = true;
			GamePieceTarget g = currPair.GetComponent(typeof(GamePieceTarget)) as GamePieceTarget;
			if(g != null)
			{
				g.Unpair();
				g.gameObject.active = true;
			}
			// Cleared so that a second unpair call does nothing.
			currPair = null;
		}
	}
	
	public void SetParentForAnim()
	{
		if(currPair != null)
		{
			transform.parent = currPair.transform;
			transform.parent.gameObject.SetActive(true);
			// The occupied slot's collider is turned off, so no other piece can land there until
			// UnpairFromTarget turns it back on.
			transform.parent.GetComponent<Collider>().enabled = false;
			gameObject.layer = LayerMask.NameToLayer("Default");
		}
		else
		{
			// An unpaired piece goes back under the parent captured in Awake.
			transform.parent = originalParent;
		}
	}
	
	public void RestoreOriginalParent()
	{
		transform.parent = originalParent;
		gameObject.layer = LayerMask.NameToLayer("Default");
	}
	
	public GamePieceTarget GetPairedTarget()
	{
		if(currPair != null)
			return currPair.GetComponent(typeof(GamePieceTarget)) as GamePieceTarget;
		
		return null;
	}
	
	public Renderer GetRenderer()
	{
		return backupRenderer;
	}
}
