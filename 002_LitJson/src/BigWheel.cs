/*
 * Reacts to the big-wheel mount's outcome with animations and, in one case, by emptying three
 * other mounts. Start looks up the scene controller and the child Animation. On failure it acts
 * only when the belt mount holds the right piece. If the middle pole is right and the arm is not
 * open, it plays the error clip. If the arm is open, it waits that clip's length and returns the
 * small wheel, belt and transmission pieces to inventory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BigWheel : MonoBehaviour
{
    private Animation myAnimation = null;
    private sub_engine_minigame scene = null;

    private void Start()
    {
        scene = FindObjectOfType(typeof(sub_engine_minigame)) as sub_engine_minigame;
        myAnimation = GetComponentInChildren<Animation>();
    }

    private void OnFail()
    {
        if (scene.Mounts["beltMount"].HasCorrectPiece)
        {
            StartCoroutine(_OnFail());
        }
    }

    private IEnumerator _OnFail()
    {
        if (scene.Mounts["middlePoleMount"].HasCorrectPiece && scene.TrannyArm.Open == false)
        {
            myAnimation.Play("bigWheelMountError");
            yield return new WaitForSeconds(myAnimation.GetClip("bigWheelMountError").length);
        }
        else if (scene.TrannyArm.Open == true)
        {
            yield return new WaitForSeconds(myAnimation.GetClip("bigWheelMountError").length);
            
            scene.Mounts["smallWheelMount"].PutBackPiece();
            // Reading CurrentInventoryPiece right after PutBackPiece works because EngineMount
            // clears it only a frame later.
            scene.PiecesInInventory[scene.Mounts["smallWheelMount"].CurrentInventoryPiece.pieceName] = scene.Mounts["smallWheelMount"].CurrentInventoryPiece;
            
            scene.Mounts["beltMount"].PutBackPiece();
            scene.PiecesInInventory[scene.Mounts["beltMount"].CurrentInventoryPiece.pieceName] = scene.Mounts["beltMount"].CurrentInventoryPiece;

            scene.Mounts["transmissionMount"].PutBackPiece();
            scene.PiecesInInventory[scene.Mounts["transmissionMount"].CurrentInventoryPiece.pieceName] = scene.Mounts["transmissionMount"].CurrentInventoryPiece;
        }
    }

    private void OnSuccess()
    {
        myAnimation.Play("bigWheelMountSuccess");
    }
}
