/*
 * Tracks two orb pads, whose placement flags are saved as bool strings in the scene state.
 * Dropping an orb item on a pad's hand removes the hand and its popup, shows the orb and plays the
 * arm animation through MoveArm. MoveArm saves, and once the arm finishes it runs Complete if both
 * orbs are placed. Complete plays the initial group's animation, swaps that group for the complete
 * group and enables the mad lab navigation. Loading restores either the finished layout or each
 * placed orb with its arm posed at the last frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class house_Pool : SceneRoot
{
    const string RIGHT_ORB_KEY = "RIGHT_ORB_KEY";
    const string LEFT_ORB_KEY = "LEFT_ORB_KEY";
    #region Properties
    public GameObject initial;
    public GameObject complete;
    public MeshRenderer leftOrb;
    public MeshRenderer rightOrb;
    public Animation rightArmAnimation;
    public Animation leftArmAnimation;
    public Animation madLabNavArrow;
    public SceneChangeButton madLabNav;
    #endregion

    #region Privates
    bool leftOrbPlaced;
    bool rightOrbPlaced;
    #endregion

    #region Const
    public AudioClip orbPlacedSound;
    #endregion

    public InteractiveObject leftHand;
    public InteractiveObject rightHand;
    public StaticHinter leftHint;
    public StaticHinter rightHint;
    public GameObject leftHandTextPopup;
    public GameObject rightHandTextPopup;

    protected override void OnSceneLoaded()
    {
        base.OnSceneLoaded();

        LoadFlags();

        if (IsCompleted())
        {
            complete.SetActiveRecursively(true);
            // The initial group is posed at its final frame before it is hidden, matching how
            // Complete leaves it.
            initial.SampleAnimation(initial.animation.clip, initial.animation.clip.length);
            initial.SetActiveRecursively(false);
            madLabNav.disabled = false;
            madLabNavArrow.Play();
        }
        else
        {
            // The arrow animation plays on a completed load; otherwise it is held at its first
            // frame.
            madLabNavArrow.gameObject.SampleAnimation(madLabNavArrow.clip, 0f);
            complete.SetActiveRecursively(false);
            initial.SetActiveRecursively(true);
            if (leftOrbPlaced)
            {
                leftOrb.enabled = true;
                leftArmAnimation.gameObject.SampleAnimation(leftArmAnimation.clip, leftArmAnimation.clip.length);
                Destroy(leftHand.gameObject);
                Destroy(leftHandTextPopup);
            }
            if (rightOrbPlaced)
            {
                rightOrb.enabled = true;
                rightArmAnimation.gameObject.SampleAnimation(rightArmAnimation.clip, rightArmAnimation.clip.length);
                Destroy(rightHand.gameObject);
                Destroy(rightHandTextPopup);
            }
        }
    }

    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();        
        
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 43);
    }

    void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHit)
    {
        // Any item whose name contains "orb" fits either pad.
        if (magnifierHit.item.name.Contains("orb"))
        {
            //left pad
            if (leftHand != null && magnifierHit.colliderName == leftHand.name)
            {
                leftOrbPlaced = true;
                leftOrb.enabled = true;
                Destroy(leftHand.gameObject);
                Destroy(leftHandTextPopup);
                    
				StartCoroutine(MoveArm(leftArmAnimation));
            }//right pad
            else if (rightHand != null && magnifierHit.colliderName == rightHand.name)
            {
                rightOrbPlaced = true;
                rightOrb.enabled = true;
                Destroy(rightHand.gameObject);
                Destroy(rightHandTextPopup);
				StartCoroutine(MoveArm(rightArmAnimation));
            }
        }
    }
	
	IEnumerator MoveArm(Animation armAnimation)
	{
		AudioSource.PlayClipAtPoint(orbPlacedSound, Vector3.zero);
		armAnimation.Play();
        // Saving before the wait keeps the placement even if the scene is left while the arm is
        // still moving.
        Save();
		yield return new WaitForSeconds(armAnimation.clip.length);

		// Completion waits until the arm animation ends.
		if (IsCompleted())
		{
			// Both flags are already set when the second arm ends, so the pad filled last is the
			// one that triggers Complete.
			StartCoroutine(Complete());
		}
	}

    IEnumerator Complete()
    {
        initial.animation.Play();
        yield return new WaitForSeconds(initial.animation.clip.length);
        initial.SetActiveRecursively(false);
        complete.SetActiveRecursively(true);
        madLabNav.disabled = false;
        madLabNavArrow.Play();
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 50);
    }

    void Save()
    {
        // bool.ToString writes "True" or "False", which bool.Parse in LoadFlags reads back.
        this.SceneState.AddObject(LEFT_ORB_KEY, leftOrbPlaced.ToString());
        this.SceneState.AddObject(RIGHT_ORB_KEY, rightOrbPlaced.ToString());
    }

    void LoadFlags()
    {
        // A missing key leaves its pad unplaced.
        leftOrbPlaced = false;
        rightOrbPlaced = false;

        if (this.SceneState.hasKey(LEFT_ORB_KEY))
        {
            leftOrbPlaced = bool.Parse(this.SceneState.getValue(LEFT_ORB_KEY));
        }
        if (this.SceneState.hasKey(RIGHT_ORB_KEY))
        {
            rightOrbPlaced = bool.Parse(this.SceneState.getValue(RIGHT_ORB_KEY));
        }
    }

    bool IsCompleted()
    {
        return leftOrbPlaced && rightOrbPlaced;
    }


    protected override bool HasHints()
    {
        return true;
    }

    protected override bool OnHintUsed()
    {
        bool hintUsed = false;

        // Hints point at the left pad first, then the right; with both placed, no hint fires, none
        // is deducted and false is returned.
        if (!leftOrbPlaced)
        {
            leftHint.FireHint();
            hintUsed = true;
        }
        else if (!rightOrbPlaced)
        {
            rightHint.FireHint();
            hintUsed = true;
        }

        if (hintUsed)
            HUD.Instance.DecHint();

        return hintUsed;
    }
}
