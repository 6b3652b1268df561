using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One wheel of the glass-window puzzle. A turn is half a revolution: the two leaves on either side
/// of the wheel are taken under it and swap places, upside down, while the leaf in its middle turns
/// with it. Only one wheel of a row turns at a time. Wheels are numbered from 1 in name order, the
/// first half being the top row, as house_GlassWindow numbers them.
/// </summary>
public class WindowWheel : MonoBehaviour
{
	private const int HALF_TURN = 180;
	private const float TURN_TIME = 0.5f;

	public bool busy;
	/// <summary>
	/// The wheel's z angle in whole degrees, 0 or 180.
	/// </summary>
	public int currentRotation;

	public void Rotate(AudioClip turnSound)
	{
		house_GlassWindow window = FindObjectOfType(typeof(house_GlassWindow)) as house_GlassWindow;
		List<WindowWheel> wheels = SortedWheels();
		int wheelNumber = wheels.IndexOf(this) + 1;
		bool topWheel = wheelNumber <= wheels.Count / 2;
		if (busy || window == null || window.SiblingWheelsBusy(topWheel))
		{
			return;
		}
		StartCoroutine(Turn(window, wheelNumber, turnSound));
	}

	private IEnumerator Turn(house_GlassWindow window, int wheelNumber, AudioClip turnSound)
	{
		busy = true;
		AudioSource.PlayClipAtPoint(turnSound, Vector3.zero);

		// GetLeaves also brings every leaf's position up to date before the turn.
		List<WindowWheelLeaf> sideLeaves = window.GetLeaves(wheelNumber);
		foreach (WindowWheelLeaf leaf in sideLeaves)
		{
			leaf.transform.parent = transform;
		}

		float startAngle = currentRotation;
		for (float time = 0f; time < TURN_TIME; time += Time.deltaTime)
		{
			SetAngle(Mathf.Lerp(startAngle, startAngle + HALF_TURN, time / TURN_TIME));
			yield return null;
		}
		currentRotation = (currentRotation + HALF_TURN) % 360;
		SetAngle(currentRotation);
		foreach (WindowWheelLeaf leaf in sideLeaves)
		{
			leaf.currentRotation = (leaf.currentRotation + HALF_TURN) % 360;
		}

		// Asking again records the leaves' new places and turns in their blank pieces.
		window.GetLeaves(wheelNumber);
		window.CheckPiecePositons();
		busy = false;
		window.CheckAnswer();
	}

	private void SetAngle(float angle)
	{
		Vector3 euler = transform.eulerAngles;
		transform.eulerAngles = new Vector3(euler.x, euler.y, angle);
	}

	private static List<WindowWheel> SortedWheels()
	{
		List<WindowWheel> wheels = new List<WindowWheel>(FindObjectsOfType(typeof(WindowWheel)) as WindowWheel[]);
		wheels.Sort((a, b) => string.Compare(a.name, b.name));
		return wheels;
	}
}
