/*
 * Lets the player drag an inventory engine piece onto an EngineMount. Init clones the selected
 * item under the magnifier's Mount and stops camera scrolling. OnUpdate then raycasts from the
 * pointer each frame and follows it while pressed. On release it either installs the piece and
 * tells the scene, or sends the clone flying back with an error. Either way camera scrolling is
 * restored and this magnifier destroys its own GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnginePieceMagnifier : Magnifier
{
    public class EnginePieceMagnifierHit
    {
        public EnginePiece item;
        public EngineMount mount;
    }

    private const string WRONG_SPOT_MESSAGE = "Hmm, that doesn't work...";

    private Transform previousParent = null;
    private EnginePiece enginePiece = null;
    private sub_engine_minigame scene = null;

    private List<Collider> engineMountColliders = new List<Collider>();

    public override void OnAwake()
    {
    }

    public void Init(GameObject selectedItem)
    {
        HeldItem = Instantiate(selectedItem) as GameObject;
        HeldItem.name = selectedItem.name;
        HUD.Instance.canScrollCamera = false;

        previousParent = selectedItem.transform.parent;
        enginePiece = HeldItem.GetComponent<EnginePiece>();
        // The clone's Awake ran under Unity's (Clone) name, so pieceName is copied from the source
        // object.
        enginePiece.pieceName = selectedItem.GetComponent<EnginePiece>().pieceName;

        EngineMount[] mounts = FindObjectsOfType(typeof(EngineMount)) as EngineMount[];
        foreach (EngineMount mount in mounts)
        {
            if (mount.InteractsWith(enginePiece))
            {
                engineMountColliders.Add(mount.collider);
            }
        }

        HeldItem.transform.parent = Mount;
        HeldItem.transform.localPosition = Vector3.zero;
        HeldItem.transform.localEulerAngles = Vector3.zero;
        HeldItem.transform.localScale = Vector3.one;

        scene = FindObjectOfType(typeof(sub_engine_minigame)) as sub_engine_minigame;
    }

    override protected void PutBack()
    {
        if (HeldItem != null)
        {
            HUD.Instance.DisplayPopupText(WRONG_SPOT_MESSAGE);
            ++SceneManager.CumulativeStats.numberOfEnginePuzzleErrors;
            HeldItem.transform.parent = null;
            FlyToTarget f = HeldItem.gameObject.AddComponent<FlyToTarget>();
            f.Init(previousParent);
        }
    }

    /// <summary>
    /// After a successful drop the clone is parked, hidden, under the original parent; the mount
    /// keeps it as its inventory piece and reactivates it when the piece is put back.
    /// </summary>
    protected void PutBackAuto()
    {
        if (HeldItem != null)
        {
            HeldItem.transform.parent = previousParent;
            HeldItem.transform.localPosition = Vector3.zero;
            HeldItem.SetActiveRecursively(false);
        }
    }

    public override void OnUpdate()
    {
        if (HeldItem != null)
        {
            EngineMount colliderItem = null;
            // The mask keeps every layer except Clickable, so mounts that already hold a piece are
            // passed over.
            GameObject result = CheckForObject(Camera.main, ~(1 << LayerMask.NameToLayer("Clickable")));
            if (result != null)
            {
                colliderItem = result.GetComponent<EngineMount>();
            }

            if (IsTouchUp())
            {
                if (colliderItem)
                {
                    EnginePieceMagnifierHit e = new EnginePieceMagnifierHit();
                    e.item = enginePiece;
                    e.mount = colliderItem;

                    // Hovering any mount is not enough: it must accept this piece, be empty and
                    // allow placement, otherwise the drop falls through to PutBack.
                    if (colliderItem.InteractsWith(enginePiece) && !colliderItem.PieceInstalled && colliderItem.CanPlacePiece)
                    {
                        colliderItem.PlacePiece(enginePiece);

                        if (scene)
                        {
                            // DontRequireReceiver lets the message go out even if the scene object
                            // has no handler.
                            scene.gameObject.SendMessage("OnEnginePieceMagnifierHit", e, SendMessageOptions.DontRequireReceiver);
                        }

                        PutBackAuto();
                        HUD.Instance.canScrollCamera = true;
                        Destroy(gameObject);
                        // Returning here skips the failure path below.
                        return;
                    }
                }

                PutBack();
                HUD.Instance.canScrollCamera = true;
                Destroy(gameObject);
            }
            else if (IsTouchDown())
            {
                UpdatePosition();
                SetState(colliderItem != null);
            }
        }
    }

    private GameObject CheckForObject(Camera rayCamera, int layer)
    {
        Ray ray = rayCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, rayCamera.farClipPlane, layer))
        {
            return hit.transform.gameObject;
        }
        return null;
    }
}
