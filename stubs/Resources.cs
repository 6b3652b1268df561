// Stand-in for UnityEngine.Resources (engine): loads assets from the files under Assets/Resources (and test folders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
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
	/// child, made along the path, with that component); an empty one is a bare GameObject. A line
	/// "[child/path] TypeName.member = value" sets a field or property of that component (added if
	/// missing) to what the real prefab holds: a number, text or enum name, a vector "x y z", an
	/// AnimationClip "name length" (an Animation's clip is also added as a state), a child's path for
	/// a GameObject or for that child's component of the member's type, or a list of those, ", " apart.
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
				int equals = line.IndexOf(" = ", StringComparison.Ordinal);
				string head = equals < 0 ? line : line.Substring(0, equals).TrimEnd();
				int space = head.LastIndexOfAny(new[] { ' ', '\t' });
				string typeName = head.Substring(space + 1);
				string member = null;
				if (equals >= 0)
				{
					member = typeName.Substring(typeName.LastIndexOf('.') + 1);
					typeName = typeName.Substring(0, typeName.LastIndexOf('.'));
				}
				Transform target = root.transform;
				if (space > 0)
				{
					foreach (string part in head.Substring(0, space).Trim().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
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
				else if (member != null)
				{
					Component component = target.GetComponent(type) ?? target.gameObject.AddComponent(type);
					FieldInfo field = type.GetField(member);
					PropertyInfo property = type.GetProperty(member);
					object value = Value(root, field != null ? field.FieldType : property.PropertyType, line.Substring(equals + 3).Trim());
					if (field != null)
					{
						field.SetValue(component, value);
					}
					else
					{
						property.SetValue(component, value, null);
					}
				}
				else if (type != typeof(Transform))
				{
					target.gameObject.AddComponent(type);
				}
			}
			return root;
		}

		/// <summary>A prefab line's value as the member's type (see the summary above).</summary>
		private static object Value(GameObject root, Type type, string text)
		{
			Type item = type.IsArray ? type.GetElementType()
				: type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
			if (item != null)
			{
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
				foreach (string one in text.Split(new[] { ", " }, StringSplitOptions.None))
				{
					list.Add(Value(root, item, one.Trim()));
				}
				if (!type.IsArray)
				{
					return list;
				}
				Array array = Array.CreateInstance(item, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			string[] words = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (type == typeof(string))
			{
				return text;
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, text);
			}
			if (type == typeof(Vector3))
			{
				return new Vector3(Number(words[0]), Number(words[1]), Number(words[2]));
			}
			if (type == typeof(AnimationClip))
			{
				return new AnimationClip { name = words[0], length = Number(words[1]) };
			}
			if (type == typeof(GameObject))
			{
				return root.transform.Find(text).gameObject;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				return root.transform.Find(text).GetComponent(type);
			}
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		private static float Number(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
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
