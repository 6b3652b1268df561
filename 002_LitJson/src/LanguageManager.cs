/*
 * Holds the active language's key-to-text table and puts per-language textures onto materials.
 * Awake sets the static instance and calls OnSetLanguage with the device language. That call picks
 * an index in supportedLanguages, falling back to 0, and parses the TextAsset at the same index in
 * translationFiles. GetTranslation turns English text into a key with ConvertStringToKey, the same
 * function that builds file entries, so lookups match what was written. The texture methods load
 * from Resources at "Localization/<directory>/<language>/<material name>".
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Collections;
using UnityEngine;
using SimpleJSON;


public class LanguageManager : MonoBehaviour
{

	/// <summary>
	/// Order matters: entry i pairs with translationFiles[i], and entry 0 is the fallback for any
	/// language not listed.
	/// </summary>
	public SystemLanguage[] supportedLanguages;

	private static LanguageManager instance;
	public static LanguageManager Instance
	{
		get
		{
			return instance;
		}
	}

	public SystemLanguage currentLanguage;
	public SystemLanguage CurrentLanguage
	{
		get
		{
			return currentLanguage;
		}
	}
	private int currentLanguageIndex;

	public List<TextAsset> translationFiles = new List<TextAsset>();

	private Dictionary<string, string> currentTranslations = new Dictionary<string, string>();

	public static string ConvertStringToKey (string input)
	{

		// The key is upper-cased, spaces and line breaks become underscores, and the listed
		// punctuation is deleted; "Hello, world!" becomes "HELLO,_WORLD!" and then "HELLO_WORLD".
		// Because ';' is removed, a key never cuts a file entry in two.
		return input.ToUpper().Replace(" ","_").Replace(";","").Replace(".","").Replace(",","")
			.Replace("!","").Replace("?","").Replace("'","").Replace("’","").Replace("???","")
			.Replace("\"","").Replace("\\","").Replace("\n","_").Replace("\r","_");
	}

	public static string ConvertStringToTranslationFileEntry (string input)
	{
		// Builds one entry in the format parseTranslationsFile reads back: a semicolon, the key, a
		// tab, the quoted English text and a newline.
		return (";"+ConvertStringToKey(input)+"\t\""+input+"\"\n");
	}
 
	public string GetTranslation (string englishText)
	{
		// Null or empty input is returned as it is, with no lookup and no error log.
		if( englishText == null || englishText.Length <= 0 )
		{
			return englishText;
		}

		string key = ConvertStringToKey (englishText);
		if (currentTranslations.ContainsKey (key)) 
		{
			return currentTranslations [key];
		}

		// On a miss it logs a ready-to-paste entry and falls back to the English text, so the
		// caller still gets something to show.
		Debug.LogError("Key: \"" + englishText + "\" not found in the translation file, please add the following line to the json:\n\n\n" + ConvertStringToTranslationFileEntry(englishText) + "\n\n\n");

		return englishText;
	}

	public string GetTranslationWithDynamicText (string englishText, string replacementString)
	{
		// Replaces every "%%%" in the translated text, or in the English text when no translation
		// was found.
		return GetTranslation (englishText).Replace ("%%%", replacementString);
	}

	public string GetTranslationWithNumber (string englishText, int numberToInsert)
	{
		// For example, "You have # coins" with 5 gives "You have 5 coins"; every '#' is replaced.
		return GetTranslation (englishText).Replace ("#", numberToInsert.ToString());
	}

	public void LocalizeMaterials (List<Material> materialsToLocalize, List<string> localizationDirectories)
	{
		for (int i = 0; i < materialsToLocalize.Count; i++) 
		{
			// The two lists are read in parallel by index, so localizationDirectories needs at
			// least as many entries as materialsToLocalize.
			doOneLocalization(materialsToLocalize[i],localizationDirectories[i]);

		}

	}

	public void LocalizeImageAnimator(GameObject imageAnimator,  string directory )
	{
		//This gives ImageAnimator time to set the material's correctly
		StartCoroutine(handleLocalizeImageAnimator(imageAnimator, directory));
	}
	
	
	public void doOneLocalization(Material materialToLocalize, string directoryName)
	{
		Material materialWeAreWorkingOn = materialToLocalize;
		string localizationDirectory = directoryName;
		
		// Materials here are instances; strip the suffix to get back the asset name.
		
		string myMaterialName = materialWeAreWorkingOn.name.Replace(" (Instance)","");
		Texture2D loadedTex = Resources.Load ("Localization/" + localizationDirectory + "/" + currentLanguage + "/" + myMaterialName) as Texture2D;
		
		if (loadedTex != null) 
		{
			// Found art: the tint is set to gray and the texture is swapped. With no art, English
			// makes the material fully transparent, and other languages log an error and leave the
			// material unchanged.
			materialWeAreWorkingOn.color = Color.gray;
			materialWeAreWorkingOn.mainTexture = loadedTex;
		} 
		else if(currentLanguage == SystemLanguage.English) 
		{
			// don't make it transparent on the English version.
			materialWeAreWorkingOn.color = new Color(0,0,0,0);
		}
		
		else
		{
			Debug.LogError ("Translation art missing for Language: " + currentLanguage + ", Directory: " + localizationDirectory + ", textureName: " + materialWeAreWorkingOn.name + "");
		}
	}
	
	private IEnumerator handleLocalizeImageAnimator (GameObject imageAnimator, string directory)
	{
		//This gives ImageAnimator time to instantiate the material
		yield return null;
		
		if (imageAnimator != null) {
			
			//If someone calls LocalizeImageAnimator directly and passes in null, we should do nothing
			//since some scenes use ImageAnimator without having the munged material
			
			doOneLocalization(imageAnimator.renderer.material, directory);
		}
		
	}
	
	public void ReplaceTexturesInScene (string sceneName)
	{

		//Load all the materials in the scene
		object[] loadedMaterials = Resources.LoadAll ("Localization/" + sceneName, typeof(Material));

		if (loadedMaterials != null) 
		{
			foreach(Material oneMaterial in loadedMaterials)
			{
				// For English outside the main menu, every material is made transparent. Otherwise
				// the texture is loaded for the current language and may be null if no file
				// exists.
				if(currentLanguage == SystemLanguage.English && SceneManager.Instance.currentScene != Scene.MainMenu)
				{
					// don't make it transparent on the Main menu.
					(oneMaterial as Material).color = new Color(0,0,0,0);
				}

				else
				{
					(oneMaterial as Material).mainTexture = Resources.Load("Localization/"+sceneName+"/" + currentLanguage +"/"+ oneMaterial.name ) as Texture2D;
					(oneMaterial as Material).color = Color.gray; 
				}

			}
		}

	}

	public Texture2D RequestTextureForLanguage (string sceneName, string materialName)
	{
		return Resources.Load( "Localization/" + sceneName + "/" + currentLanguage + "/" + materialName ) as Texture2D;
	}

	void Awake ()
	{
		instance = this;
		// The instance is assigned before the file is parsed; the last LanguageManager to wake
		// becomes Instance.
		OnSetLanguage(Application.systemLanguage);
	}

	private SystemLanguage checkLanguageAvailability (SystemLanguage language)
	{
		bool isAllowed = false;

		for (int i = 0; i < supportedLanguages.Length; i++) 
		{
			if(language == supportedLanguages[i])
			{
				isAllowed = true;
				break;
			}
		}

		// Any language not in supportedLanguages is replaced by English.
		if( !isAllowed )
		{
			language = SystemLanguage.English;
		}

		return language;
	}

	private int getIndexForLanguage( SystemLanguage targetLanguage )
	{
		// When LORVOZALib.isEnglishOnlyBuild() returns true, index 0 is used whatever language is
		// asked for.
		if( LORVOZALib.isEnglishOnlyBuild() )
		{
			return 0;
		}

		for (int i = 0; i < supportedLanguages.Length; i++) 
		{
			if(supportedLanguages[i] == targetLanguage)
			{
				return i;
			}
		}

		return 0;
	}

	public void OnSetLanguage (SystemLanguage language)
	{
		currentLanguageIndex = getIndexForLanguage( language );
		// Needs supportedLanguages to be non-empty and translationFiles to have an entry at the
		// same index.
		currentLanguage = supportedLanguages[currentLanguageIndex];

		parseTranslationsFile(translationFiles[currentLanguageIndex]);
	}

	private void parseTranslationsFile( TextAsset file )
	{
		currentTranslations.Clear();

		// Splitting on ';' gives one chunk per entry of the form KEY, tab, quoted text, newline. A
		// ';' inside any text also starts a new chunk.
		string[] lines = file.text.Split( new char[] {';'} );

		foreach( string pair in lines )
		{
			if( pair == null || pair.Length <= 0 )
			{
				continue;
			}

			if(!pair.Contains("\t"))
			{
				Debug.LogError("Translation file entry: " + pair + " doesn't contain a tab");
				continue;
			}

			string[] keyValue = pair.Split( new char[] {'\t'} );

			// Trim removes the trailing newline; then the outer quotes are cut off. A value of two
			// characters or fewer, such as an empty pair of quotes, is kept as it is.
			string value = keyValue[1].Trim();

			if( value.Length > 2 )
			{
				value = value.Substring( 1, value.Length - 2 );
			}

			// A duplicate key overwrites the earlier value.
			currentTranslations[keyValue[0]] = value;
		}
	}
}
