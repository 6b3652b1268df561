/*
 * Runs the elevator control puzzle: one missing dial must be placed, then three dials and a slider
 * set to fixed values. Knob and slider events update the current divisions, save them, and start
 * CheckAnswer. CheckAnswer succeeds only after the chapter's letter puzzle is completed. On
 * success it plays the light animation before completing. Placement, dial divisions and slider
 * position persist in scene state. Hints solve one step at a time in the same order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
public class beach_Elevator_Knobs : VignetteRoot
{
    private static string KNOB_ITEM_NAME = "in_dial";
    /// <summary>
    /// Target division per dial, indexed in the same order as the knobs list.
    /// </summary>
    private static int[] KNOB_CORRECT_POSITIONS = new int[] {2, 6, 5};
    private const int SLIDER_CORRECT_VALUE = 3;

    /// <summary>
    /// Five steps cover placing the dial, three dials and the slider.
    /// </summary>
    private const int AUTO_COMPLETE_STEPS = 5;

    private const string KNOB_PLACED = "KNOB_PLACED";
    private const string KNOB_POSITIONS = "KNOB_POSITIONS";
    private const string ARROW_POSITION = "ARROW_POSITION";

    public Animation lightAnimation;
    public GameObject knob;

    public GameObject slider;

	public InteractiveObject emptyKnob;
	public AudioClip knobClickSound;

    public List<GameObject> knobs = new List<GameObject>();
    private List<int> currentKnobDivisions = new List<int>();
    private int currentSliderDivision;

    private bool knobPlaced = false;

    /// <summary>
    /// Maps each knob object to its index, so a knob event can find which division slot to update.
    /// </summary>
    private Dictionary<GameObject, int> knobArrayPositions;
    private List<GUIKnobControl> knobControls = new List<GUIKnobControl>();
    private GUISliderControl sliderControl;

    /// <summary>
    /// True while the success animation plays, so an early close can still complete the puzzle.
    /// </summary>
    private bool completedAndAnimationPlaying = false;


    protected override void OnVignetteLoaded(SceneRoot curRoot)
    {
        base.OnVignetteLoaded(curRoot);

        // Sampling at time zero shows the lights in their starting state without playing the
        // animation.
        lightAnimation.gameObject.SampleAnimation(lightAnimation.clip, 0);

		MiniGame.Start(vignetteName);
		if (slider == null)
        {
            Debug.LogError("beach_elevator_knobs doesn't have a slider configured");
        }

        sliderControl = slider.GetComponent<GUISliderControl>();

        if (sliderControl == null)
        {
            Debug.LogError("beach_elevator_knobs has a slider, but it doesn't have a GUISliderControl on it");
        }

        knobArrayPositions = new Dictionary<GameObject, int>();
        for (var i = 0; i < knobs.Count; i++)
        {
            knobControls.Add(knobs[i].GetComponent<GUIKnobControl>());
            // Adding the same knob object twice would throw here, since each object is a
            // dictionary key.
            knobArrayPositions.Add(knobs[i], i);
        }

        Load();

        // Cheater below.
        if (CheatSystem.Instance.AutoCompletePuzzles == true)
        {
            // Auto-complete runs only when the dial is placed or can be placed; otherwise the
            // first hint would just show text.
            if (knobPlaced || InventoryManager.Instance.HasItem(KNOB_ITEM_NAME))
            {
                for (var i = 0; i < AUTO_COMPLETE_STEPS; ++i)
                {
                    UseHint();
                }
            }
        }
    }

    private void OnItemMagnifierHit(ItemMagnifier.ItemMagnifierHit magnifierHitInfo)
    {
        // The dial is placed only when the dial item lands on the mount collider and no dial is
        // placed yet. Save runs in every case.
        if (magnifierHitInfo.item != null && magnifierHitInfo.item.name.Contains(KNOB_ITEM_NAME) && magnifierHitInfo.colliderName == "knob_mount" && !knobPlaced)
        {
            placeKnob();
            AudioSource.PlayClipAtPoint(knobClickSound, Vector3.zero);
        }

        Save();
    }

    private void placeKnob()
    {
        knobPlaced = true;
        knob.SetActiveRecursively(true);
        if (emptyKnob != null && emptyKnob.gameObject != null)
        {
            // The empty socket object is destroyed once the real dial is shown.
            GameObject.Destroy(emptyKnob.gameObject);
        }
    }

    void GUIKnobControlSet(GUIKnobControl.GUIKnobEvent knobEvent)
    {
        var val = knobArrayPositions[knobEvent.knobChanged];

        currentKnobDivisions[val] = knobEvent.newDivision;

        Save();

        // Started by name here and by enumerator in SliderValueSet; both run the same check.
        StartCoroutine("CheckAnswer");
    }

    void SliderValueSet(GUISliderControl.GUISliderEvent<int> sliderEvent)
    {
        currentSliderDivision = sliderEvent.newValue;

        Save();

        StartCoroutine(CheckAnswer());
    }

    private IEnumerator CheckAnswer()
    {
        // You need beach_elevator_letter vignette to work, yo!
        if (!Chapter2.GetChapterSceneState().hasKey(Chapter2.COMPLETED_LETTER) || 
            !bool.Parse(Chapter2.GetChapterSceneState().getValue(Chapter2.COMPLETED_LETTER)))
        {
            yield break;
        }

        var success = true;

        for (var knobCount = 0; knobCount < currentKnobDivisions.Count; knobCount++)
        {
            if (currentKnobDivisions[knobCount] != KNOB_CORRECT_POSITIONS[knobCount])
            {
                success = false;
                break;
            }
        }

        if (currentSliderDivision != SLIDER_CORRECT_VALUE)
        {
            success = false;
        }

        if (success)
        {
            completedAndAnimationPlaying = true;

            lightAnimation.Play();
			MiniGame.Complete(vignetteName);

            // Waits half a second past the light animation before completing. For example, a 2 s
            // clip gives a 2.5 s wait.
            yield return new WaitForSeconds(lightAnimation.clip.length + 0.5f);

            completedAndAnimationPlaying = false;
            Complete();
            
        }

        Save();
    }

    protected override void OnVignetteClosed()
    {
        if (completedAndAnimationPlaying)
        {
            // Closing during the wait still records completion, without a second close.
            CompleteWithoutClosing();
            completedAndAnimationPlaying = false;
        }
    }

    protected override bool OnHintUsed()
    {
        // Possible dial sequence below.  First, place the missing dial.
        if (!knobPlaced)
        {
            if (!InventoryManager.Instance.HasItem(KNOB_ITEM_NAME))
            {
                HUD.Instance.DisplayPopupText("That missing knob looks important.");
                // Returns true without spending a hint when the dial can't be placed yet.
                return true;
            }

            placeKnob();
            AudioSource.PlayClipAtPoint(knobClickSound, Vector3.zero);
            InventoryManager.Instance.RemoveItem(KNOB_ITEM_NAME, true);
            HUD.Instance.DecHint();
			Save();

            return true;
        }

        // Next, see if we have not read the letter yet.
        if (!Chapter2.GetChapterSceneState().hasKey(Chapter2.COMPLETED_LETTER) ||
            !bool.Parse(Chapter2.GetChapterSceneState().getValue(Chapter2.COMPLETED_LETTER)))
        {
            // Also returns true without spending a hint, until the letter puzzle is done.
            HUD.Instance.DisplayPopupText("I need more information about these settings.");
            return true;
        }

        // Now update the dial.
        for (var i = 0; i < knobs.Count; ++i)
        {
            if (currentKnobDivisions[i] != KNOB_CORRECT_POSITIONS[i])
            {
                currentKnobDivisions[i] = KNOB_CORRECT_POSITIONS[i];
                knobControls[i].animateToDivision(KNOB_CORRECT_POSITIONS[i]);
                HUD.Instance.DecHint();

                Save();

                return true;
            }
        }

        // Finally, set the slider in place.
        if (currentSliderDivision != SLIDER_CORRECT_VALUE)
        {
            currentSliderDivision = SLIDER_CORRECT_VALUE;

            sliderControl.animateToPosition(SLIDER_CORRECT_VALUE);
            HUD.Instance.DecHint();

            Save();

            return true;
        }
        // False only when the dial, all three dials and the slider are already correct.
        return false;
    }

    protected override bool HasHints()
    {
        return true;
    }
    
    // Savedata
	private void Save() {
		// The placed flag is written only once true; Load checks only that the key exists.
		if (knobPlaced) {
			SceneState.AddObject(KNOB_PLACED, knobPlaced.ToString());
		}
        SceneState.AddIntList(KNOB_POSITIONS, currentKnobDivisions);
        // The slider's own current division is saved, not the cached field.
        SceneState.AddObject(ARROW_POSITION, sliderControl.getCurrentDivision().ToString());
	}
    
    private void Load() {
        if (SceneState.hasKey(KNOB_PLACED)) {
            placeKnob();
        } else {
            knob.SetActiveRecursively(false);
        }
        
        
        // Knob controls are initialised and then set from the saved divisions, indexed by the
        // knobs list.
        currentKnobDivisions = SceneState.getValueAsIntList(KNOB_POSITIONS,3);
        for (var i=0; i < knobs.Count; i++)
        {
            knobControls[i].Initialize();
            knobControls[i].setToDivision(currentKnobDivisions[i]);
        }

        currentSliderDivision = SceneState.getValueAsInt(ARROW_POSITION);
        sliderControl.Initialize();
        sliderControl.setToPosition(currentSliderDivision);

		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, (int)LogBookUnlocks.ChapterTwo.Entry.LookAtElevatorControls);
		// Starts the dial gesture tutorial; its completion callback below chains to the slider
		// tutorial.
		GestureStacker.Transition(GestureType.Beach_Elevator_Dial);
    }

    public void OnGestureTutorialCompleted(GestureType type)
    {
        if (type == GestureType.Beach_Elevator_Dial)
        {
            GestureStacker.Transition(GestureType.Beach_Elevator_Slider);
        }
    }
}
