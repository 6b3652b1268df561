/*
 * Shows a picked letter item enlarged inside a magnifier ring, and lets the player drag the ring
 * over the scene. Init reparents, relayers and scales the item. OnUpdate raycasts while the touch
 * is held to find a target whose name is the item's name plus "_b". On release, a match reports
 * the letter index to the target's root and hides both objects. A miss calls PutBack, which undoes
 * Init's changes and flies the item home. Either way the magnifier destroys itself.
 */
using UnityEngine;

public class LetterMagnifier : Magnifier 
{
    private const string WRONG_SPOT_MESSAGE = "Hmm, that doesn't work...";
    
    private int originalLayer;
    private Transform originalMount;
    private GameObject correctObject;

    private float viewingRadius = 1.0f;
    private float maxMagnifierScale = 3.5f;
    private int letterIndex = -1;

    /// <summary>
    /// This is kind of funky, but we're reading the sphere's radius off our 3D geometry
    /// </summary>
    public override void OnAwake()
    {
        // The ring's collider is used only to measure the viewing radius, then removed so it
        // cannot catch the raycasts in OnUpdate.
        SphereCollider sphere = MyTransform.Find("ring").GetComponent<SphereCollider>();
        viewingRadius = sphere.radius;
        Destroy(sphere);
        enabled = false;
    }

    /// <summary>
    /// Initializes this item at the correct spot
    /// </summary>
    /// <param name="selectedItem">The GameObject whose renderer will be scaled</param>
    public void Init(GameObject selectedItem, int letterIndex)
    {
        this.letterIndex = letterIndex;
        HUD.Instance.canScrollCamera = false;
        HeldItem = selectedItem;

        // Removing any running flight stops it from pulling the item away from the mount.
        Destroy(HeldItem.GetComponent<FlyToLocation>());

        // The original parent and layer are kept so PutBack can restore them.
        originalMount = HeldItem.transform.parent;
        HeldItem.transform.parent = Mount;
        HeldItem.transform.localPosition = Vector3.zero;
        HeldItem.transform.localEulerAngles = Vector3.zero;
        Renderer renderer = GetRenderer();
        originalLayer = renderer.gameObject.layer;
        renderer.gameObject.layer = LayerMask.NameToLayer("HUD");
       
        float maxSize = Mathf.Max(renderer.bounds.size.x,renderer.bounds.size.y);
        // The larger of the x and y extents is fitted to the ring's diameter, capped at 3.5. For
        // example, radius 1 and extent 0.5 give a factor of 4, which is capped to 3.5.
        float scaleFactor = viewingRadius * 2.0f / maxSize;
        HeldItem.transform.localScale = Vector3.one * Mathf.Min(scaleFactor,maxMagnifierScale);

        enabled = true;
    }

    protected override void PutBack()
    {
        HUD.Instance.DisplayPopupText(WRONG_SPOT_MESSAGE);
        Renderer renderer = GetRenderer();
        renderer.gameObject.layer = originalLayer;
        HeldItem.transform.parent = originalMount;
        HeldItem.transform.localScale = Vector3.one;
        // The item flies back to its original mount's position rather than jumping there.
        FlyToLocation flyScript = HeldItem.AddComponent<FlyToLocation>();
        flyScript.Initialize(originalMount.position);
        HUD.Instance.canScrollCamera = true;

        // Get rid of the magnifiers
        Destroy(gameObject);
    }

    private Renderer GetRenderer()
    {
        Renderer renderer = HeldItem.GetComponent<Renderer>();

        // Falls back to a child renderer when the item itself has none.
        if (renderer == null)
        {
            renderer = HeldItem.GetComponentInChildren<Renderer>();
        }

        return renderer;
    }

    public override void OnUpdate()
    {
        if (IsTouchDown())
        {
            Vector3 position = GetTouchPosition();
            Ray ray = Camera.main.ScreenPointToRay(position);
            RaycastHit hit;

            bool isHittingOne = false;

            if (Physics.Raycast(ray, out hit, 10000))
            {
                // Any object ending in "_b" sets the hover state, but only the exact name match is
                // kept as the drop target.
                isHittingOne |= hit.transform.name.EndsWith("_b");

                if (hit.transform.name == HeldItem.name + "_b")
                {
                    correctObject = hit.transform.gameObject;
                }
                else
                {
                    correctObject = null;
                }
            }
            else
            {
                correctObject = null;
            }

            SetState(isHittingOne);
            UpdatePosition();
        }
        else if (IsTouchUp())
        {
            if (correctObject != null)
            {
                // RequireReceiver makes Unity log an error if the target's root has no
                // OnLettersFound handler.
                correctObject.transform.root.SendMessage("OnLettersFound", letterIndex, SendMessageOptions.RequireReceiver );
                HeldItem.transform.parent = originalMount;
                HeldItem.SetActiveRecursively(false);
                HUD.Instance.canScrollCamera = true;

                // Get rid of the magnifiers
                Destroy(gameObject);

                // Destroy is deferred to the end of the frame, so this and the next lines still
                // run.
                correctObject.SetActiveRecursively(false);
            }
            else
            {
                PutBack();
            }
            correctObject = null;
        }
    }
}
