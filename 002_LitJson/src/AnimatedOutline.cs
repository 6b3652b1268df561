/*
 * Pulses a material's outline alpha over time. The alpha is |sin(time × multiplier)|, which cycles
 * between 0 and 1 every π/multiplier seconds, about 3.14 s at 1.0.
 */
using UnityEngine;

public class AnimatedOutline : MonoBehaviour 
{
	public bool outlineEnabled=false;
	public float animationMultiplier = 1.0f;
	
	void Update () 
	{
		// Only materials whose name contains "_Outline" are animated, and only while
		// outlineEnabled is set.
		if(renderer.material.name.Contains("_Outline") && outlineEnabled)
		{
			Color currentColor = renderer.material.GetColor("_OutlineColor");
			float currentAlpha = Mathf.Abs(Mathf.Sin(Time.time*animationMultiplier));
			renderer.material.SetColor("_OutlineColor", new Color(currentColor.r , currentColor.g, currentColor.b, currentAlpha ));
		}
	}
}
