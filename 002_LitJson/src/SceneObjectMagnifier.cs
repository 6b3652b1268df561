/*
 * Lets the player carry an object under the magnifier ring and drop it on one of a set of target
 * objects. OnAwake takes the viewing radius from the ring's SphereCollider and turns the component
 * off; Init turns it back on after CommonInit has moved the held object onto the HUD layer, saved
 * its transform, parented it to Mount and scaled it to fit. While a touch is held, each frame
 * raycasts from the main camera and shows the "press" state if a hit's name matches a target. On
 * release, a match sends OnSceneMagnifierFinish to the hit object and hides it; otherwise PutBack
 * flies the item home.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneObjectMagnifier : Magnifier
{
	private const float MAX_MAGNIFIER_SIZE_MULT = 3.5f;

	private float viewingRadius = 1;

	private float maxMagnifierScale = MAX_MAGNIFIER_SIZE_MULT;
	private float flySpeedFactor = 1;

	private int originalLayer;
	private Transform originalMount;
	private Vector3 originalPos;
	private Vector3 originalRotation;
	private Vector3 originalScale;

	private List<GameObject> targetGameObjects;
	private Collider targetCollider;
	private GameObject correctObject;

	private bool objectsPersist = false;

	public SceneObjectMagnifier()
	{
	}


	public override void OnAwake()
	{
		SphereCollider radiusClass = MyTransform.Find( "ring" ).GetComponent<SphereCollider>();
		viewingRadius = radiusClass.radius;
		GameObject.Destroy( radiusClass );

		// Stays disabled, so no Update or touch handling runs, until CommonInit has set HeldItem.
		enabled = false;
	}

	public void Init( GameObject selectedItem, GameObject[] targetItems, bool persistObjects = false )
	{
		targetGameObjects = new List<GameObject>();
		foreach( GameObject targetItem in targetItems )
		{
			targetGameObjects.Add( targetItem );
		}
		CommonInit( selectedItem, persistObjects );
	}

	public void Init( GameObject selectedItem, GameObject targetItem, bool persistObjects = false )
	{
		this.targetGameObjects = new List<GameObject>();
		targetGameObjects.Add( targetItem );
		CommonInit( selectedItem, persistObjects );
	}

	private void CommonInit( GameObject selectedItem, bool persistObjects )
	{
		HeldItem = selectedItem;
		objectsPersist = persistObjects;

		if( targetGameObjects != null && targetGameObjects.Count > 0 )
		{
			foreach( GameObject target in targetGameObjects )
			{
				if( target == null )
				{
					continue;
				}
				targetCollider = target.collider;

				// A non-null target without a collider logs an error and returns early, which
				// leaves the magnifier disabled and the held item untouched.
				if( targetCollider == null )
				{
					Debug.LogError("TargetItem didn't have a collider attached to it...");
					return;
				}
			}
		}

		HUD.Instance.canScrollCamera = false;

		// The layer is saved before ForceToHUD changes it; RestoreLayer later puts this single
		// value on every descendant.
		originalLayer = HeldItem.layer;

		// Don't let the object fly anywhere now, lets keep it steady.
		GameObject.Destroy( HeldItem.GetComponent<FlyToLocation>() );

		Transform heldItemTransform = HeldItem.transform;
		ForceToHUD( heldItemTransform );
		originalMount = heldItemTransform.parent;
		originalPos = heldItemTransform.position;
		originalRotation = heldItemTransform.eulerAngles;
		originalScale = heldItemTransform.localScale;

		heldItemTransform.parent = Mount;

		heldItemTransform.localPosition = Vector3.zero;
		heldItemTransform.localEulerAngles = Vector3.zero;
		// Bounds are measured after the local scale is reset to one, so the fit is the same
		// however the item was scaled before.
		heldItemTransform.localScale = Vector3.one;
		Renderer renderer = HeldItem.renderer;
		if( renderer == null )
		{
			// If there is no renderer on the HeldItem, ask its MovableGamePiece for one.
			var movableGamePiece = HeldItem.GetComponent<MovableGamePiece>();
			if( movableGamePiece != null )
			{
				renderer = movableGamePiece.GetRenderer();
			}
		}
		if (renderer == null )
		{
			Debug.LogError("Held item has no renderer, nor is one specified in the MovableGamePiece script");
		}

		float longestSide = Mathf.Max( renderer.bounds.size.x, renderer.bounds.size.y );
		// Fits the longest side into the viewing circle's diameter, up to 3.5 times: radius 1 with
		// a longest side of 0.5 gives 4, which is capped to 3.5.
		float scale = viewingRadius * 2 / longestSide;

		HeldItem.transform.localScale = HeldItem.transform.localScale * Mathf.Min( scale, maxMagnifierScale );

		// Move the object so that it's _center_ is on the mount point not the pivot.
		HeldItem.transform.position += HeldItem.transform.position - renderer.bounds.center;

		enabled = true;
	}

	private void ForceToHUD( Transform trans )
	{
		trans.gameObject.layer = LayerMask.NameToLayer( "HUD" );

		foreach( Transform t in trans )
		{
			ForceToHUD( t );
		}
	}

	private void RestoreLayer( Transform trans )
	{
		trans.gameObject.layer = originalLayer;

		foreach( Transform t in trans )
		{
			RestoreLayer( t );
		}
	}

	protected override void PutBack ()
	{
		RestoreLayer( HeldItem.transform );

		HeldItem.transform.parent = originalMount;
		HeldItem.transform.eulerAngles = originalRotation;
		// Scale goes back to the value it had before Init.
		HeldItem.transform.localScale = originalScale;

		HeldItem.SendMessageUpwards( "OnSceneItemPutBack", HeldItem, SendMessageOptions.DontRequireReceiver );

		FlyToLocation ftl = HeldItem.AddComponent<FlyToLocation>();
		ftl.Initialize( originalPos );
		ftl.SetSpeedFactor( flySpeedFactor );

		HUD.Instance.canScrollCamera = true;
		GameObject.Destroy( gameObject );
	}

	public void SetFlySpeedFactor( float factor )
	{
		this.flySpeedFactor = factor;
	}

	public void SetOriginalPositionOffsets(Vector3 oPos)
	{
		// CommonInit overwrites originalPos, so this must be called after Init to change where
		// PutBack sends the item.
		this.originalPos = oPos;
	}

	public override void OnUpdate()
	{
		if( IsTouchDown() )
		{
			// Shoot a ray at the touch position.
			Vector3 screenPos = GetTouchPosition();
			Ray ray = Camera.main.ScreenPointToRay(screenPos);

			correctObject = null;
			RaycastHit[] hits =Physics.RaycastAll (ray, 10000);

			foreach (RaycastHit hit in hits)
			{
				// Matches by name only, so any hit object with the same name as a target counts,
				// and the first matching hit in the array wins.
				if( targetGameObjects != null && targetGameObjects.Count > 0 && NameIsPresent( hit.transform.name ) )
				{
					correctObject = hit.transform.gameObject;
					break;
				}
			}

			SetState( correctObject != null );

			UpdatePosition();
		}
		else
		{
			if( correctObject != null )
			{
				HeldItem.transform.parent = originalMount;
				HUD.Instance.canScrollCamera = true;

				// Destroy is deferred to the end of the frame, so the lines after it still run.
				GameObject.Destroy( this.gameObject );

				// RequireReceiver makes Unity log an error if no object up the hierarchy handles
				// this message.
				correctObject.SendMessageUpwards("OnSceneMagnifierFinish", HeldItem, SendMessageOptions.RequireReceiver);
				correctObject.SetActiveRecursively(false);
				RestoreLayer( HeldItem.transform );

				// The held item stays active only when Init was told to keep objects.
				HeldItem.active = objectsPersist;
			}
			else
			{
				// PutBack destroys this magnifier and starts the fly-back before the failure
				// message is sent.
				PutBack();
				HeldItem.SendMessageUpwards( "OnSceneMagnifierFinishFailure", HeldItem, SendMessageOptions.DontRequireReceiver );
			}
			correctObject = null;
		}
	}

	private bool NameIsPresent( string name )
	{
		foreach( GameObject target in targetGameObjects )
		{
			if( target == null )
			{
				continue;
			}
			if( target.name == name )
			{
				return true;
			}
		}
		return false;
	}
}
