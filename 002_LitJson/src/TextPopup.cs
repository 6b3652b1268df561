/*
 * Destroys itself after a delay: five seconds after Start it plays its animation's default clip,
 * then destroys its game object when that clip's length has passed.
 */
using UnityEngine;
using System;
using System.Collections;

public class TextPopup : MonoBehaviour
{	
	Animation myAnimation;
	
	public TextProcessor textDisplay;
	
	private float fadeDelay = 5f;
	
	private void Awake()
	{
		myAnimation = animation;
	}
	
	private void Start()
	{
		StartCoroutine(delayedFade(fadeDelay));
	}
	
	public void OnSetText(String text)
	{
		textDisplay.OnSetText(text);
	}
	
	IEnumerator delayedFade(float delay)
	{
		yield return new WaitForSeconds(delay);
		myAnimation.Play();
		yield return new WaitForSeconds(myAnimation.clip.length);
		Destroy(gameObject);
	}
}
