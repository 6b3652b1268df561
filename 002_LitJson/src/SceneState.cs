/*
 * Stores one scene's saved values as a flat string-to-string map, which StateManager serializes
 * with LitJson inside a dictionary of scene states. Typed helpers store lists as colon-joined
 * strings and read ints, floats, enums and lists back. Most readers return defaults when a key is
 * missing. AddObject and the list writers save all game state immediately, while AddObjectNoSave
 * lets callers batch writes and call Save once. The overloads taking a key list use the first key
 * that is present.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneState {

  public Dictionary<string, string> activeObjects = new Dictionary<string, string>();

  public SceneState() {}

  public void AddObjectNoSave(string key, string value){
    // The indexer overwrites any existing value for the key instead of throwing on duplicates.
    activeObjects[key] = value;
  }

  public void Save() {
    StateManager.Instance.Save();
  }

  public void AddObject(string key, string value){
    AddObjectNoSave(key, value);
    Save();
  }
    
  public void AddIntList(string key, List<int> values) {
    string intValues = string.Empty;
    foreach(int i in values) {
      // Example: [3, 7] builds ":3:7", and Substring(1) below stores "3:7"; an empty list stores
      // an empty string.
      intValues += ":" + i.ToString();
    }
    if (intValues.Length > 0) {
      AddObject(key, intValues.Substring(1));
    } else {
      AddObject(key, string.Empty);
    }
  }

  public void AddObjectNameList<T>(string key, List<T> oList) where T : MonoBehaviour {
    string names = string.Empty;
    foreach(T o in oList) {
      names += ":" + o.name;
    }
    if (names.Length > 0) {
      AddObject(key, names.Substring(1));
    } else {
      AddObject(key, string.Empty);
    }
  }
    
  public void AddEnumList<T>(string key, List<T> oList) {
    string enums = string.Empty;
    foreach(T o in oList) {
      enums += ":" + o.ToString();
    }
    // Unlike the int and name lists, an empty list writes nothing, so any earlier value for the
    // key stays.
    if (enums.Length > 0) {
      AddObject(key, enums.Substring(1));
    }
  }

  public bool hasKey(List<string> keys) {
    foreach(string key in keys) {
      if (this.hasKey(key)) {
        return true;
      }
    }
    return false;
  }

  public bool hasKey(string key) {
    return activeObjects.ContainsKey(key);
  }

  public string getValue(List<string> keys) {
    foreach(string key in keys) {
      if (this.hasKey(key)) {
        return this.getValue(key);
      }
    }
    return null;
  }

  public string getValue(string key) {
    // A missing key yields an empty string, not null; only the key-list overload returns null when
    // no key matches.
    return this.activeObjects.ContainsKey(key) ? this.activeObjects[key] : string.Empty;
  }

  public int getValueAsInt(string key, int defaultValue) {
    if (!this.hasKey(key)) {
        return defaultValue;
    }
    int number = defaultValue;
    // On a parse failure TryParse sets number to 0, so an unparsable stored value logs an error
    // and returns 0.
    if (! int.TryParse(this.getValue(key), out number)) {
        Debug.LogError("value from " + key + " is not an int!");
    }
    return number;
  }

  public float getValueAsFloat(string key, float defaultValue = 0) {
      if (!this.hasKey(key)) {
          return defaultValue;
      }
      float number = defaultValue;
      if (!float.TryParse(this.getValue(key), out number)) {
          Debug.LogError("value from " + key + " is not a float!");
      }
      return number;
  }

  public int getValueAsInt(string key) {
    // -1 is returned when the key is absent; an unparsable value still returns 0 as above.
    return getValueAsInt(key, -1);
  }
    
  public T getValueAsEnum<T>(List<string> keys) {
    foreach(string key in keys) {
      if (this.hasKey(key)) {
        return this.getValueAsEnum<T>(key);
      }
    }
    return default(T);
  }

  public T getValueAsEnum<T>(string key) {
    if (!this.hasKey(key)) {
        return default(T);
    }
    try {
      // The stored text must be a member name of T (or a number Enum.Parse accepts); otherwise the
      // error is logged and the exception is rethrown to the caller.
      return (T)System.Enum.Parse(typeof(T), this.getValue(key));
    } catch(System.ArgumentException e) {
        Debug.LogError("The value: " + this.getValue(key) + " wasn't found in the enum " + typeof(T));
        throw e;
    }
  }
    
  public List<T> getValueAsEnumList<T>(string key, int expectedNumber = 0) {
    List<T> types = new List<T>(expectedNumber);
    if (!hasKey(key)) {
        // When the key is absent, the list is padded with expectedNumber default values so callers
        // can index it directly.
        for (int x = 0; x < expectedNumber; x++) {
                types.Add(default(T));
        }
        return types;
    }
    string enumsCombined = this.getValue(key);
    string[] enums = enumsCombined.Split(':');
    foreach(string s in enums) {
        // Each colon-separated part must parse as a member of T, or Enum.Parse throws.
        types.Add((T)System.Enum.Parse(typeof(T), s));
    }
    return types;
  }
  
  public List<int> getValueAsIntList(string key, int expectedNumber = 0) {
    List<int> values = new List<int>(expectedNumber);
    if (!hasKey(key)) {
        for (int x = 0; x < expectedNumber; x++) {
            values.Add(0);
        }
        return values;
    }
    string valuesCombined = this.getValue(key);
    // An empty stored value, as written by AddIntList for an empty list, yields an empty list
    // rather than expectedNumber zeros. Example: "3:7" yields [3, 7].
    if (valuesCombined.Length == 0) {
        return values;
    }
    string[] ints = valuesCombined.Split(':');
    foreach(string s in ints) {
        values.Add(int.Parse(s));
    }
    return values;
  }

  public bool removeValue(List<string> keys) {
    bool removed = false;
    foreach(string key in keys) {
      if (removeValue(key)) {
        removed = true;
      }
    }
    // Saves once after all removals; the single-key overload below only edits memory and does not
    // save.
    StateManager.Instance.Save();
    return removed;
  }
  
  public bool removeValue(string key) {
    return this.activeObjects.Remove(key);
  }
}
