/*
 * A tumbler dial that shows its current number on a TextMesh. Each value change plays a click,
 * then blanks the text and shows a blur object for 0.3 seconds before the new number appears. When
 * a value is set, TrunkNumberDialUpdated is sent upward.
 */
using UnityEngine;
using System.Collections;

public class TrunkNumberDial : GUITumbler
{
	public	TextMesh		currentPositionDisplay;
	public	GameObject 		numberBlur;
	public	AudioClip		clickSound;
	private const float		changeTime						= 0.3f;
	// Unity Functions
	protected override void Start()
	{
		base.Start();
		currentPositionDisplay.text = currentNumber.ToString();
	}
	
	// VignetteRoot Functions
	public void OnVignetteLoaded(SceneRoot curRoot)
	{
		numberBlur.SetActiveRecursively(false);
	}	
	
	// GUITumbler Functions
	private void TumblerValueChanged(GUITumbler.GUITumblerEvent tumblerEvent)
	{
		// Stopping by name before restarting makes rapid changes reset the blur timer instead of
		// running overlapping coroutines. Stopping by name only works because the coroutine was
		// started by name.
		StopCoroutine("goToNumber");
		StartCoroutine("goToNumber");
	}
	
	private void TumblerValueSet(GUITumbler.GUITumblerEvent tumblerEvent)
	{
		SendMessageUpwards("TrunkNumberDialUpdated", SendMessageOptions.DontRequireReceiver);
	}
	
	private IEnumerator goToNumber()
	{
		AudioSource.PlayClipAtPoint(clickSound, Vector3.zero);
		
		currentPositionDisplay.text = string.Empty;
		numberBlur.SetActiveRecursively(true);
		yield return new WaitForSeconds(changeTime);
		numberBlur.SetActiveRecursively(false);
		currentPositionDisplay.text = currentNumber.ToString();
	}

	// Accessors
	public int getCurrentNumber()
	{
		return currentNumber;
	}
	
	public void setCurrentNumber(int currentNumber)
	{
		this.currentNumber = currentNumber;
		currentPositionDisplay.text = this.currentNumber.ToString();
	}
}
