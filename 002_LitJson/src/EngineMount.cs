/*
 * A slot in the engine puzzle that holds at most one EnginePiece and plays its own animations.
 * Awake finds clips on child Animations by a naming convention. PlacePiece picks the matching
 * child from the pieces list, shows it and records the inventory item that was dropped.
 * PutBackPiece runs a coroutine that animates the piece out, shows the inventory item again, then
 * clears both references and saves the scene. Switching the mount between the Clickable and
 * Default layers ties into EnginePieceMagnifier's raycast, which ignores the Clickable layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EngineMount : MonoBehaviour
{
    public string correctEnginePiece = string.Empty;
    public List<EnginePiece> pieces = new List<EnginePiece>();
    public GameObject animActive;
    public GameObject anim;
    public EngineMount requiredMount;
    public bool putBackPieceOnFail;

    private EnginePiece currentPiece;
    private EnginePiece currentInventoryPiece;
    private sub_engine_minigame scene = null;
    private bool busy = false;

    private AnimationClip inClip;
    private AnimationClip outClip;
    private AnimationClip successClip;
    private AnimationClip failClip;
    private AnimationClip activeClip;

    private Animation inAnimation = null;
    private Animation outAnimation = null;
    private Animation successAnimation = null;
    private Animation failAnimaiton = null;
    private Animation activeAnimation = null;

    private void Awake()
    {
        Animation[] animations = GetComponentsInChildren<Animation>();

        scene = FindObjectOfType(typeof(sub_engine_minigame)) as sub_engine_minigame;

        // Clips are named after this mount's GameObject name plus a suffix: a mount named
        // beltMount looks for beltMountIn, beltMountOut, beltMountSuccess, beltMountError and
        // beltMountActive. If several child Animations carry the same clip, the last one found
        // wins.
        foreach (Animation animation in animations)
        {
            if (animation.GetClip(name + "In") || animation.GetClip(name + "Out"))
            {
                if (animation.GetClip(name + "In"))
                {
                    inClip = animation.GetClip(name + "In");
                    inAnimation = animation;
                }

                if (animation.GetClip(name + "Out"))
                {
                    outClip = animation.GetClip(name + "Out");
                    outAnimation = animation;
                }
            }

            if (animation.GetClip(name + "Success"))
            {
                successClip = animation.GetClip(name + "Success");
                successAnimation = animation;
            }

            if (animation.GetClip(name + "Error"))
            {
                failClip = animation.GetClip(name + "Error");
                failAnimaiton = animation;
            }

            if (animation.GetClip(name + "Active"))
            {
                activeClip = animation.GetClip(name + "Active");
                activeAnimation = animation;
            }
        }
    }

    /// <summary>
    /// Turns on the animActive and anim objects; either may be left unassigned.
    /// </summary>
    public void OnSceneLoaded()
    {
        if (animActive != null)
        {
            animActive.SetActive(true);
        }
        if (anim != null)
        {
            anim.SetActive(true);
        }
    }

    /// <summary>
    /// False while empty; otherwise compares the shown piece's name with correctEnginePiece, so a
    /// mount set to belt is correct only for a piece named belt.
    /// </summary>
    public bool HasCorrectPiece
    {
        get
        {
            return currentPiece != null ? currentPiece.pieceName == correctEnginePiece : false;
        }
    }

    public bool PieceInstalled
    {
        get
        {
            return currentPiece != null;
        }
    }

    public EnginePiece CurrentPiece
    {
        get
        {
            return currentPiece;
        }
    }

    public EnginePiece CurrentInventoryPiece
    {
        get
        {
            return currentInventoryPiece;
        }
    }

    /// <summary>
    /// A required mount gates placement on that mount holding its correct piece, and this check
    /// wins over the transmission rule, which otherwise needs the arm open. A mount with neither
    /// can always take a piece.
    /// </summary>
    public bool CanPlacePiece
    {
        get
        {
            if (requiredMount)
            {
                return requiredMount.HasCorrectPiece;
            }
            if (name == "transmissionMount")
            {
                return scene.TrannyArm.Open;
            }
            return true;
        }
    }

    /// <summary>
    /// Matches by pieceName, so an inventory copy matches the mounted child of the same name.
    /// </summary>
    public bool InteractsWith(EnginePiece checkPiece)
    {
        foreach (EnginePiece piece in pieces)
        {
            if (piece.pieceName == checkPiece.pieceName)
            {
                return true;
            }
        }

        return false;
    }

    public void PlacePiece(EnginePiece checkPiece, bool instant = false)
    {
        // Kept so the put-back coroutine can reactivate the inventory object.
        currentInventoryPiece = checkPiece;
        // On the Clickable layer the mount drops out of EnginePieceMagnifier's drop raycast, so a
        // second piece cannot target it.
        gameObject.layer = LayerMask.NameToLayer("Clickable");

        foreach (EnginePiece piece in pieces)
        {
            if (piece.pieceName == checkPiece.pieceName)
            {
                currentPiece = piece;
            }
        }

        ComplexGuiUtilities.SetActiveRecursively(currentPiece.gameObject, true);
        // With instant set or no In clip, the Out clip is sampled at time zero, posing the piece
        // at that clip's first frame without playing anything.
        if (inAnimation && !instant)
        {
            inAnimation.Play(inClip.name);
        }
        else if (outAnimation != null)
        {
            outAnimation.gameObject.SampleAnimation(outClip, 0.0f);
        }

        // Every wrong placement counts as one puzzle error in the cumulative stats.
        if (!HasCorrectPiece)
        {
            ++SceneManager.CumulativeStats.numberOfEnginePuzzleErrors;
        }
    }

    public void PutBackPiece()
    {
        // A locked piece stays mounted, and a return already under way is not started twice.
        if ((currentPiece != null && currentPiece.locked) || busy)
        {
            return;
        }

        StartCoroutine(_PutBackPiece());
    }

    private IEnumerator _PutBackPiece()
    {
        if (currentPiece == null)
        {
            yield break;
        }

        busy = true;

        // Back on Default, the mount can be hit by the drop raycast again.
        gameObject.layer = LayerMask.NameToLayer("Default");

        if (outAnimation)
        {
            outAnimation.Play(outClip.name);
            yield return new WaitForSeconds(outClip.length);
        }

        // The inventory object is shown again only after the Out clip has finished.
        ComplexGuiUtilities.SetActiveRecursively(currentInventoryPiece.gameObject, true);
        ComplexGuiUtilities.SetActiveRecursively(currentPiece.gameObject, false);
        // One frame passes before clearing references, so callers that read CurrentInventoryPiece
        // right after PutBackPiece still see it; the emptied mount is saved once cleared.
        yield return null;
        currentPiece = null;
        currentInventoryPiece = null;
        busy = false;
        scene.Save();
    }

    private void OnSuccess()
    {
        if (successAnimation)
        {
            successAnimation.Play(successClip.name);
        }
    }

    private void OnFail()
    {
        if (failAnimaiton)
        {
            failAnimaiton.Play(failClip.name);
        }
    }

    private void OnActive()
    {
        if (activeAnimation)
        {
            activeAnimation.Play(activeClip.name);
        }
    }
}
