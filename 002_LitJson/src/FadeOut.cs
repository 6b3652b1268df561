using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Added to an object to fade every renderer under it to transparent. At the end it sends
/// OnFadeOutComplete with the object upwards and removes itself; the object stays, invisible.
/// </summary>
public class FadeOut : MonoBehaviour
{
	private const float FADE_TIME = 1f;

	/// <summary>
	/// Scales the fade's length: 1 is the normal second, a sound's length makes the fade last as
	/// long as the sound. Read every frame, so it may be set right after AddComponent.
	/// </summary>
	public float fadeSpeedModifier = 1f;

	private Renderer[] renderers;
	private float[] startAlphas;
	private float elapsed;

	void Start()
	{
		// Renderers without a material have nothing to fade.
		List<Renderer> faded = new List<Renderer>();
		foreach (Renderer found in GetComponentsInChildren<Renderer>(true))
		{
			if (found.material != null)
			{
				faded.Add(found);
			}
		}
		renderers = faded.ToArray();
		startAlphas = new float[renderers.Length];
		for (int i = 0; i < renderers.Length; i++)
		{
			startAlphas[i] = renderers[i].material.color.a;
		}
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float duration = FADE_TIME * fadeSpeedModifier;
		float ratio = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		for (int i = 0; i < renderers.Length; i++)
		{
			// A renderer destroyed during the fade is skipped.
			if (renderers[i] != null)
			{
				Color color = renderers[i].material.color;
				color.a = Mathf.Lerp(startAlphas[i], 0f, ratio);
				renderers[i].material.color = color;
			}
		}
		if (ratio >= 1f)
		{
			SendMessageUpwards("OnFadeOutComplete", gameObject, SendMessageOptions.DontRequireReceiver);
			Destroy(this);
		}
	}
}
