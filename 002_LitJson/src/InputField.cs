using UnityEngine;

/// <summary>
/// Text entry on the device's on-screen keyboard. A click on the field starts the entry with
/// actualString as the text to edit and sends OnInputFieldStarted; every change of the typed text
/// is kept in actualString, shown without localizing and sent as OnInputFieldChanged; closing the
/// keyboard sends OnInputFieldComplete. Each message goes upwards with the field itself.
/// </summary>
public class InputField : MonoBehaviour
{
	public string actualString = string.Empty;
	public TextMesh textMesh;
	public TextProcessor textProcessor;

	private bool isEditing;
	private TouchScreenKeyboard keyboard;

	void Awake()
	{
		// Both may be set on the prefab; otherwise the field's own text is used.
		if (textMesh == null)
		{
			textMesh = GetComponentInChildren<TextMesh>();
		}
		if (textProcessor == null)
		{
			textProcessor = GetComponentInChildren<TextProcessor>();
		}
	}

	void OnButtonClicked()
	{
		// A second click while the keyboard is up changes nothing.
		if (!isEditing)
		{
			isEditing = true;
			keyboard = TouchScreenKeyboard.Open(actualString);
			SendMessageUpwards("OnInputFieldStarted", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Update()
	{
		if (keyboard == null)
		{
			return;
		}
		ApplyTypedText(keyboard.text);
		if (keyboard.done || !keyboard.active)
		{
			keyboard = null;
			FinishEditing();
		}
	}

	/// <summary>
	/// The keyboard's text after a key: an unchanged text sends nothing.
	/// </summary>
	private void ApplyTypedText(string typed)
	{
		if (!isEditing || typed == actualString)
		{
			return;
		}
		actualString = typed;
		if (textProcessor != null)
		{
			textProcessor.OnSetTextNoLocalizing(actualString);
		}
		else if (textMesh != null)
		{
			textMesh.text = actualString;
		}
		SendMessageUpwards("OnInputFieldChanged", this, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The keyboard was closed, with Done or by cancelling; the text typed so far stays.
	/// </summary>
	private void FinishEditing()
	{
		if (isEditing)
		{
			isEditing = false;
			SendMessageUpwards("OnInputFieldComplete", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
