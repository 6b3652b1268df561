using UnityEngine;

/// <summary>
/// This script assumes that the specific book's loca value corresponds one to one
/// to the English text. To that ned it does some wizardly text parsing to get the 
/// language correct.
/// 
/// The texture is loaded from the localization folder of the current language,
/// using the first word of the material name.
/// </summary>
public class LogBookPrefabLocalizer : MonoBehaviour 
{
    void Awake()
    {
		Renderer meshRenderer = renderer;
        // Reading material gives this renderer its own material instance, so the texture change
        // affects only this object.
        Material material = meshRenderer.material;
        // Unity names an instanced material like "Name (Instance)", so the first word gives the
        // asset name. A name containing spaces would be cut short.
        string materialName = material.name.Split(' ')[0];
        // The "as" cast yields null if no texture exists at this path.
        Texture2D materialTexture = Resources.Load("Localization/LogBook/"
            + LanguageManager.Instance.currentLanguage + "/" + materialName) as Texture2D;

		meshRenderer.material.mainTexture = materialTexture;
    }
}
