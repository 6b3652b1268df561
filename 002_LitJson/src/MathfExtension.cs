using UnityEngine;

/// <summary>
/// Geometry helpers missing from Mathf.
/// </summary>
public static class MathfExtension
{
	/// <summary>
	/// Angle in degrees, counter-clockwise from the x axis (-180 to 180), of the line from origin to
	/// point, looked at in x and y only; with addOffset the offset is added. For example, a point
	/// straight above the origin gives 90.
	/// </summary>
	public static float AngleFromPoint(this Vector3 origin, Vector3 point, bool addOffset, float offset)
	{
		float angle = (float)(System.Math.Atan2(point.y - origin.y, point.x - origin.x) * 180.0 / System.Math.PI);
		if (addOffset)
		{
			angle += offset;
		}
		return angle;
	}
}
