/*
 * A set of selectable items for one puzzle stage. Use binds it to the game and a progress bar and
 * shows either a random subset of items or a saved one. Each item selection fills the bar one
 * step, and a full bar fades the group out and reports completion back to the game. CreateFlags
 * and CreateSelectionFlags encode which items are active or selected as 't'/'f' strings, which
 * SelectiveTrim and ApplySelectionFlags read back.
 */
using UnityEngine;
using System.Collections;

public class mona_CollectibleGroup : MonoBehaviour
{
	private house_Mona game;
	public house_Mona Game {
		get { return game; }
	}
	
	private mona_ProgressBar progressBar;
	
	public int trimSize;
	public mona_CollectibleObject[] items;
	
	public AudioClip fadeSound;
	
	public void Awake()
	{
		if (fadeSound == null)
		{
			Debug.LogError(string.Format("Missing AudioClip for {0}", name));
		}
	}

	/// <summary>
	/// Must run before items are clicked: it sets each item's group and the game that their
	/// highlight and selection callbacks reach.
	/// </summary>
	public void Use(house_Mona game, mona_ProgressBar progressBar, string flags)
	{
		this.game = game;
		this.progressBar = progressBar;
		gameObject.SetActiveRecursively(true);
		
		if (flags == null)
		{
			Trim();
		}
		else
		{
			SelectiveTrim(flags);
		}
		
		for (int i = 0; i < items.Length; i++)
		{
			items[i].group = this;
		}
	}

	/// <summary>
	/// Each position is swapped with a random one to shuffle the indexes, and the first trimSize
	/// entries stay active. With 6 items and a trimSize of 3, three random items show and the rest
	/// hide. A trimSize above the item count changes nothing.
	/// </summary>
	private void Trim()
	{
		if (trimSize <= items.Length)
		{
			int[] used = new int[items.Length];
			for (int i = 0; i < used.Length; i++)
			{
				used[i] = i;
			}
			for (int i = 0; i < used.Length; i++)
			{
				int start = Random.Range(0, items.Length);
				int value = used[start];
				used[start] = used[i];
				used[i] = value;
			}
			for (int i = 0; i < items.Length; i++)
			{
				items[i].gameObject.SetActiveRecursively(false);
			}
			for (int i = 0; i < trimSize; i++)
			{
				items[used[i]].gameObject.SetActiveRecursively(true);
			}
		}
		else
		{
			Debug.LogError("Trim Size is larger that the number of times.");
		}
	}
	
	/// <summary>
	/// A flags string of the wrong length is logged and leaves the items as they were.
	/// </summary>
	private void SelectiveTrim(string flags)
	{
		if (flags.Length == items.Length)
		{
			for (int i = 0; i < flags.Length; i++)
			{
				items[i].gameObject.SetActiveRecursively(flags[i]=='t');
			}
		}
		else
		{
			Debug.LogError("Flags length does not match items count, something is wrong with the flags.");
		}
	}
	
	public void EnabledCollection()
	{
		for (int i = 0; i < items.Length; i++)
		{
			items[i].disabled = false;
		}
	}
	
	public void DisableCollection()
	{
		for (int i = 0; i < items.Length; i++)
		{
			items[i].disabled = true;
		}
	}
	
	/// <summary>
	/// Saves the selection before adding to the bar. The bar should hold as many balls as trimSize,
	/// since completion is only reached when the bar is full.
	/// </summary>
	public void OnItemSelected(mona_CollectibleObject selected)
	{
		game.OnItemSelected();
		progressBar.Add();
		if (progressBar.IsComplete)
		{
			OnGroupCompleted();
		}
	}

	/// <summary>
	/// Reads active state, so it captures the trimmed subset; "ttff" means the first two items are
	/// shown.
	/// </summary>
	public string CreateFlags()
	{
		char[] chars = new char[items.Length];
		for (int i = 0; i < chars.Length; i++)
		{
			if (items[i].gameObject.active)
			{
				chars[i] = 't';
			}
			else
			{
				chars[i] = 'f';
			}
		}
		return new string(chars);
	}
	
	public string CreateSelectionFlags()
	{
		char[] chars = new char[items.Length];
		for (int i = 0; i < chars.Length; i++)
		{
			if (items[i].IsSelected)
			{
				chars[i] = 't';
			}
			else
			{
				chars[i] = 'f';
			}
		}
		return new string(chars);
	}

	/// <summary>
	/// Only 't' entries act; items already selected are not cleared.
	/// </summary>
	public void ApplySelectionFlags(string flags)
	{
		if (flags.Length == items.Length)
		{
			for (int i = 0; i < flags.Length; i++)
			{
				if (flags[i]=='t')
				{
					items[i].Select();
				}
			}
		}
		else
		{
			Debug.LogError("The number of items does not equal the number of flags, something is wrong with the flags.");
		}
	}

	private void OnGroupCompleted()
	{
		StartCoroutine(OnGroupCompletedCoroutine());
	}
	
	/// <summary>
	/// Waits one second, locks and fades the items, then waits two more seconds before the game
	/// advances.
	/// </summary>
	private IEnumerator OnGroupCompletedCoroutine()
	{
		yield return new WaitForSeconds(1);
		DisableCollection();
		FadeOut();
		yield return new WaitForSeconds(2);
		game.OnGroupCompleted(this);
	}

	private void FadeOut()
	{
		AudioSource.PlayClipAtPoint(fadeSound, Vector3.zero);
		for(int i = 0; i < items.Length; i++)
		{
			FadeOut fadeOut = items[i].gameObject.AddComponent<FadeOut>();
			// The fade speed modifier is set to the fade sound's length in seconds.
			fadeOut.fadeSpeedModifier = fadeSound.length;
		}
	}
	
	/// <summary>
	/// Returns the first active item not yet selected in array order, or null once all are found.
	/// </summary>
	public mona_CollectibleObject GetNextItem()
	{
		mona_CollectibleObject item = null;
		for (int i = 0; i < items.Length && item == null; i++)
		{
			if (items[i].gameObject.active && !items[i].IsSelected)
			{
				item = items[i];
			}
		}
		return item;
	}
}
