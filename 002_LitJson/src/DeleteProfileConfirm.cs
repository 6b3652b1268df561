/*
 * Fills the delete-confirmation popup's two texts with translated sentences, inserting the profile
 * name that ChooseProfileMenu sends via OnSetUsername at the "%%%" marker.
 */
using UnityEngine;

public class DeleteProfileConfirm : MonoBehaviour
{
    public GameObject confirmText;
    public GameObject cancelText;

    void OnSetUsername(string name)
    {
        string confirmString = LanguageManager.Instance.GetTranslationWithDynamicText("Clicking \"Yes\" will delete the profile \"%%%\", permanently.", name);

        this.confirmText.SendMessage("OnSetTextNoLocalizing", confirmString);

        string cancelString = LanguageManager.Instance.GetTranslationWithDynamicText("Tapping \"No\" will leave the profile intact", name);

        this.cancelText.SendMessage("OnSetTextNoLocalizing", cancelString);
    }
}
