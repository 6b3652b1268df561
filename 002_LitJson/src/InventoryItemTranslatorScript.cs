/*
 * Localizes one material on Start by handing it and its directory to the LanguageManager.
 */
using UnityEngine;

public class InventoryItemTranslatorScript : MonoBehaviour
{
	public Material materialToLocalize;

	public string directoryForMaterial;

	public InventoryItemTranslatorScript()
	{
	}

	private void Start()
	{
		LanguageManager.Instance.doOneLocalization(this.materialToLocalize, this.directoryForMaterial);
	}
}
