/*
 * Runs a power-panel puzzle in which each pressed button adds its value to a running total, shown
 * as a row of lit lights. The total lives in lightIndex: button presses and hints change it,
 * AnimateLights and AnimateLightsOff bring the lights in line with it, and CheckState then judges
 * it. Reaching exactly correctTotal plays the solve sequence and loads the next scene, while going
 * past it counts an error and resets the panel. The busy flag blocks presses and hints while any
 * coroutine is still animating.
 */
using UnityEngine;
using System;
using System.Collections;

public class power_Control : VignetteRoot {
    public MeshRenderer[] buttons;
    public MeshRenderer[] buttonLights;
    public MeshRenderer[] lights;

    public GameObject lightRoot;

    /// <summary>
    /// Pressed state per button, indexed like buttons, buttonLights and buttonValues, so all four
    /// arrays must have the same length.
    /// </summary>
    bool[] buttonStates;
    public int[] buttonValues;
    
    /// <summary>
    /// Target total; the puzzle is solved only when lightIndex equals this exactly.
    /// </summary>
    int correctTotal = 10;
    /// <summary>
    /// Running sum of buttonValues for pressed buttons, and also the number of lights that should
    /// be lit.
    /// </summary>
    int lightIndex;

    bool power = true;

    /// <summary>
    /// Set when a press, hint, reset or solve starts, and cleared only at the end of the matching
    /// animation, so input during an animation is ignored.
    /// </summary>
    bool busy;

    public string[] noPowerTexts;

    public AudioClip buttonPress;
    public AudioClip puzzleIncorrect;
    public AudioClip puzzleCorrect;

    static string[] NO_POWER_MESSAGES = new string[] { "There is no power.", "Nothing happens." };

    SceneState chapterSceneState;
    protected override void OnVignetteLoaded(SceneRoot curRoot)
    {
        base.OnVignetteLoaded(curRoot);

        SceneManager.CumulativeStats.LoadPowerControlErrors();
        chapterSceneState = Chapter5.GetChapterSceneState();
        
        buttonStates = new bool[buttons.Length];
        
        // Without POWER_ON the first light is switched off and presses only show a message; with
        // power and auto-complete on, the early return skips MiniGame.Start, button setup and
        // video precaching.
        if (!chapterSceneState.activeObjects.ContainsKey("POWER_ON"))
        {
            lights[0].enabled = false;
            power = false;
        }
        else if (CheatSystem.Instance.AutoCompletePuzzles)
        {
            StartCoroutine("AutoComplete");
            return;
        }

        lightIndex = 0;

        MiniGame.Start(vignetteName);

        for (int i = 0; i < buttonStates.Length; ++i)
        {
            buttonStates[i] = false;
            buttons[i].enabled = false;
            buttonLights[i].enabled = false;
            buttons[i].gameObject.GetComponent<GUIButton>().disabled = false;
        }

        // Starts at 1 so the first light keeps the state set above.
        for (int i = 1; i < lights.Length; ++i)
            lights[i].enabled = false;

        busy = false;

        if (chapterSceneState.activeObjects.ContainsKey("POWER_ON"))
            Bootloader.Instance.precacheVideo("power_tram");
    }

    void OnGUIButtonPressed(GUIButton b)
    {
        if (busy) return;
        if (b.name.StartsWith("button"))
        {
            busy = true;
            AudioSource.PlayClipAtPoint(buttonPress, Vector3.zero);

            // Button names are "button" plus a 1-based number: "button3" gives index 2.
            int i = Convert.ToInt32(b.name.Substring(6)) - 1;
            buttonStates[i] = true;
            buttons[i].enabled = true;
            buttons[i].gameObject.GetComponent<GUIButton>().disabled = true;

            // Without power the pressed button stays down and disabled, and nothing resets it.
            if (!power)
            {
                HUD.Instance.DisplayPopupText(noPowerTexts[UnityEngine.Random.Range(0, noPowerTexts.Length)]);
                busy = false;
                return;
            }

            buttonLights[i].enabled = true;
            lightIndex += buttonValues[i];

            // An overshoot is raised to lights.Length so every light comes on before CheckState
            // reports the error.
            if (lightIndex > correctTotal)
                lightIndex = lights.Length;
            StartCoroutine("AnimateLights");
        }
    }

    IEnumerator AnimateLights()
    {
        // Already-lit lights are skipped, so only newly lit ones add a 0.04 s step: going from 3
        // to 7 lights takes four steps.
        for (int i = 0; i < lightIndex && i < lights.Length; ++i)
        {
            if (lights[i].enabled)
                continue;
            lights[i].enabled = true;

            yield return new WaitForSeconds(0.04f);
        }
        // busy is cleared before CheckState, and PuzzleSolved or Reset set it again straight away.
        busy = false;
        CheckState();
    }

    IEnumerator AnimateLightsOff()
    {
        // Walks down from the top light to lightIndex itself, so after Reset sets lightIndex to 0
        // even the first light goes out.
        for (int i = lights.Length - 1; i >= lightIndex; --i)
        {
            if (!lights[i].enabled)
                continue;
            lights[i].enabled = false;

            yield return new WaitForSeconds(0.04f);
        }
        busy = false;
    }

