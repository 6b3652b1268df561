/*
 * Each frame, after all Update calls, copies another camera's orthographic size and world position
 * onto this object's camera, using references cached in Awake.
 */
using UnityEngine;

public class CopyCameraSettings : MonoBehaviour
{
	public Camera cameraToCopy;

	private Transform cameraTransform;
	private Transform myTransform;
	private Camera myCamera;

	void Awake()
	{
		myTransform = transform;
		myCamera = camera;

		cameraTransform = cameraToCopy.transform;
	}

	// Update is called once per frame
	void LateUpdate()
	{
		myCamera.orthographicSize = cameraToCopy.orthographicSize;
		myTransform.position = cameraTransform.position;
	}
}
