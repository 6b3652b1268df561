/*
 * Scrolls a background sideways while a single touch rests on the left or right collider, clamping
 * it between -700 and 700, and saves its integer x position when the scene fades out. Camera
 * scrolling through the HUD is turned off on load and turned back on at fade-out.
 */
using UnityEngine;
using System.Linq;

public class house_Overlook : SceneRoot
{
    const string POSITION = "POSITION";
    int position;

    #region Properties
    public Collider left;
    public Collider right;
    public Transform bg;
    public int scrollRate;
    #endregion

    #region Privates
    Camera cam;
    int minPos = -700, maxPos = 700;
    #endregion


    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();

        GameObject mainCamera = GameObject.Find("PersistentObjects/MainCamera");
        if (mainCamera != null)
        {
            cam = mainCamera.GetComponent<Camera>();
        }


        if (this.SceneState.activeObjects.ContainsKey(POSITION))
        {
            // A restored position reapplies only x; y and z keep their values from the scene.
            position = System.Convert.ToInt32(this.SceneState.activeObjects[POSITION]);
            bg.localPosition = new Vector3(position, bg.localPosition.y, bg.localPosition.z);
        }
        else
        {
            position = 0;
        }

        //Prevents the HUD from allowing the camera to scroll
        HUD.Instance.canScrollCamera = false;
    }


    void Save()
    {
        this.SceneState.AddObject(POSITION, position.ToString());
    }


    void Update()
    {
        if (cam == null) { return; }
        Ray ray;
        // Zero touches or more than one touch leave the background unchanged for this frame.
        if (Input.touchCount == 1)
        {
            ray = cam.ScreenPointToRay(Input.GetTouch(0).position);
        }
        else
        {
            return;
        }

        RaycastHit hitInfo;
        if (right.Raycast(ray, out hitInfo, 5000))
        {
            // Example: with scrollRate 200 and a 0.05 s frame, x moves by 10, so 695 becomes
            // min(705, 700) = 700. The right collider is tested first, and the int cast truncates
            // fractions toward zero.
            bg.localPosition = new Vector3(Mathf.Min((bg.localPosition.x + scrollRate * Time.deltaTime), maxPos), bg.localPosition.y, bg.localPosition.z);
            position = (int)bg.localPosition.x;
        }
        else if (left.Raycast(ray, out hitInfo, 5000))
        {
            bg.localPosition = new Vector3(Mathf.Max((bg.localPosition.x - scrollRate * Time.deltaTime), minPos), bg.localPosition.y, bg.localPosition.z);
            position = (int)bg.localPosition.x;
        }
    }

    protected override void OnSceneFadeOut()
    {
        base.OnSceneFadeOut();

        Save();

        //Allows the HUD be able to allow the camera to scroll            
        HUD.Instance.canScrollCamera = true;
    }
}
