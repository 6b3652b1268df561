/*
 * Opens and closes a circle's blades by playing their animations forward or backward, and plays a
 * sound for each change.
 */
using UnityEngine;

public class mona_Cover : MonoBehaviour
{	
	public Animation[] blades;
	
	private bool isOpen = false;
	public bool IsOpen
	{
		get { return isOpen; }
	}
	
	public AudioClip openSound;
	public AudioClip closeSound;
	
	public float AnimationLength
	{
		// Every blade is assumed to share the first blade's clip length; callers wait for this
		// long.
		get { return blades[0].clip.length; }
	}
	
	/// <summary>
	/// Each blade is sampled at time 0, which is the closed pose, matching isOpen starting false.
	/// </summary>
	public void Awake()
	{
		isOpen = false;
		for (int i = 0; i < blades.Length; i++)
		{
			blades[i].gameObject.SampleAnimation(blades[i].clip, 0);
		}
	}
	
	public void Open()
	{
		if (!isOpen)
		{
			isOpen = true;
			for (int i = 0; i < blades.Length; i++)
			{
				AnimationState state = blades[i][blades[i].clip.name];
				state.speed = 1;
				state.time = 0;
				blades[i].Play();
			}
			AudioSource.PlayClipAtPoint(openSound, Vector3.zero);
		}
	}
	
	public void Close()
	{
		if (isOpen)
		{
			isOpen = false;
			for (int i = 0; i < blades.Length; i++)
			{
				AnimationState state = blades[i][blades[i].clip.name];
				// Closing plays the same clip backward from its end, so no separate close clip is
				// needed.
				state.speed = -1;
				state.time = blades[i].clip.length;
				blades[i].Play();
			}
			AudioSource.PlayClipAtPoint(closeSound, Vector3.zero);
		}
	}
}
