/*
 * Rescales the object once at start so its renderer's on-screen extent matches the screen. It
 * projects the renderer's bounds through CameraZoomer's camera and multiplies the x and y scale by
 * the ratio of screen size to the object's pixel size.
 */
using UnityEngine;

public class MakeFullScreen : MonoBehaviour
{
    void Start()
    {
        int pixelHeight = Screen.height;
        int pixelWidth = Screen.width;

        Camera cam = CameraZoomer.Instance.camera;

        Bounds articleBounds = renderer.bounds;
        Vector3 min_corner = cam.WorldToScreenPoint(articleBounds.min);
        Vector3 max_corner = cam.WorldToScreenPoint(articleBounds.max);

        Bounds screenSpace = new Bounds();
        screenSpace.SetMinMax(min_corner, max_corner);

        float widthOn2 = screenSpace.size.x;
        float heightOn2 = screenSpace.size.y;
        if (heightOn2 < 0) heightOn2 *= -1;
        if (widthOn2 < 0) widthOn2 *= -1;
        // E.g. an object 400 pixels wide on an 800-pixel screen gets widthAdj 2, doubling its x
        // scale.
        float widthAdj = pixelWidth / widthOn2;
        float heightAdj = pixelHeight / heightOn2;

        Vector3 localScale = transform.localScale;
        localScale.x *= widthAdj;
        localScale.y *= heightAdj;
        transform.localScale = localScale;
    }
}
