/*
 * Manages up to five local player profiles, stored as one tab-separated PlayerPrefs string under
 * "PROFILES". loadProfiles parses that string into profileNames, fills the display slots and
 * enables the buttons. After a short delay it selects the slot matching the current username
 * through updateProfileChoice, which sets the toggles, switches StateManager's user and notifies
 * the parent scene. The new and delete buttons spawn popups whose ok, cancel, yes and no buttons
 * report back through OnGUIButtonClicked, and both creation and deletion rewrite the stored string
 * with saveProfiles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChooseProfileMenu : VignetteRoot
{
    // ASSIGNED IN INSPECTOR
    public GameObject newUserPopup;
    public GameObject deleteUserPopup;

    public GUIButton newProfileButton;
    public GUIButton deleteProfileButton;

    public GUIToggleButton[] profileButtons;
    public TextMesh[] profileDisplays;

    /// <summary>
    /// Parallel to the display slots: index i here is the name shown in profileDisplays[i] and
    /// toggled by profileButtons[i].
    /// </summary>
    List<string> profileNames = new List<string>();

    private GameObject currentPopup;
    /// <summary>
    /// Selected slot; it keeps its old value when no stored name matches the current username on
    /// reload.
    /// </summary>
    private int currentIndex;
    private string newName;
    public GUIButton okButton;
    public GUIButton cancelButton;

    protected override void OnVignetteLoaded(SceneRoot sceneRoot)
    {
        base.OnVignetteLoaded(sceneRoot);
        LORVOZALib.removeAd();
        loadProfiles();
    }

    private void loadProfiles()
    {
        this.profileNames.Clear();

        // With nothing saved, the list is just the default "Explorer", shown under its translated
        // name.
        string regexProfileAfterReplace = PlayerPrefs.GetString("PROFILES", "Explorer");
        regexProfileAfterReplace = regexProfileAfterReplace.Replace("Explorer", LanguageManager.Instance.GetTranslation("Explorer"));
        string[] profileNamesFound = regexProfileAfterReplace.Split(new char[] { '\t' });

        // Deleting is disabled with fewer than two profiles, so the last one cannot be removed;
        // adding is disabled at exactly five.
        if (profileNamesFound.Length < 2)
        {
            this.deleteProfileButton.disable();
        }
        else
        {
            this.deleteProfileButton.enable();
        }

        if (profileNamesFound.Length == 5)
        {
            this.newProfileButton.disable();
        }
        else
        {
            this.newProfileButton.enable();
        }

        // Slots 0 to 4 are used, so profileDisplays and profileButtons need at least five entries;
        // with six or more names nothing is filled and only an error is logged.
        if (profileNamesFound.Length < 6)
        {
            for (int i = 0; i < profileNamesFound.Length; i++)
            {
                this.profileDisplays[i].text = profileNamesFound[i];

                if (profileNamesFound[i] == StateManager.Instance.CurrentUsername)
                {
                    this.currentIndex = i;
                }

                this.profileButtons[i].enable();
                this.profileNames.Add(profileNamesFound[i]);
            }

            // Empties and disables the slots past the last name, e.g. three names leave slots 3
            // and 4 blank.
            for (int i = this.profileNames.Count; i < 5; i++)
            {
                this.profileDisplays[i].text = string.Empty;
                this.profileButtons[i].disable();
            }
        }
        else
        {
            Debug.LogError("you should not have more than 5 saved profiles!");
        }

        this.StartCoroutine(this.delayedSetDefaultPressState());
    }

    private IEnumerator delayedSetDefaultPressState()
    {
        yield return new WaitForSeconds(0.1f);
        this.updateProfileChoice(this.currentIndex);
    }

    protected override void OnGUIButtonClicked(GUIButton b)
    {
        base.OnGUIButtonClicked(b);

        AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/gen_click") as AudioClip, Vector3.zero);

        if (b.name == CLOSE_BUTTON_NAME)
        {
            if (SceneManager.Instance.currentScene == Scene.MainMenu && !Bootloader.Instance.IsAppleDemoBuild && Bootloader.Instance.ShowAds)
            {
                LORVOZALib.showAd();
            }
        }
        else if (b.name == "btn_new")
        {
            // The popup is parented under this menu at its origin. Its ok and cancel buttons are
            // then found by global name, and the ok button starts disabled until a name is
            // entered.
            this.currentPopup = Instantiate(this.newUserPopup) as GameObject;
            this.currentPopup.transform.parent = this.transform;
            this.currentPopup.transform.localPosition = Vector3.zero;

            GameObject okPopup = GameObject.Find("btn_ok");
            GameObject cancelPopup = GameObject.Find("btn_cancel");

            if (okPopup != null)
            {
                this.okButton = okPopup.GetComponent<GUIButton>();
            }

            if (cancelPopup != null)
            {
                this.cancelButton = cancelPopup.GetComponent<GUIButton>();
            }

            if (this.okButton != null)
            {
                this.okButton.disable();
            }

        }
        else if (b.name == "btn_delete")
        {
            this.currentPopup = Instantiate(this.deleteUserPopup) as GameObject;
            this.currentPopup.transform.parent = this.transform;
            this.currentPopup.transform.localPosition = Vector3.zero;
            // DeleteProfileConfirm receives this and shows the selected profile's name in its
            // texts.
            this.currentPopup.SendMessage("OnSetUsername", this.profileNames[this.currentIndex]);
        }
        else if (b.name == "btn_no")
        {
            Destroy(this.currentPopup);
        }
        else if (b.name == "btn_ok")
        {
            // newName comes from OnInputFieldComplete; an empty or missing name leaves the popup
            // open.
            if (this.newName != null && this.newName.Length > 0)
            {
                this.CreateProfile();
                Destroy(this.currentPopup);
            }
        }
        else if (b.name == "btn_cancel")
        {
            Destroy(this.currentPopup);
        }
        else if (b.name == "btn_yes")
        {
            // After removal, slot 0 is selected and the shortened list is saved and reloaded. The
            // reload finds the new current user at index 0, so the delayed reselection also lands
            // on slot 0.
            Destroy(this.currentPopup);
            StateManager.Instance.DestroyUser(this.profileNames[this.currentIndex]);
            this.profileNames.RemoveAt(this.currentIndex);
            this.updateProfileChoice(0);
            this.saveProfiles();
            this.loadProfiles();
        }
    }

    /// <summary>
    /// Shows an ad under the same conditions as the close button, then removes the open popup.
    /// </summary>
    private void closePopup()
    {
        if (SceneManager.Instance.currentScene == Scene.MainMenu && !Bootloader.Instance.IsAppleDemoBuild && Bootloader.Instance.ShowAds)
        {
            LORVOZALib.showAd();
        }

        Destroy(this.currentPopup);
    }

    public void OnGUIButtonToggle(GUIToggleButton button)
    {
        string name = button.name;

        if (name.StartsWith("btn_profile"))
        {
            // The slot index is parsed from the button name, e.g. "btn_profile3" gives 3, so
            // button names must end in their slot number.
            this.currentIndex = int.Parse(name.Replace("btn_profile", string.Empty));
            this.updateProfileChoice(this.currentIndex);
        }
    }

    /// <summary>
    /// The index must be valid for both profileButtons and profileNames; besides the toggles, this
    /// switches the user, resets cumulative stats and sends OnUserChanged to the parent scene.
    /// </summary>
    private void updateProfileChoice(int index)
    {
        for (int i = 0; i < index; i++)
        {
            this.profileButtons[i].setOff();
        }

        this.profileButtons[index].setOn();

        for (int i = index + 1; i < this.profileButtons.Length; i++)
        {
            this.profileButtons[i].setOff();
        }

        StateManager.Instance.CurrentUsername = this.profileNames[index];
        SceneManager.CumulativeStats = new CumulativeStats();

        ParentScene.SendMessage("OnUserChanged");
    }

    private void saveProfiles()
    {
        string ourString = string.Empty;

        for (int i = 0; i < this.profileNames.Count; i++)
        {
            ourString += this.profileNames[i] + "\t";
        }

        // Drops the trailing tab, e.g. "Ann\tBob\t" becomes "Ann\tBob"; this relies on the list
        // being non-empty.
        ourString = ourString.Substring(0, ourString.Length - 1);

        PlayerPrefs.SetString("PROFILES", ourString);
    }

    private void CreateProfile()
    {
        // The untranslated default name "Explorer" is rejected like any existing name.
        bool found = this.newName == "Explorer";

        // make sure we don't already exist
        for (int i = 0; i < this.profileNames.Count; i++)
        {
            if (this.profileNames[i] == this.newName)
            {
                found = true;
                break;
            }
        }

        if (!found)
        {
            // setup new profile
            this.profileNames.Add(this.newName);

            // save it out
            this.saveProfiles();

            // A new name becomes the current user at once, and the menu closes after telling its
            // parents through OnVignetteClosed; a duplicate only closes the popup.
            StateManager.Instance.CurrentUsername = this.newName;
            ParentScene.SendMessage("OnUserChanged");

            Destroy(this.currentPopup);
            SendMessageUpwards("OnVignetteClosed", SendMessageOptions.DontRequireReceiver);
            this.Close();
        }
        else
        {
            Destroy(this.currentPopup);
        }
        SceneManager.CumulativeStats = new CumulativeStats();
    }

    /// <summary>
    /// Ok and cancel stay disabled while the field is being edited.
    /// </summary>
    void OnInputFieldStarted(InputField inputField)
    {
        if (this.okButton != null)
        {
            this.okButton.disable();
        }

        if (this.cancelButton != null)
        {
            this.cancelButton.disable();
        }
    }

    void OnInputFieldComplete(InputField inputField)
    {
        newName = inputField.actualString;
        
        if (this.okButton != null)
        {            
            // Ok is enabled only for a non-empty name; cancel is re-enabled whenever editing ends.
            if (this.newName != null && this.newName.Length > 0)
            {
                this.okButton.enable();
            }
            else
            {
                this.okButton.disable();
            }
        }

        if (this.cancelButton != null)
        {
            this.cancelButton.enable();
        }
    }
}
