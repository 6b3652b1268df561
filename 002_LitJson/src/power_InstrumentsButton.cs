/*
 * Animates an instrument button pressed and released, and reports each press to its parents.
 * Initialize must run first, because it fills the glow and animation fields that every other step
 * uses. A press plays the down clip and then sends Power_InstrumentsButtonPressed upward; the
 * button stays busy until a parent calls StartButtonGoingUp.
 */
using UnityEngine;
using System.Collections;

public class power_InstrumentsButton : MonoBehaviour 
{
	public const string BUTTON_GO_DOWN = "ButtonGoDown";
	public const string BUTTON_GO_UP = "ButtonGoUp";
	
	private bool lockedDown;
	/// <summary>
	/// True from the start of the down animation until the up animation has finished, so a second
	/// press in that window is dropped.
	/// </summary>
	private bool buttonActive;
	
	private GameObject glow;
	private GameObject keyGlow;
	
	private Animation ourAnimation;

	public bool IsLocked
	{
		get{return lockedDown;}
	}
	
	public bool IsInProcess
	{
		get{return buttonActive;}
	}
	
	public void Initialize(bool lockedDown, GameObject keyGlow)
	{
		this.lockedDown = lockedDown;
		
		glow = this.transform.FindChild("btn_glow").gameObject;
		this.keyGlow = keyGlow;
		
		this.keyGlow.active = false;
		
		ourAnimation = this.animation;
		
		if(this.lockedDown)
			LockDown();
		else
			glow.active = false;
	}
	
	// this is a programmatic pseudo-state machine.  It is safe because all of the 
	// logic happens on a method-call basis or in this singular coroutine
	private void OnButtonPressed()
	{
		if(lockedDown || buttonActive)
			return;
		
		StartCoroutine(handleButtonGoingDown());
	}
	
	private IEnumerator handleButtonGoingDown()
	{
		buttonActive = true;
		ourAnimation.Play(BUTTON_GO_DOWN);
		
		yield return new WaitForSeconds(ourAnimation[BUTTON_GO_DOWN].length);
		
		// The button is still marked busy here; only StartButtonGoingUp clears it.
		this.SendMessageUpwards("Power_InstrumentsButtonPressed", this);
	}

	public void StartButtonGoingUp()
	{
		StartCoroutine(handleButtonGoingUp());
	}
	
	private IEnumerator handleButtonGoingUp()
	{
		ourAnimation.Play(BUTTON_GO_UP);
		
		yield return new WaitForSeconds(ourAnimation[BUTTON_GO_UP].length);
		
		buttonActive = false;
	}
	
	public void LockDown()
	{
		lockedDown = true;
		
		// put it in the button up state
		ourAnimation.Play(BUTTON_GO_UP);
		// Sampling applies the clip's pose at once, and stopping keeps it from playing on, so a
		// locked button never animates.
		ourAnimation.Sample();
		ourAnimation.Stop();
		
		// Both glows show for a locked button, including the key glow that Initialize hid.
		glow.active = true;
		keyGlow.active = true;
	}
}
