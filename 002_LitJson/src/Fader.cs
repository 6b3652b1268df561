using UnityEngine;
using System.Collections;

/// <summary>
/// The black cover for scene changes: its renderer's material alpha runs from 0 (clear, renderer
/// off) to 1 (black). SetOpaque and SetTransparent jump there when the argument is true, otherwise
/// Update fades there over FADE_TIME seconds.
/// </summary>
public class Fader : MonoBehaviour
{
	private const float FADE_TIME = 0.5f;

	private float alpha = 0f;
	private float targetAlpha = 0f;

	void Awake()
	{
		ApplyAlpha();
	}

	void Update()
	{
		if (alpha != targetAlpha)
		{
			float step = Time.deltaTime / FADE_TIME;
			if (targetAlpha > alpha)
			{
				alpha = Mathf.Min(targetAlpha, alpha + step);
			}
			else
			{
				alpha = Mathf.Max(targetAlpha, alpha - step);
			}
			ApplyAlpha();
		}
	}

	public void SetOpaque(bool immediately)
	{
		targetAlpha = 1f;
		if (immediately)
		{
			alpha = 1f;
			ApplyAlpha();
		}
	}

	public void SetTransparent(bool immediately)
	{
		targetAlpha = 0f;
		if (immediately)
		{
			alpha = 0f;
			ApplyAlpha();
		}
	}

	public bool IsBlack()
	{
		return alpha >= 1f;
	}

	/// <summary>
	/// Fades from the current cover to clear and ends once the screen is clear.
	/// </summary>
	public IEnumerator fadeIn()
	{
		SetTransparent(false);
		while (alpha > 0f)
		{
			yield return null;
		}
	}

	private void ApplyAlpha()
	{
		if (renderer != null && renderer.material != null)
		{
			renderer.enabled = alpha > 0f;
			Color color = renderer.material.color;
			color.a = alpha;
			renderer.material.color = color;
		}
	}
}
