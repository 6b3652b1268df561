/*
 * Holds chapter 4 progress key names, fetches the "CHAPTER4" scene state from the state manager,
 * and routes chapter messages, unlocking a logbook objective when one particular item reaches the
 * inventory.
 */
using UnityEngine;

public class Chapter4
{
    //keys
    public const string BEDROOM_PAINTING_UNLOCKED = "BEDROOM_PAINTING_UNLOCKED";
    public const string TALKED_TO_PHOEBE = "TALKED_TO_PHOEBE";
    public const string UNLOCKED_TOMB = "UNLOCKED_TOMB";

    #region State Management
    public static SceneState GetChapterSceneState()
    {
        return StateManager.Instance.GetScene("CHAPTER4");
    }
    #endregion

    #region Message Handling
    /// <summary>
    /// Only AddedToInventory is handled, and its param must be the item name string because it is
    /// cast directly; every other message is ignored.
    /// </summary>
    public static void SendMessage(Chapter.Message message, object param)
    {
        switch (message)
        {
            case Chapter.Message.AddedToInventory:
                {
                    OnAddedToInventory((string)param);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    private static void OnAddedToInventory(string name)
    {
        if (name == "in_jetpack_all")
        {
            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Objectives, 28);
        }
    }
    #endregion
}
