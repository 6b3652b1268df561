using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Added to an object to fade every renderer under it to opaque, from its current alpha or, with
/// zeroAtStart, from transparent. At the end it sends OnFadeInComplete to the object and removes
/// itself.
/// </summary>
public class FadeIn : MonoBehaviour
{
	private const float FADE_TIME = 1f;

	/// <summary>
	/// Read in Start, so it may be set right after AddComponent.
	/// </summary>
	public bool zeroAtStart;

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
			startAlphas[i] = zeroAtStart ? 0f : renderers[i].material.color.a;
			SetAlpha(renderers[i], startAlphas[i]);
		}
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float ratio = Mathf.Clamp01(elapsed / FADE_TIME);
		for (int i = 0; i < renderers.Length; i++)
		{
			// A renderer destroyed during the fade is skipped.
			if (renderers[i] != null)
			{
				SetAlpha(renderers[i], Mathf.Lerp(startAlphas[i], 1f, ratio));
			}
		}
		if (ratio >= 1f)
		{
			SendMessage("OnFadeInComplete", SendMessageOptions.DontRequireReceiver);
			Destroy(this);
		}
	}

	private static void SetAlpha(Renderer target, float alpha)
	{
		Color color = target.material.color;
		color.a = alpha;
		target.material.color = color;
	}
}
