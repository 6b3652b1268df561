using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;

/// <summary>
/// Output slot shared with the getURL coroutine; the caller polls it. Text results count as done
/// once non-empty text is set.
/// </summary>
public class DownloadResult
{
	public string error;
	public string text = string.Empty;
	public Texture2D texture;
	public byte[] byteArray;
	public bool cancelled;
	
	public DownloadResult()
	{
		error = null;
		text = string.Empty;
		texture = null;
	}
	
	public void cancel()
	{
		cancelled = true;
	}
	
	public bool isDone()
	{
		return (error != null || texture != null || !string.IsNullOrEmpty(text));
	}

}

public class DownloadManager : MonoBehaviour 
{
	private string cachedDataPath = string.Empty;
	private string rawDataPath = string.Empty;
	static DownloadManager instance;
	
	public static DownloadManager Instance { get { return instance;}}
	
	/// <summary>
	/// Assumes the iOS layout: dataPath ends in "/Data" (five characters) inside the app bundle,
	/// and Documents sits beside the bundle. Other layouts produce a wrong path.
	/// </summary>
	string GetiPhoneDocumentsPath()
	{
		// strip "/Data" from path 
		string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
		// strip application name
		path = path.Substring(0, path.LastIndexOf('/'));
		return path + "/Documents/";
	}
	
	public static byte[] StrToByteArray(string str)
	{
		UTF8Encoding encoding =  new UTF8Encoding();
	    return encoding.GetBytes(str);
	}
	
	public static string ByteArrayToStr( byte[] bytes )
	{
		UTF8Encoding encoding = new UTF8Encoding();
	    return encoding.GetString(bytes);
	}
	
	/// <summary>
	/// The last DownloadManager to wake becomes Instance.
	/// </summary>
	void Awake()
	{
		instance = this;
		cachedDataPath = GetiPhoneDocumentsPath();
		rawDataPath = Application.dataPath + "/../TextureCache/";
	}
	
	/// <summary>
	/// Looks up the Documents cache first, then the bundled TextureCache folder, and downloads only
	/// if neither gives a result. Non-empty text read from cache is used without downloading.
	/// </summary>
	public IEnumerator getURL(string url, bool useCache, DownloadResult r)
	{
		// Decides the type by URL suffix only; a query string after the extension makes an image
		// count as text.
		bool isTexture = url.EndsWith("png") || url.EndsWith("jpg") || url.EndsWith("jpeg");
		
		// Removing separators flattens the URL into one file name. Distinct URLs can map to the
		// same name, e.g. "a/b.png" and "ab/.png" both become "abpng".
		string strippedURL = url.Replace("/", string.Empty);
		strippedURL = strippedURL.Replace(":", string.Empty);
		strippedURL = strippedURL.Replace(".", string.Empty);
		strippedURL = strippedURL.Replace("_", string.Empty);
		string cacheFilepath;
		string rawFilepath;
		if(isTexture){
			cacheFilepath = cachedDataPath + strippedURL + ".png";
			rawFilepath = rawDataPath + strippedURL + ".png";
		}else{
			cacheFilepath = cachedDataPath + strippedURL;
			rawFilepath = rawDataPath + strippedURL;
		}
		if(useCache){
			// check to see if the texture exists in cachedpath
			if(File.Exists(cacheFilepath)){
				if(isTexture)
				{
					Texture2D newTex = null;
					// The stripped name ends in "png" for .png URLs because the dot was removed;
					// jpg and jpeg get an RGB24 texture with no alpha. LoadImage resizes the 4x4
					// placeholder.
					if( strippedURL.EndsWith( "png" ) )
					{
						newTex = new Texture2D( 4, 4, TextureFormat.ARGB32, false );
					}
					else
					{
						newTex = new Texture2D( 4, 4, TextureFormat.RGB24, false );
					}
					newTex.LoadImage(File.ReadAllBytes(cacheFilepath));
					r.texture = newTex;
				}else{
					r.text = File.ReadAllText(cacheFilepath);
				}
			// if this is the first run, load the intial texture cache stored in TextureCache
			}else if(File.Exists(rawFilepath))
			{
				if(isTexture)
				{
					Texture2D newTex = null;
					if( strippedURL.EndsWith( "png" ) )
					{
						newTex = new Texture2D( 4, 4, TextureFormat.ARGB32, false );
					}
					else
					{
						newTex = new Texture2D( 4, 4, TextureFormat.RGB24, false );
					}
					newTex.LoadImage(File.ReadAllBytes(rawFilepath));
					r.texture = newTex;
				}else{
					r.text = File.ReadAllText(rawFilepath);
				}
			}
		}
		
		if(!r.isDone())
		{
		    // Downloaded textures are never written to the cache; only text is, and only on
		    // iPhone.
		    if( Application.internetReachability != NetworkReachability.NotReachable )
		    {
				// perform the download
				using (WWW www = new WWW(url))
				{
		            while(!www.isDone)
					{
		                if(!r.cancelled)
						{
		                    yield return new WaitForSeconds(0.01f);
						}
						else
						{
		                    // Cancelling leaves error and texture unset, so isDone on the result
		                    // stays false.
		                    www.Dispose();
		                    yield break;
		                }
		            }
			
					if (www.error == null)
					{
						// If we've downloaded an image, load it into a texture.
						if(isTexture)
						{
							Texture2D newTex = null;
							if( strippedURL.EndsWith( "png" ) )
							{
								newTex = new Texture2D( 4, 4, TextureFormat.ARGB32, false );
							}
							else
							{
								newTex = new Texture2D( 4, 4, TextureFormat.RGB24, false );
							}
							www.LoadImageIntoTexture(newTex);
							r.texture = newTex;
						}else{
							r.text = www.text;
							
							//for now only write them to disk on the iphone, otherwise they load from the app when running on android
							//vs saving a local version
							if(Application.platform == RuntimePlatform.IPhonePlayer)
							{
								File.WriteAllText(cacheFilepath, r.text);
							}
						}
					}//if www error
					else
					{							
						r.error = www.error;
					}
				}
			}else{
				r.error = "A working internet connection is needed to view the Strategy Guide.";
			}
		}
	}
	
	public void getURLBackground(string url, bool useCache, DownloadResult r)
	{
		StartCoroutine(getURL(url, useCache, r));
	}
}
