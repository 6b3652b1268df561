// Stand-in for UnityEngine.Resources (engine): loads assets from the files under Assets/Resources (and test folders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// A path names a file without its extension, under ExtraRoots (searched first) or Root; the
	/// extension gives the kind of asset: .prefab a GameObject template, .txt/.json/.bytes a TextAsset,
	/// .png/.jpg a Texture2D, .wav/.ogg/.mp3 an AudioClip, .mat a Material, .anim an AnimationClip.
	/// A .prefab lists, one a line, "TypeName" (a component on the root) or "child/path TypeName" (a
	/// child, made along the path, with that component); an empty one is a bare GameObject.
	/// Names match exactly first, then ignoring case. Each file is loaded once (until ResetState).
	/// </summary>
	public sealed class Resources
	{
		private static readonly string[] Extensions = { ".prefab", ".txt", ".json", ".bytes", ".png", ".jpg", ".wav", ".ogg", ".mp3", ".mat", ".anim" };

		/// <summary>By default $RESOURCES_ROOT, else Assets/Resources beside the program, else in the current folder.</summary>
		public static string Root = DefaultRoot();

		/// <summary>Folders searched before Root (tests add their own input here).</summary>
		public static List<string> ExtraRoots = new List<string>();

		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

		private static string DefaultRoot()
		{
			string fromEnv = Environment.GetEnvironmentVariable("RESOURCES_ROOT");
			if (!string.IsNullOrEmpty(fromEnv))
			{
				return fromEnv;
			}
			string besideProgram = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
			return Directory.Exists(besideProgram) ? besideProgram : Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");
		}

		private static IEnumerable<string> Roots
		{
			get { return ExtraRoots.Concat(new[] { Root }).Where(r => !string.IsNullOrEmpty(r) && Directory.Exists(r)); }
		}

		/// <summary>The asset at path, or null when there is none.</summary>
		public static Object Load(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			foreach (string root in Roots)
			{
				string file = FindFile(root, path);
				if (file != null)
				{
					return LoadFile(file);
				}
			}
			return null;
		}

		/// <summary>The asset at path, or every asset in the folder at path and its subfolders.</summary>
		public static Object[] LoadAll(string path)
		{
			path = path ?? "";
			Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string root in Roots)
			{
				string file = FindFile(root, path);
				string folder = FindFolder(root, path);
				IEnumerable<string> found = folder == null ? Enumerable.Empty<string>()
					: Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).Where(IsAsset);
				foreach (string one in file != null ? found.Concat(new[] { file }) : found)
				{
					string relative = Path.ChangeExtension(Path.GetRelativePath(root, one), null);
					if (!files.ContainsKey(relative))
					{
						files[relative] = one;
					}
				}
			}
			return files.OrderBy(f => f.Key, StringComparer.Ordinal).Select(f => LoadFile(f.Value)).Where(o => o != null).ToArray();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			return LoadAll(path).Where(o => systemTypeInstance.IsInstanceOfType(o)).ToArray();
		}

		/// <summary>Nothing is held that needs freeing; the operation is done at once.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		internal static void ResetState()
		{
			cache.Clear();
		}

		private static bool IsAsset(string file)
		{
			return Extensions.Contains(Path.GetExtension(file).ToLowerInvariant());
		}

		private static string FindFolder(string root, string path)
		{
			string folder = root;
			foreach (string part in (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				folder = Match(Directory.GetDirectories(folder), part);
				if (folder == null)
				{
					return null;
				}
			}
			return folder;
		}

		private static string FindFile(string root, string path)
		{
			int slash = path.LastIndexOf('/');
			string folder = FindFolder(root, slash < 0 ? "" : path.Substring(0, slash));
			if (folder == null)
			{
				return null;
			}
			string name = path.Substring(slash + 1);
			string[] assets = Directory.GetFiles(folder).Where(IsAsset)
				.OrderBy(f => Array.IndexOf(Extensions, Path.GetExtension(f).ToLowerInvariant())).ToArray();
			return assets.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name)
				?? assets.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
		}

		private static string Match(string[] entries, string name)
		{
			return entries.FirstOrDefault(e => Path.GetFileName(e) == name)
				?? entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase));
		}

		private static Object LoadFile(string file)
		{
			Object asset;
			if (cache.TryGetValue(file, out asset) && asset != null)
			{
				return asset;
			}
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".prefab":
					asset = LoadPrefab(file, name);
					break;
				case ".png":
				case ".jpg":
					Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
					byte[] image = File.ReadAllBytes(file);
					if (image.Length > 0)
					{
						texture.LoadImage(image);
					}
					asset = texture;
					break;
				case ".wav":
				case ".ogg":
				case ".mp3":
					asset = new AudioClip();
					break;
				case ".mat":
					asset = new Material();
					break;
				case ".anim":
					asset = new AnimationClip();
					break;
				default:
					asset = new TextAsset(File.ReadAllText(file));
					break;
			}
			asset.name = name;
			cache[file] = asset;
			return asset;
		}

		private static GameObject LoadPrefab(string file, string name)
		{
			GameObject root = GameObject.CreateAsset(name);
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				if (line.Length == 0)
				{
					continue;
				}
				int space = line.LastIndexOfAny(new[] { ' ', '\t' });
				string typeName = line.Substring(space + 1);
				Transform target = root.transform;
				if (space > 0)
				{
					foreach (string part in line.Substring(0, space).Trim().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
					{
						Transform child = target.Find(part);
						if (child == null)
						{
							child = new GameObject(part).transform;
							child.parent = target;
						}
						target = child;
					}
				}
				Type type = ComponentType(typeName);
				if (type == null)
				{
					Debug.LogError("Resources: prefab " + file + " names an unknown component type " + typeName);
				}
				else if (type != typeof(Transform))
				{
					target.gameObject.AddComponent(type);
				}
			}
			return root;
		}

		/// <summary>A Component type by full or plain name, from every loaded assembly.</summary>
		private static Type ComponentType(string typeName)
		{
			Type found;
			if (componentTypes.TryGetValue(typeName, out found))
			{
				return found;
			}
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				found = types.FirstOrDefault(t => (t.FullName == typeName || t.Name == typeName)
					&& typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition);
				if (found != null)
				{
					break;
				}
			}
			if (found != null)
			{
				componentTypes[typeName] = found;
			}
			return found;
		}
	}
}
