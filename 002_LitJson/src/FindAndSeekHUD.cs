/*
 * Manages a list of up to six object names for a find-and-seek scene. InitializeFindAndSeekList
 * fills the slots from scene objects whose names carry a three-character prefix and links each
 * object name to its text slot. Clicking a listed object highlights its text and passes the object
 * to the HUD as a silhouette. Discovering an object fades its text out and frees the slot, which
 * OnAddNewObjectToList can later refill. Hints target the object the HUD currently holds, until
 * FindAndSeekFinished turns them off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FindAndSeekHUD : MiniGameHUD
{
    #region constants

    private const string OPEN_ANIMATION = "Open";
    private const string CLOSE_ANIMATION = "Close";

    #endregion

    #region public fields

    public GameObject[] findAndSeekGameObjects;
    private TextProcessor[] findAndSeekFontResizers;

    public Color objectColor;
    public Color objectSelectedColor;
    public AudioClip silhouetteSelectSound;

    #endregion
    /// <summary>
    /// Once true, OnHintUsed does nothing and returns false.
    /// </summary>
    private bool findAndSeekFinished;
    private Dictionary<string, TextProcessor> findAndSeekLinks = new Dictionary<string, TextProcessor>();

    #region MonoBehaviour functions

    private void Awake()
    {
        findAndSeekFontResizers = new TextProcessor[findAndSeekGameObjects.Length];
        for(int x = 0; x < findAndSeekGameObjects.Length; x++)
        {
            findAndSeekFontResizers[x] = findAndSeekGameObjects[x].GetComponent<TextProcessor>();
        }
    }

    #endregion
    public override void OnLoaded()
    {
        // Assumes at least six slots, as do the other fixed loops here.
        for (int x = 0; x < 6; x++)
        {
            findAndSeekFontResizers[x].OnSetText(string.Empty);
        }
    }
    public void OnGUIButtonClicked(GUIButton b)
    {
        // Only buttons named with one of these prefixes are list objects; others are ignored.
        if (b.name.StartsWith("fs_") || b.name.StartsWith("in_"))
        {
            // Clears any earlier highlight first, so at most one name is coloured as selected.
            ResetObjectColors();
            if (findAndSeekLinks.ContainsKey(b.name))
            {
                findAndSeekLinks[b.name].renderer.material.color = objectSelectedColor;
                HUD.Instance.OnAddSilhouette(FindAndSeekScene.Instance.OnGetSceneObject(b.name));

                AudioSource.PlayClipAtPoint(silhouetteSelectSound, Vector3.zero);
            }
        }
    }

    #region GUIManager functions

    public void InitializeFindAndSeekList(List<SceneObject> fsObjects)
    {
        for (int x = 0; x < Mathf.Min(fsObjects.Count, 6); x++)
        {
            findAndSeekGameObjects[x].SetActiveRecursively(true);

            // Drops the prefix and turns underscores into spaces, so "fs_red_hat" shows as "red
            // hat".
            string actualName = fsObjects[x].name.Substring(3);
            actualName = actualName.Replace('_', ' ');
            findAndSeekGameObjects[x].name = fsObjects[x].name;
            findAndSeekFontResizers[x].OnSetText(actualName);
            // Gives the scene object a trigger MeshCollider.
            MeshCollider mc = fsObjects[x].gameObject.AddComponent<MeshCollider>();
            mc.isTrigger = true;
             findAndSeekLinks.Add(fsObjects[x].name, findAndSeekFontResizers[x]);
             
        }
        // Blanks the unused slots when there are fewer than six objects.
        for (int x = fsObjects.Count; x < 6; x++)
        {
            findAndSeekFontResizers[x].OnSetText(string.Empty);
        }
        ResetObjectColors();
    }

    public void OnAddNewObjectToList(SceneObject sceneObject)
    {
        StartCoroutine(addNewObjectToList(sceneObject));
    }

    private IEnumerator addNewObjectToList(SceneObject sceneObject)
    {
        int emptyIndex = -1;
        for (int x = 0; x < 6; x++)
        {
            // A slot counts as free when its name is empty, which OnDiscoverSceneObject sets when
            // it releases the slot.
            if (findAndSeekFontResizers[x].name == string.Empty)
            {
                emptyIndex = x;
                break;
            }
        }
        if (emptyIndex != -1)
        {
            string actualName = sceneObject.name.Substring(3);
            actualName = actualName.Replace('_', ' ');
            findAndSeekGameObjects[emptyIndex].name = sceneObject.name;
            sceneObject.gameObject.AddComponent<MeshCollider>();
            findAndSeekLinks.Add(sceneObject.name, findAndSeekFontResizers[emptyIndex]);
            ResetObjectColors();

            FadeOut fader = findAndSeekFontResizers[emptyIndex].gameObject.GetComponent<FadeOut>();
            while (fader != null)
            {
                yield return new WaitForSeconds(0.05f);
            }
            findAndSeekFontResizers[emptyIndex].OnSetText(actualName);
            findAndSeekFontResizers[emptyIndex].gameObject.AddComponent<FadeIn>();

        }
    }

    private void ResetObjectColors()
    {
        foreach (KeyValuePair<string, TextProcessor> currentLink in findAndSeekLinks)
        {
            // Keeps the current alpha so a fade in progress is not undone.
            Color newColor = new Color(objectColor.r, objectColor.g, objectColor.b, currentLink.Value.renderer.material.color.a);
            currentLink.Value.renderer.material.color = newColor;
        }
    }
    #endregion

    #region InfoUIPanel
    public Vector2 GetTextPosition(string objectName)
    {
        if (findAndSeekLinks.ContainsKey(objectName))
        {
            // Uses the centre of the text's collider bounds, projected through the HUD camera.
            return HUD.Instance.HUDCamera.WorldToScreenPoint(findAndSeekLinks[objectName].collider.bounds.center);
        }
        Debug.LogWarning("no text position for find and seek object: " + objectName);
        return Vector2.zero;
    }

    public void OnDiscoverSceneObject(string objectName)
    {
        if(findAndSeekLinks.ContainsKey(objectName))
        {
            findAndSeekLinks[objectName].gameObject.AddComponent<FadeOut>();
            // The empty name marks the slot free for addNewObjectToList.
            findAndSeekLinks[objectName].name = string.Empty;
            findAndSeekLinks.Remove(objectName);
        }
        else
        {
            Debug.LogWarning("trying to discover a non-existent object: " + objectName);
        }
    }
    #endregion

    //Hint implementation
    protected override bool OnHintUsed()
    {
        bool hintActuallyUsed = false;
        if (!findAndSeekFinished)
        {
            if (HUD.Instance.IsHidingMiddleBar)
            {
                HUD.Instance.ShowMiddleBar(false);
                return false;
            }
            SceneObject nextHintObject = HUD.Instance.getCurrentSceneObject();
            if (nextHintObject == null)
            {
                // With nothing selected, a message is shown and no hint is deducted, but the
                // method still returns true.
                HUD.Instance.DisplayPopupText("First select an object from the list");
            }
            else
            {
                HUD.Instance.DecHint();
                nextHintObject.PlayHintEffect();
            }
            hintActuallyUsed = true;
        }
        return hintActuallyUsed;
    }

    public void FindAndSeekFinished()
    {
        findAndSeekFinished = true;
    }
}
