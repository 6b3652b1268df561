/*
 * Labels sent texts by message are expected to show the translation file's wording, while an
 * unknown text stays as given and is reported as an error line in the engine log. The language
 * manager is expected to settle on English and read its files in order. A level's art localizers
 * swap material art for the folder's copies, or hide a material the folder has no art for.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Texts and art in the player's language: LanguageManager, TextProcessor and the art localizers.</summary>
public class LanguageTests : PlayTest
{
	/// <summary>
	/// Missing or malformed translation entries show up as log lines starting with "Error", so the
	/// tests count these.
	/// </summary>
	static string[] Errors()
	{
		return Engine.Log.Where(line => line.StartsWith("Error")).ToArray();
	}

	static Material Asset(string name)
	{
		return Resources.Load("Materials/" + name) as Material;
	}

	[Fact]
	public void ATextIsShownFromTheTranslationFileByItsKeyAndAnUnknownOneInEnglishAndReported()
	{
		Boot();
		LanguageManager language = LanguageManager.Instance;
		GameObject label = Label(new GameObject("sign"), "label", Vector3.zero).gameObject;

		// The shown text differs from the sent one in case and punctuation, so it comes from the
		// translation file and not from the message argument.
		label.SendMessage("OnSetText", "warning: pirates?");
		Assert.Equal("Warning: Pirates", label.GetComponent<TextMesh>().text);
		Assert.Empty(Errors());
		// The %%% mark takes the dynamic text and # takes the number.
		Assert.Equal("Welcome, Bob", language.GetTranslationWithDynamicText("welcome, %%%", "Bob"));
		Assert.Equal("3 Related Pairs To Find.", language.GetTranslationWithNumber("# related pairs to find", 3));

		label.SendMessage("OnSetText", "Ahoy there, sailor!");
		Assert.Equal("Ahoy there, sailor!", label.GetComponent<TextMesh>().text);
		// The report line gives the key (the text upper-cased, words joined by underscores), a
		// tab, then the text in quotes.
		Assert.Contains(";AHOY_THERE_SAILOR\t\"Ahoy there, sailor!\"", Assert.Single(Errors()));
		label.SendMessage("OnSetTextNoLocalizing", "warning: pirates?");
		Assert.Equal("warning: pirates?", label.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void ThisBuildIsEnglishOnlySoEveryPhoneReadsTheFirstFileEntryByEntry()
	{
		// The object stays inactive until its languages and files are set, because Unity runs
		// Awake only once it is activated below.
		Application.systemLanguage = SystemLanguage.French;
		GameObject go = new GameObject("LanguageManager");
		go.SetActive(false);
		LanguageManager language = go.AddComponent<LanguageManager>();
		language.supportedLanguages = new[] { SystemLanguage.English, SystemLanguage.French };
		language.translationFiles.Add(Resources.Load("Translations/FirstFile") as TextAsset);
		language.translationFiles.Add(Resources.Load("Translations/French") as TextAsset);

		go.SetActive(true);

		// English is expected even with the phone in French and French listed as supported.
		Assert.Equal(SystemLanguage.English, language.CurrentLanguage);
		// The later of two entries under one key wins; a text of two letters or fewer has no quotes to strip.
		Assert.Equal("Hello again", language.GetTranslation("Greeting!"));
		Assert.Equal("OK", language.GetTranslation("ok"));
		Assert.Contains("BROKEN \"no tab here\"", Assert.Single(Errors()));
		Assert.Equal("Danger", language.GetTranslation("Danger"));
	}

	[Fact]
	public void ArtIsTakenFromTheLanguagesFolderAndEnglishArtMissingThereIsHidden()
	{
		BootToMenu();
		Renderer page = null;
		GoTo(Scene.NY_port, () =>
		{
			SceneRoot port = Level(Scene.NY_port);
			port.MaterialsToLocalize = new List<Material> { Asset("sign"), Asset("poster") };
			port.LocalizationDirectoryNames = new List<string> { "NY_port", "NY_port" };
			InventoryItemTranslatorScript item = Child(port.gameObject, "in_key", Vector3.zero).AddComponent<InventoryItemTranslatorScript>();
			item.materialToLocalize = Asset("key");
			item.directoryForMaterial = "Inventory";
			page = Child(port.gameObject, "page", Vector3.zero).AddComponent<MeshRenderer>();
			page.material = Asset("page1");
			page.gameObject.AddComponent<LogBookPrefabLocalizer>();
		});

		// The sign has art in the folder and gets that texture with a gray tint; the poster has
		// none, so its texture is cleared and its colour made fully transparent.
		Assert.Equal("sign", Asset("sign").mainTexture.name);
		Assert.Equal(Color.gray, Asset("sign").color);
		Assert.Null(Asset("poster").mainTexture);
		Assert.Equal(new Color(0, 0, 0, 0), Asset("poster").color);
		Assert.Equal("key", Asset("key").mainTexture.name);
		Assert.Equal("page1", page.material.mainTexture.name);
	}
}