	void CheckState()
    {
        if (lightIndex == correctTotal)
        {
            StartCoroutine("PuzzleSolved");
        }

        if (lightIndex > correctTotal)
        {
	        Debug.Log("user error, SceneManager.CumulativeStats.numberOfPowerControlErrors = " + SceneManager.CumulativeStats.numberOfPowerControlErrors);
	        // The count was loaded in OnVignetteLoaded and adds up over failed attempts; the
	        // achievement unlocks on the fifth error and again on every later one.
	        SceneManager.CumulativeStats.numberOfPowerControlErrors++;
	        if( SceneManager.CumulativeStats.numberOfPowerControlErrors >= 5 )
	        {
		        Debug.Log("oh, we are really bad, unlocking achievement: " + AchievementSystem.ACHIEVEMENT_TYPE.OVERLOAD_SCHMOVERLOAD );
    	        AchievementSystem.Instance.UnlockAchievement(AchievementSystem.ACHIEVEMENT_TYPE.OVERLOAD_SCHMOVERLOAD);
	        }
            StartCoroutine("Reset");
        }
    }

    IEnumerator PuzzleSolved()
    {
        busy = true;
        AudioSource.PlayClipAtPoint(puzzleCorrect, Vector3.zero);
        lightRoot.animation.Play();
        // Waits for the whole light animation to finish before marking the mini-game complete.
        yield return new WaitForSeconds(lightRoot.animation.clip.length);
        MiniGame.Complete(vignetteName);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 39);

        yield return StartCoroutine(Bootloader.Instance.playPrecachedVideo(true, null, null, null, null));
        yield return new WaitForSeconds(0.1f);
        busy = false;

        SceneManager.Instance.OnLoadScene(Scene.power_Ramp, false, true, true, Vignette.None, false, false);
    }

    IEnumerator Reset()
    {
        busy = true;
        AudioSource.PlayClipAtPoint(puzzleIncorrect, Vector3.zero);
        // Flashes every button light three times, 0.3 s on and 0.3 s off, with no pause before the
        // first flash.
        for (int j = 0; j < 3; ++j)
        {
            if (j > 0)
                yield return new WaitForSeconds(0.3f);
            foreach (MeshRenderer mr in buttonLights)
                mr.enabled = true;
            yield return new WaitForSeconds(0.3f);
            foreach (MeshRenderer mr in buttonLights)
                mr.enabled = false;
        }

        for (int i = 0; i < buttonStates.Length; ++i)
        {
            buttonStates[i] = false;
            buttons[i].enabled = false;
            buttons[i].gameObject.GetComponent<GUIButton>().disabled= false;
        }
        // busy stays true here and is cleared only when AnimateLightsOff ends.
        lightIndex = 0;
        StartCoroutine("AnimateLightsOff");
    }

    protected override bool OnHintUsed()
    {
        bool hintUsed = false;
        if (!busy)
        {
            if (!power)
                DisplayRandomMessage(NO_POWER_MESSAGES);
            else
                StartCoroutine("HintHelper");
            // Reports a hint as used whenever the panel is idle, including when it only shows a
            // no-power message.
            hintUsed = true;
        }
        return hintUsed;
    }

    protected override bool HasHints()
    {
        return true;
    }

    void HintButtonDisable(int index)
    {
        buttonStates[index] = false;
        buttons[index].enabled = false;
        buttonLights[index].enabled = false;
        buttons[index].gameObject.GetComponent<GUIButton>().disabled = false;
        lightIndex -= buttonValues[index];
    }

    void HintButtonEnable(int index)
    {
        buttonStates[index] = true;
        buttons[index].enabled = true;
        buttonLights[index].enabled = true;
        buttons[index].gameObject.GetComponent<GUIButton>().disabled = true;
        lightIndex += buttonValues[index];
    }


    IEnumerator HintHelper()
    {
        busy = true;

        // Each hint first releases buttons 1 and 3, then presses the first of 0, 2 and 4 that is
        // still up, spending one hint per press.
        if (buttonStates[1])
        {
            HintButtonDisable(1);
            yield return StartCoroutine("AnimateLightsOff");
        }

        if (buttonStates[3])
        {
            HintButtonDisable(3);
            yield return StartCoroutine("AnimateLightsOff");
        }

        if (!buttonStates[0])
        {
            HintButtonEnable(0);
            HUD.Instance.SendMessage("DecHint", SendMessageOptions.DontRequireReceiver);
            yield return StartCoroutine("AnimateLights");

            yield break;
        }

        if (!buttonStates[2])
        {
            HintButtonEnable(2);
            HUD.Instance.SendMessage("DecHint", SendMessageOptions.DontRequireReceiver);
            yield return StartCoroutine("AnimateLights");

            yield break;
        }

        if (!buttonStates[4])
        {
            HintButtonEnable(4);
            HUD.Instance.SendMessage("DecHint", SendMessageOptions.DontRequireReceiver);
            yield return StartCoroutine("AnimateLights");

            yield break;
        }
    }

    IEnumerator AutoComplete()
    {
        // Presses 0, 2 and 4 together; because AnimateLights ends in CheckState, this solves the
        // puzzle only if their values add up to correctTotal.
        HintButtonEnable(0);
        HintButtonEnable(2);
        HintButtonEnable(4);
        yield return StartCoroutine("AnimateLights");
    }

    static void DisplayRandomMessage(string[] messages)
    {
        int randomNumber = UnityEngine.Random.Range(0, messages.Length);
        HUD.Instance.DisplayPopupText(messages[randomNumber]);
    }
}
