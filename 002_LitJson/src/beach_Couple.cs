/*
 * Runs the conversation with the beach couple. On load it plays a music sting, creates a
 * conversation popup as a child and picks the starting node from chapter flags, inventory and this
 * scene's saved keys. It then shows the dog and watch only if they were already returned.
 * Conversation events arrive through OnChatMessageDisplayed, which moves the watch or dog from the
 * inventory into SceneState and may push a follow-up message. On "BM21" it starts the key
 * animation, which ends by adding the key to the inventory. Closing the conversation completes any
 * key hand-over still running and then loads beach_Landing.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class beach_Couple : SceneRoot
{
    private const string DOG = "dog";
    private const string WATCH = "watch";
    private const string KEY = "couple_key";

    private const string INVENTORY_DOG = "in_dog";
    private const string INVENTORY_WATCH = "in_watch";
    private const string INVENTORY_KEY = "in_keyBeach";

    private const string RETURNED_DOG = "RETURNED_DOG";
    private const string RETURNED_WATCH = "RETURNED_WATCH";
    private const string GIVEN_KEY = "GIVEN_KEY";

    public TextAsset conversationFile;

    public AudioClip coupleStingAudioClip;

    private GameObject coupleConversation;
    private ConversationSystem coupleConversationSystem;

    private GameObject dog;
    private GameObject watch;
    private GameObject key;

    private bool keyIsFlying;

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();
        SoundManager.Instance.PlayClipAtPoint(coupleStingAudioClip, Vector3.zero, SoundManager.AudioType.MUSIC);
        startCoupleConversation();
    }

    private void startCoupleConversation()
    {
        coupleConversation = Instantiate(Resources.Load("prefabs/Popup_conversation")) as GameObject;
        coupleConversation.transform.parent = transform;
        coupleConversationSystem = coupleConversation.GetComponent<ConversationSystem>();

        // Each later check overrides the earlier ones, so priority rises from "start" to returning
        // visitor, to inventory contents, to both items returned, to key given. For example, a
        // player who still holds both items but has been given the key starts at BM22.
        string startingNode = "start";

        if (Chapter2.GetChapterSceneState().hasKey("TALKED_TO_COUPLE"))
        {
            startingNode = "BMBASE";
        }

        if (InventoryManager.Instance.HasItem(INVENTORY_WATCH) && InventoryManager.Instance.HasItem(INVENTORY_DOG))
        {
            startingNode = "BM_HAS_BOTH";
        }
        else if (InventoryManager.Instance.HasItem(INVENTORY_WATCH))
        {
            startingNode = "BM14";
        }
        else if (InventoryManager.Instance.HasItem(INVENTORY_DOG))
        {
            startingNode = "BM17";
        }

        if (SceneState.hasKey(RETURNED_DOG) && SceneState.hasKey(RETURNED_WATCH))
        {
            startingNode = "BM21";
        }

        if (SceneState.hasKey(GIVEN_KEY))
        {
            startingNode = "BM22";
        }

        // Set only after the check above, so the first visit still starts at "start" and every
        // later visit sees the flag.
        Chapter2.GetChapterSceneState().AddObject("TALKED_TO_COUPLE", "y");
        coupleConversationSystem.Initialize(conversationFile, startingNode);

        // GameObject.Find only finds active objects, so the key must be active at load. It is
        // hidden right after being found and stays hidden until the hand-over animation.
        dog = GameObject.Find(DOG);
        watch = GameObject.Find(WATCH);
        key = GameObject.Find(KEY);
        key.SetActiveRecursively(false);

        UpdateDisplay();
    }

    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();
        if (coupleConversationSystem != null)
        {
            coupleConversationSystem.startPlaySoundIfAppropriate();
        }
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 17);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 13);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Character, 2);
    }

    private void UpdateDisplay()
    {
        if (dog != null)
        {
            // Only the presence of the key matters, not its stored "Y". A returned item reappears
            // with the couple.
            dog.SetActiveRecursively(SceneState.hasKey(RETURNED_DOG));
        }

        if (watch != null)
        {
            watch.SetActiveRecursively(SceneState.hasKey(RETURNED_WATCH));
        }
    }

    private void OnChatMessageDisplayed(string messageName)
    {
        switch (messageName)
        {
            // The watch hand-over runs only while the watch is still in the inventory, so a
            // repeated BM15 does not record it twice. The follow-up is BM15.1 if the dog is still
            // held and BM15.2 if the dog was already returned; otherwise there is none.
            case "BM15":
            if (InventoryManager.Instance.HasItem(INVENTORY_WATCH))
            {
                InventoryManager.Instance.RemoveItem(INVENTORY_WATCH, true);
                SceneState.AddObject(RETURNED_WATCH, "Y");
                UpdateDisplay();
                PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 15);

                if (InventoryManager.Instance.HasItem(INVENTORY_DOG))
                {
                    coupleConversationSystem.DisplayMessage("BM15.1");
                }
                else if (SceneState.hasKey(RETURNED_DOG))
                {
                    coupleConversationSystem.DisplayMessage("BM15.2");
                }
            }
            break;

            // Mirrors the BM15 case for the dog, with BM18.1 and BM18.2 as the follow-ups.
            case "BM18":
            if (InventoryManager.Instance.HasItem(INVENTORY_DOG))
            {
                InventoryManager.Instance.RemoveItem(INVENTORY_DOG, true);
                SceneState.AddObject(RETURNED_DOG, "Y");
                UpdateDisplay();
                PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 14);

                if (InventoryManager.Instance.HasItem(INVENTORY_WATCH))
                {
                    coupleConversationSystem.DisplayMessage("BM18.1");
                }
                else if (SceneState.hasKey(RETURNED_WATCH))
                {
                    coupleConversationSystem.DisplayMessage("BM18.2");
                }
            }
            break;

            case "BM2":
            if (SceneState.hasKey(RETURNED_DOG))
            {
                coupleConversationSystem.DisplayMessage("BM2.1");
            }
            break;

            case "BM21":
            // Started by name so that OnConversationClosed can stop it with the string overload of
            // StopCoroutine.
            StartCoroutine("animateGiveKey");
            break;
        }
    }

    private IEnumerator animateGiveKey()
    {
        key.SetActiveRecursively(true);
        Animation keyAnimation = key.animation;
        keyAnimation.Play();
        keyIsFlying = true;
        // keyIsFlying stays true for exactly the clip's length, and the key and the GIVEN_KEY flag
        // are granted only after that wait.
        yield return new WaitForSeconds(keyAnimation.clip.length);
        keyIsFlying = false;
        InventoryManager.Instance.OnAddItem(INVENTORY_KEY, false);
        SceneState.AddObject(GIVEN_KEY, "y");
    }
    private void OnConversationClosed()
    {
        // If the conversation closes mid-animation, the coroutine is stopped before its reward
        // lines run, so the same reward is granted here instead. Without this the key would be
        // lost.
        if (keyIsFlying)
        {
            StopCoroutine("animateGiveKey");
            InventoryManager.Instance.OnAddItem(INVENTORY_KEY, false);
            SceneState.AddObject(GIVEN_KEY, "y");
        }
        SceneManager.Instance.OnLoadScene(Scene.beach_Landing, false, true, true, Vignette.None, false, false);
    }
}
