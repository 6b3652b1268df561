/*
 * After a match-pairs round, lets the player open the closed letter, reveals a four-digit exit
 * code, then spins the letter and loads house_MadLab. The code is generated once and stored in the
 * chapter SceneState under EXIT_TUBE_CODE, so later visits show the same digits. The closedLetter
 * is forced as the hint object when one pair item is left and when the round ends.
 */
using UnityEngine;
using System.Collections;

public class house_Desk : MonoBehaviour {
    public HintObject closedLetter;
    public GameObject letter;
    public TextMesh code;
    public GameObject orangeShadow;
    public GameObject orange;
    public AudioClip openLetterSound;

    /// <summary>
    /// Clicks are ignored until MatchPairFinished sets this.
    /// </summary>
    private bool done;
    private SceneState chapterSceneState;
    private void MatchPairFinished() {
        done = true;
        MatchPairsScene.Instance.matchPairHUD.OnSetMessage("Collect The LETTER TO DELIA'S FATHER");
        HUD.Instance.SetForceHintObject(closedLetter);
    }
    private void OnGUIButtonClicked(GUIButton b) {
        if(!done) { return; }
        if(b.gameObject == closedLetter.gameObject) {
            if(chapterSceneState.activeObjects.ContainsKey("EXIT_TUBE_CODE")) {
                code.text = chapterSceneState.activeObjects["EXIT_TUBE_CODE"];
            } else {
                // Builds four distinct digits, excluding 1 and 7, re-rolling each until valid.
                // Eight digits qualify, so every position can finish. Example: rolls 3, then 3
                // (rejected), 0, 9, 5 give "3095", because += on a string appends each int's
                // decimal digit.
                bool invalidCode = true;
                string newcode = string.Empty;
                int[] numbers = new int[4];
                for (int i=0; i<4; i++) {
                    invalidCode = true;
                    while(invalidCode){
                        invalidCode = false;
                        numbers[i] = Random.Range(0,10);
                        for (int j = 0; j < i; j++) {
                            if(numbers[j] == numbers[i]) {invalidCode = true;}
                        }
                        if(numbers[i] == 1 || numbers[i] == 7) { invalidCode = true; }
                    }
                    if(numbers[i] == 7 || numbers[i] == 1) {
                        Debug.LogError("BAD NUMBER: " + numbers[i]);
                    }
                    newcode += numbers[i];
                }
                code.text = newcode;
                chapterSceneState.AddObject("EXIT_TUBE_CODE", newcode);
            }
            letter.SetActiveRecursively(true);
            AudioSource.PlayClipAtPoint(openLetterSound,Vector3.zero);
            HUD.Instance.SetForceHintObject(null);
        }
        // Clicking the opened letter starts the spin that ends the scene.
        if(b.name.StartsWith("open_letter")) {
            StartCoroutine("SpinLetter");
        }
    }

    private void OnSceneLoaded() {
        letter.SetActiveRecursively(false);
        chapterSceneState = Chapter3.GetChapterSceneState();
    }

    /// <summary>
    /// Waits for the letter clip, unlocks the log entries, sends OnCompleteScene and loads the lab.
    /// </summary>
    private IEnumerator SpinLetter() {
        letter.animation.Play();
        yield return new WaitForSeconds(letter.animation.clip.length);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Character, 4);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 52);
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 54);
        this.SendMessage("OnCompleteScene");
        SceneManager.Instance.OnLoadScene(Scene.house_MadLab, false, true, true, Vignette.None, false, false);
    }
    /// <summary>
    /// Destroys the orange's shadow once the orange itself starts flying to the collection area.
    /// </summary>
    private void OnMatchPairItemFlyStarted(object obj) {
        if(MatchPairsScene.Instance.DoesMatchPairHaveOneItemRemaining()) {
            HUD.Instance.SetForceHintObject(closedLetter);
        }
        if(orange == null || orangeShadow == null) { return; }
        SceneObject so = (SceneObject)obj;
        if(so.name == orange.name) {
            Destroy(orangeShadow);
        }
    }
}
