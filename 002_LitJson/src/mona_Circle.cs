/*
 * Each circle holds a cover, an icon toggler and a progress bar. ChangeTo swaps the icon behind
 * the cover by closing it, waiting, resetting the bar, setting the icon and reopening it.
 */
using UnityEngine;
using System.Collections;

public class mona_Circle : MonoBehaviour
{
	public mona_Cover cover;
	
	public mona_ObjectToggler icons;

	public mona_ProgressBar progressBar;

	public void ChangeTo(int index)
	{
		// Skipped only when the requested icon is already shown with the cover open.
		if(icons.CurrentIndex != index || !cover.IsOpen)
		{
			StartCoroutine(Next(index));	
		}
	}
	
	private IEnumerator Next(int index)
	{
		if (cover.IsOpen)
		{
			cover.Close();
			// The wait must finish before the icon and bar change, otherwise the swap is visible
			// while the blades still move.
			float waitFor = cover.AnimationLength + 0.5f; // Wait an extra half second;
			yield return new WaitForSeconds(waitFor);
		}
		
		progressBar.Reset();
		icons.Set(index);
		cover.Open();
	}
}
