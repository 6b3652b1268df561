using UnityEngine;

/// <summary>
/// Gives a newly loaded scene the textures made for the device: the scene's materials under
/// Resources/Textures/{scene} take their texture from the HD folder on a high-resolution device
/// (Bootloader.isHighRes) and from the SD folder otherwise, by material name. A material with no
/// texture there keeps its own.
/// </summary>
public class TextureChooser : MonoBehaviour
{
	private const string TEXTURE_DIRECTORY = "Textures/";
	private const string HIGH_RES_DIRECTORY = "HD";
	private const string LOW_RES_DIRECTORY = "SD";

	private static TextureChooser instance;
	public static TextureChooser Instance
	{
		get
		{
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}

	public void UpdateTextures(string sceneName)
	{
		bool highRes = Bootloader.Instance == null || Bootloader.Instance.isHighRes;
		string resolutionDirectory = highRes ? HIGH_RES_DIRECTORY : LOW_RES_DIRECTORY;
		Object[] materials = Resources.LoadAll(TEXTURE_DIRECTORY + sceneName, typeof(Material));
		if (materials == null)
		{
			return;
		}
		foreach (Object loaded in materials)
		{
			Material material = loaded as Material;
			if (material == null)
			{
				continue;
			}
			Texture2D texture = Resources.Load(TEXTURE_DIRECTORY + sceneName + "/" + resolutionDirectory + "/" + material.name) as Texture2D;
			if (texture != null)
			{
				material.mainTexture = texture;
			}
		}
	}
}
