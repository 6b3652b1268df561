// Stand-in for UnityEngine.PlayerPrefs (engine): saved settings, kept in a JSON file so they outlast the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	/// <summary>
	/// The file holds {"key": {"type": "int"|"float"|"string", "value": ...}}. It is read on first use
	/// and written on every change and on Save. A value read as another type than it was set gives the default.
	/// </summary>
	public class PlayerPrefs
	{
		/// <summary>The file; by default $PLAYERPREFS_PATH, else PlayerPrefs.json in the current folder.</summary>
		public static string FilePath = DefaultPath();

		private static Dictionary<string, KeyValuePair<string, object>> values;

		private static string DefaultPath()
		{
			string fromEnv = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
			return string.IsNullOrEmpty(fromEnv) ? Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.json") : fromEnv;
		}

		private static Dictionary<string, KeyValuePair<string, object>> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, KeyValuePair<string, object>>();
					if (File.Exists(FilePath))
					{
						string json = File.ReadAllText(FilePath);
						JsonObject root = string.IsNullOrWhiteSpace(json) ? null : JsonNode.Parse(json) as JsonObject;
						if (root != null)
						{
							foreach (KeyValuePair<string, JsonNode> entry in root)
							{
								string type = (string)entry.Value["type"];
								JsonNode value = entry.Value["value"];
								object read = type == "int" ? (object)(int)value : type == "float" ? (object)(float)value : (string)value;
								values[entry.Key] = new KeyValuePair<string, object>(type, read);
							}
						}
					}
				}
				return values;
			}
		}

		private static T Get<T>(string key, string type, T defaultValue)
		{
			KeyValuePair<string, object> entry;
			return Values.TryGetValue(key, out entry) && entry.Key == type ? (T)entry.Value : defaultValue;
		}

		private static void Set(string key, string type, object value)
		{
			Values[key] = new KeyValuePair<string, object>(type, value);
			Save();
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Get(key, "int", defaultValue);
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			return Get(key, "float", defaultValue);
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static string GetString(string key, string defaultValue)
		{
			return Get(key, "string", defaultValue);
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static void SetInt(string key, int value)
		{
			Set(key, "int", value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, "float", value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, "string", value ?? "");
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
			{
				Save();
			}
		}

		/// <summary>Writes every value to the file.</summary>
		public static void Save()
		{
			JsonObject root = new JsonObject();
			foreach (KeyValuePair<string, KeyValuePair<string, object>> entry in Values)
			{
				JsonNode value = entry.Value.Key == "int" ? JsonValue.Create((int)entry.Value.Value)
					: entry.Value.Key == "float" ? JsonValue.Create((float)entry.Value.Value)
					: (JsonNode)JsonValue.Create((string)entry.Value.Value);
				root[entry.Key] = new JsonObject { ["type"] = entry.Value.Key, ["value"] = value };
			}
			string folder = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(folder);
			File.WriteAllText(FilePath, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
		}

		/// <summary>Drops the values held in memory; the next use reads the file again.</summary>
		internal static void ResetState()
		{
			values = null;
		}
	}
}
