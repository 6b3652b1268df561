using UnityEngine;

/// <summary>
/// Sets the text of the TextMesh on its object: OnSetText translates the English text through the
/// LanguageManager first, OnSetTextNoLocalizing shows the text as given.
/// </summary>
public class TextProcessor : MonoBehaviour
{
	/// <summary>
	/// Height of one line of the default font at characterSize 1: a 16 pixel line, and a text mesh
	/// draws a font pixel as a tenth of a unit.
	/// </summary>
	private const float LINE_HEIGHT = 1.6f;

	private TextMesh textMesh;

	/// <summary>
	/// Looked up on first use, so text can be set before this object has woken.
	/// </summary>
	private TextMesh Mesh
	{
		get
		{
			if (textMesh == null)
			{
				textMesh = GetComponent<TextMesh>();
			}
			return textMesh;
		}
	}

	public void OnSetText(string text)
	{
		// Without a LanguageManager the English text is shown.
		if (LanguageManager.Instance != null)
		{
			text = LanguageManager.Instance.GetTranslation(text);
		}
		OnSetTextNoLocalizing(text);
	}

	public void OnSetTextNoLocalizing(string text)
	{
		if (Mesh == null)
		{
			Debug.LogError("TextProcessor on " + name + " has no TextMesh to show: " + text);
			return;
		}
		Mesh.text = text;
	}

	/// <summary>
	/// Height of the shown text in the parent's units, which is what ConversationSystem steps its
	/// layout by: lines times the line height of the mesh's characterSize, times the local y scale.
	/// Empty text takes no room.
	/// </summary>
	public float getTextHeight()
	{
		if (Mesh == null || string.IsNullOrEmpty(Mesh.text))
		{
			return 0f;
		}
		int lines = Mesh.text.Split('\n').Length;
		return lines * Mesh.characterSize * LINE_HEIGHT * transform.localScale.y;
	}
}
