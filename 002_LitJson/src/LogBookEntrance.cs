using UnityEngine;

/// <summary>
/// This is part of the open log book sequence. It is instantiated at the center of the screen
/// And lerps towards the transform point of the log book icon, shrinking over time. At the end
/// of the lerp, it deletes itself
/// </summary>
public class LogBookEntrance : MonoBehaviour 
{
    public const float TOTAL_TIME = 1.25f;
    private const float WAIT_TIME = 0.25f;
    
    private const int STATE_WAIT = 0;
    private const int STATE_LERP = 1;
    private const int STATE_DEAD = 2;

    private Transform myTransform;
    private Vector3 startPosition;
    private Vector3 targetPosition;

    private float lerpFactor;

    private float waitTimer = WAIT_TIME;

    private int state;

    void Start()
    {
        myTransform = transform;
        targetPosition = HUD.Instance.logBookButton.transform.position;

        startPosition = new Vector3();
        startPosition.x = Screen.width * .5f;
        startPosition.y = Screen.height * .5f;
        // The screen centre is converted through the HUD camera so start and target share the same
        // world space.
        startPosition = HUD.Instance.HUDCamera.ScreenToWorldPoint(startPosition);
        // Z is copied from the target so only x and y move during the lerp.
        startPosition.z = targetPosition.z;

    }
    void Update()
    {
        switch (state)
        {
            case STATE_WAIT:
                StateWait();
                break;

            case STATE_LERP:
                StateLerp();

                break;

            case STATE_DEAD:
                break;
        }
    }

    void StateWait()
    {
        waitTimer -= Time.deltaTime;

        if (waitTimer <= 0f)
        {
            state = STATE_LERP;
        }
    }

    void StateLerp()
    {
        // lerpFactor grows by seconds, so the lerp takes one second after the 0.25 second wait:
        // 0.25 + 1 = TOTAL_TIME.
        lerpFactor += Time.deltaTime;

        myTransform.position = Vector3.Lerp(startPosition, targetPosition, lerpFactor);
        myTransform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, lerpFactor);

        if (lerpFactor >= 1.0f)
        {
            // Destroy takes effect after this frame, and the dead state stops further lerp steps
            // until then.
            Destroy(gameObject);
            state = STATE_DEAD;
        }
    }

}
