/*
 * Runs the bulletin board, where the player finds the trunk paper and then the code for the trunk
 * lock. On load it reads or creates the shared "TRUNK_CODE" and shows its digits. When the
 * find-and-seek finishes, the paper and the code become collectible. The paper is collected first
 * and starts the code's flight. When the code lands, the board is marked complete and the game
 * returns to the lounge.
 */
using UnityEngine;
using System.Collections.Generic;

public class sub_bullitinBoard : MonoBehaviour
{
    public const string BULLITIN_BOARD_COMPLETE = "BULLITIN_BOARD_COMPLETE";
    
    public GameObject trunkPaper;
    private GUIButton trunkPaperGUIButton;
    private LogBookItem codeLogBookItem;
    
    public TextMesh trunkCodeTextMesh;
    
    public GameObject codeGameObject;
    public GameObject codeFader;
    
    public AudioClip backgroundMusic;

    private SceneState chapterSceneState;
    
    private List<int> trunkCode = new List<int>(4);
    
    #region SceneLifetime
    private void OnSceneLoaded()
    {
        chapterSceneState = Chapter1.GetChapterSceneState();
        
        // The code generation matches sub_Trunk, so whichever runs first sets the code for both.
        if (chapterSceneState.hasKey("TRUNK_CODE"))
        {
            string getTrunkCode = chapterSceneState.getValue("TRUNK_CODE");
                
            string[] vals = getTrunkCode.Split(':');
            for (int i = 0; i < vals.Length; i++)
            {
                trunkCode.Add(int.Parse(vals[i]));
            }
        }
        else
        {
            string getTrunkString = string.Empty;
            for (int i = 0; i < 4; i++)
            {
                int newVal = Random.Range(1, 10);
                trunkCode.Add(newVal);
                getTrunkString += ":" + newVal;
            }
                
            string trunkCodeString = getTrunkString.Substring(1);
            chapterSceneState.AddObject("TRUNK_CODE", trunkCodeString);
        }
        
        string trunkCodeToString = string.Empty;
        foreach (int code in trunkCode)
        {
            // Digits are shown space-separated, so "3:7:1:9" displays as "3 7 1 9" once
            // Substring(1) removes the leading space.
            trunkCodeToString += " " + code.ToString();
        }

        trunkCodeTextMesh.text = trunkCodeToString.Substring(1);
        codeFader.active = false;
    }

    private void OnSceneFadeInComplete()
    {
        SoundManager.Instance.playMusic(backgroundMusic, true);
        
        // A leftover "in_trunk" item is removed when the scene is entered again.
        if (InventoryManager.Instance.HasItem("in_trunk"))
        {
            InventoryManager.Instance.RemoveItem("in_trunk", true);
        }
    }
    #endregion
    
    private void CollectibleInventoryItemFlyStarted(SceneObject itemClicked)
    {
        if(itemClicked.gameObject == trunkPaper)
        {
            // Clears the forced hint on the paper once it starts flying away.
            HUD.Instance.SetForceHintObject(null);
        }
    }
    
    private void FindAndSeekFinished()
    {
        HUD.Instance.SetSpecialMessage("Collect the TRUNK");
        // The paper and the code only gain colliders here, so they cannot be clicked before the
        // find-and-seek ends.
        trunkPaper.AddComponent<MeshCollider>();
        CollectibleInventoryItem trunk = trunkPaper.AddComponent<CollectibleInventoryItem>();
        HUD.Instance.SetForceHintObject(trunk);
        
        codeGameObject.AddComponent<MeshCollider>();
        codeLogBookItem = codeGameObject.AddComponent<LogBookItem>();
        //Disable the item for now
        codeLogBookItem.disabled = true;
    }

    private void OnFlyFinished(GameObject flyFinishedObject)
    {
        if (flyFinishedObject == trunkPaper) 
        {
            InventoryManager.Instance.RemoveItem("in_trunk", true);
            HUD.Instance.SetSpecialMessage(string.Empty);
            // The code is collected only after the paper arrives, so the two items are picked up
            // in a fixed order.
            codeFader.active = true;
            //Now we can collect the code
            codeLogBookItem.startFly();
        } 
        else if (flyFinishedObject == codeGameObject) 
        {
            // The trunk checks for this key before it accepts a combination, and the lounge checks
            // it to remove the board.
            chapterSceneState.AddObject(BULLITIN_BOARD_COMPLETE, "Y");
            PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 3); // Unlock entry 3 on the Log tab
            AudioSource.PlayClipAtPoint(Resources.Load("Sounds/Effects/puz_victory") as AudioClip, Vector3.zero);
            SendMessage("OnCompleteScene", SendMessageOptions.DontRequireReceiver);
            SceneManager.Instance.OnLoadScene(Scene.sub_Lounge);
        }
    }
}
