/*
 * Holds the player's item names as a public list that StateManager serializes with LitJson. All
 * four methods, including the HasItem lookup, persist the whole game state at once through
 * StateManager.Save.
 */
using System.Collections.Generic;

public class InventoryState {

  public List<string> items = new List<string>(); 

  public InventoryState() {}

  public void AddItem(string item) {
    items.Add(item);
    StateManager.Instance.Save();
  }

  public bool RemoveItem(string item) {
    // List.Remove drops only the first matching entry, so an item added twice needs two removals.
    bool result = items.Remove(item);
    StateManager.Instance.Save();
    return result;
  }

  public void RemoveAllItems() {
    items = new List<string>();
    StateManager.Instance.Save();
  }

  public bool HasItem(string item) {
    bool result = items.Contains(item);
    StateManager.Instance.Save();
    return result;
  }
}
