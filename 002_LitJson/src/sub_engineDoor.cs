/*
 * An engine room door that opens once the access card is swiped. On load it picks the harbor or
 * underwater ambience from the chapter state and restores the door from the saved
 * ENGINE_DOOR_OPENED key. Until the door opens, clicking the wheel only shakes it and shows a
 * hint. A card dropped on the swipe hitbox saves the key at once and runs SwipeCard, which chains
 * the card, light, wheel and arrow animations before SetDoor opens the door.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class sub_engineDoor : SceneRoot
{
    private const string ENGINE_DOOR_OPENED = "ENGINE_DOOR_OPENED";

    public GameObject DoorClosed = null;
    public GameObject DoorOpen = null;
    public GameObject DoorWheel = null;
    public GameObject keyCard = null;
    public AudioClip wheelLockedSound = null;
    public Collider DoorTextPopupCollider = null;
    public GameObject redLight = null;
    public GameObject greenLight = null;
    public Animation arrowForward = null;
    public AmbiencePlayer harberAmbience = null;
    public AmbiencePlayer underwaterAmbience = null;

    private bool cardSwiped = false;
    public GameObject doorText = null;

    public AudioClip cardSwipeAudioClip = null;
    public AudioClip wheelTurnAudioClip = null;
    public AudioClip corridorAudioClip = null;

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();

        if (Chapter1.CurrentState == Chapter1.Chapter1State.IN_PORT)
        {
            harberAmbience.Play();
        }
        else
        {
            underwaterAmbience.Play();
        }
        // Only the key's presence is checked; the stored value is not read.
        SetDoor(Chapter1.GetChapterSceneState().hasKey(ENGINE_DOOR_OPENED));
        keyCard.active = false;

        greenLight.active = false;
    }

    private void OnGUIButtonPressed(GUIButton b)
    {
        if (b.name == "door_wheel")
        {
            AudioSource.PlayClipAtPoint(wheelLockedSound, Vector3.zero);
            DoorWheel.animation.Play("Door_wheelShake");
            HUD.Instance.DisplayPopupText("I need an access card.");
        }
    }

    public void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHitInfo)
    {
        // cardSwiped blocks a second swipe during this visit, since the saved key is read only in
        // OnSceneLoaded.
        if (magnifierHitInfo.item.name.Contains("in_card") &&
            (magnifierHitInfo.colliderName == "cardswip_hitbox") &&
            !cardSwiped)
        {
            cardSwiped = true;
            keyCard.active = true;
            // The key is saved before the animations run, so leaving mid-sequence still loads the
            // door as open.
            Chapter1.GetChapterSceneState().AddObject(ENGINE_DOOR_OPENED, true.ToString());
            StartCoroutine(SwipeCard());
        }
    }

    IEnumerator SwipeCard()
    {
        keyCard.animation.Play();
        AudioSource.PlayClipAtPoint(cardSwipeAudioClip, Vector3.zero);
        yield return new WaitForSeconds(keyCard.animation.clip.length);

        redLight.active = false;
        greenLight.active = true;
        DoorWheel.animation.Play("Door_wheelTurn2");
        AudioSource.PlayClipAtPoint(wheelTurnAudioClip, Vector3.zero);
        AudioSource.PlayClipAtPoint(corridorAudioClip, Vector3.zero);
        yield return new WaitForSeconds(DoorWheel.animation.GetClip("Door_wheelTurn2").length);
        
        arrowForward.renderer.enabled = true;
        arrowForward.Play();

        SetDoor(true);
    }

    /// <summary>
    /// Open shows DoorOpen and hides the closed door, wheel, text and popup collider; closed does
    /// the reverse.
    /// </summary>
    private void SetDoor(bool isOpen)
    {
        DoorTextPopupCollider.enabled = !isOpen;
        DoorOpen.active = isOpen;
        DoorClosed.active = !isOpen;
        DoorWheel.active = !isOpen;
        doorText.active = !isOpen;
    }
}
