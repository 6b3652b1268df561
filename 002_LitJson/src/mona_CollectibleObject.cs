/*
 * A clickable collectible that selects itself once and reports to its group. Selecting swaps its
 * material to the game's glow material.
 */
using UnityEngine;

public class mona_CollectibleObject : GUIButton
{
	private bool isSelected = false;
	public bool IsSelected
	{
		get { return isSelected; }
	}
	
	public mona_CollectibleGroup group;
	
	public AudioClip clickSound;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void OnButtonClicked()
	{
		base.OnButtonClicked();
		if (!isSelected && !isDisabled())
		{
			AudioSource.PlayClipAtPoint(clickSound, Vector3.zero);
			Select();
		}
	}
	
	/// <summary>
	/// Select does not check isSelected; restored selections call it directly, and each call adds
	/// one step to the group's bar.
	/// </summary>
	public void Select()
	{
		isSelected = true;
		Highlight();
		group.OnItemSelected(this);
	}

	private void Highlight()
	{
		renderer.material = group.Game.glowMat;
	}
	
	public void Hint()
	{
		Instantiate(Resources.Load("Effects/hint_particle"), myTransform.position + new Vector3(0,0,150), Quaternion.identity);
	}
}
