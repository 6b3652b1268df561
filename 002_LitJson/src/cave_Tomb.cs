/*
 * Scene root for the tomb. If the crystal pod vignette is complete, the crystal and the exit to
 * the ship cave are shown and the stair pieces are removed. Completing that vignette while in this
 * scene shows the same objects, but animates the stairs with a sliding sound instead of destroying
 * them. Two SceneState flags, set when the stone piece or the scissors finish flying, keep those
 * pickups removed on later loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class cave_Tomb : SceneRoot
{
	private const string STONE_PIECE_PICKED_UP	= "STONE_PIECE_PICKED_UP";
	private const string SCISSORS_PICKED_UP		= "SCISSORS_PICKED_UP";

	public GameObject PodCrystal;
	public List<GameObject> stairPieces;
	public GameObject ToCaveShip;
	public GameObject StonePiece;
	public GameObject Scissors;
	public AudioClip PillarsSlidingSound;
	public GameObject toCaveAngel;

	#region Overrides
	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded();
		if(HasVignetteBeenCompleted(Vignette.cave_CrystalPod))
		{
			PodCrystal.SetActiveRecursively(true);
			ToCaveShip.SetActiveRecursively(true);
			foreach(GameObject stairPiece in stairPieces)
				Destroy(stairPiece);
		}
		else
		{
			PodCrystal.SetActiveRecursively(false);
			ToCaveShip.SetActiveRecursively(false);
		}
		
		if(SceneState.hasKey(STONE_PIECE_PICKED_UP))
			Destroy(StonePiece);
		if(SceneState.hasKey(SCISSORS_PICKED_UP))
			Destroy(Scissors);
	}

	public override void OnSceneFadeInComplete ()
	{
		base.OnSceneFadeInComplete ();
		
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 65);
	}
	
	protected override void OnCompleteVignette(string vignetteName)
	{
		base.OnCompleteVignette(vignetteName);
		if(vignetteName==Vignette.cave_CrystalPod.ToString())
		{
			PodCrystal.SetActiveRecursively(true);
			ToCaveShip.SetActiveRecursively(true);
			AudioSource.PlayClipAtPoint(PillarsSlidingSound, Vector3.zero);
			foreach(GameObject stairPiece in stairPieces)
				stairPiece.animation.Play();
		}
	}
	#endregion
	
	#region FlyingObjects
	void OnFlyFinished(GameObject flyingObject)
	{
		// These are reference comparisons, so only these exact scene objects set the flags.
		if(flyingObject==StonePiece)
			SceneState.AddObject(STONE_PIECE_PICKED_UP, "Y");
		if(flyingObject==Scissors)
			SceneState.AddObject(SCISSORS_PICKED_UP, "Y");
	}
	#endregion
}
