/*
 * Rebuilds the bedroom from saved keys on load and keeps it in step afterwards. It chooses the
 * lock or the melted lock from the LOCK_REMOVED key, which cave_Chest writes, and removes the
 * block piece once it has been picked up. The painting is removed unless a chapter-wide key is
 * set, and the chest vignette's completion swaps the lock at once.
 */
using UnityEngine;

public class cave_Bedroom : SceneRoot
{
	private const string BLOCK_PIECE_PICKED_UP = "BLOCK_PIECE_PICKED_UP";

	public GameObject Lock;
    public GameObject MeltedLock;
    public GameObject BlockPiece;
	public GameObject PaintingImage;

	protected override void OnSceneLoaded()
	{
		base.OnSceneLoaded ();

		// This literal must match cave_Chest.LOCK_REMOVED, which is the value the chest writes
		// when the lock melts.
		if (SceneState.hasKey ("LOCK_REMOVED")) {
			Destroy(Lock);
            MeltedLock.SetActiveRecursively(true);
		}
		else {
			Lock.SetActiveRecursively(true);
            MeltedLock.SetActiveRecursively(false);
		}

        if (SceneState.hasKey(BLOCK_PIECE_PICKED_UP))
        {
            Destroy(BlockPiece);
        }

		// Read from the chapter's state rather than this scene's, so another scene can unlock the
		// painting.
		if (!Chapter4.GetChapterSceneState().hasKey("BEDROOM_PAINTING_UNLOCKED"))
		{
			Destroy(PaintingImage);
		}

    }
	
	protected override void OnCompleteVignette( string vignetteName )
	{
		base.OnCompleteVignette ( vignetteName );
		
		// Mirrors the load branch, so the melted lock shows as soon as the chest vignette
		// completes.
		if (vignetteName == Vignette.cave_Chest.ToString())
		{
			Destroy(Lock);
            MeltedLock.SetActiveRecursively(true);
		}
	}

    private void OnFlyFinished(GameObject flyObject)
    {
        if (flyObject == BlockPiece)
        {
            // Persisted so that the next OnSceneLoaded destroys the piece.
            SceneState.AddObject(BLOCK_PIECE_PICKED_UP, "y");
        }
    }
}
