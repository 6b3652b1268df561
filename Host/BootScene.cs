using UnityEngine;

/// <summary>
/// The engine's part of the boot scene: the objects that the scene holds on a device, made with
/// the game's own classes and wired as the code expects. Everything that survives a scene change
/// lives under the root, which holds the Bootloader.
/// </summary>
public static class BootScene
{
	public static GameObject Build()
	{
		// Built inactive, so every Awake runs once the scene is whole, as on a scene load.
		GameObject root = new GameObject("PersistentObjects");
		root.SetActive(false);
		Bootloader bootloader = root.AddComponent<Bootloader>();

		GameObject mainCamera = Child(root, "MainCamera");
		mainCamera.tag = "MainCamera";
		// Far enough to reach the close-ups that SceneRoot parks at z 1500.
		mainCamera.AddComponent<Camera>().farClipPlane = 2000f;
		mainCamera.AddComponent<CameraZoomer>();
		mainCamera.AddComponent<CameraManager>();

		GameObject fader = Child(mainCamera, "Fader");
		fader.AddComponent<MeshRenderer>();
		SceneManager sceneManager = Child(root, "SceneManager").AddComponent<SceneManager>();
		sceneManager.fader = fader.AddComponent<Fader>();
		sceneManager.currentScene = Scene.BOOT;

		Child(root, "StateManager").AddComponent<StateManager>();
		LanguageManager languageManager = Child(root, "LanguageManager").AddComponent<LanguageManager>();
		languageManager.supportedLanguages = new SystemLanguage[] { SystemLanguage.English };
		languageManager.translationFiles.Add(Resources.Load("Translations/English") as TextAsset);
		Child(root, "SoundManager").AddComponent<SoundManager>();
		GUIController guiController = Child(root, "GUIController").AddComponent<GUIController>();
		guiController.layerMask = -1;
		Child(root, "CheatSystem").AddComponent<CheatSystem>();
		Child(root, "PersistentLogBook").AddComponent<PersistentLogBook>();
		Child(root, "TextureChooser").AddComponent<TextureChooser>();
		Child(root, "LORVOZALibEventListener").AddComponent<LORVOZALibEventListener>();
		Child(root, "SocialNetworkingSystem").AddComponent<SocialNetworkingSystem>();
		bootloader.AchievementSystem = Child(root, "AchievementSystem");
		bootloader.AchievementSystem.AddComponent<AchievementSystem>();

		root.SetActive(true);
		return root;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}
}
