/*
 * HUD for the engine minigame. It hides the shared bottom section while active and restores its
 * scale when disabled. It shows only the phone or the tablet variant, forwards hints to the scene
 * object and replaces clicked engine pieces with a magnifier.
 */
using UnityEngine;

public class EngineMiniGameHUD : MiniGameHUD
{
    sub_engine_minigame scene;

    public GameObject magnifierPrefab;

    public GameObject phoneHUD;
    public GameObject tabletHUD;

    public void OnSceneLoaded()
    {
        // Looked up once here; OnHintUsed calls into it, so this must run before a hint is used.
        scene = FindObjectOfType(typeof(sub_engine_minigame)) as sub_engine_minigame;

        HUD.Instance.bottomSectionAnimator.transform.localScale = Vector3.zero;

        if (Bootloader.Instance.IsTablet())
            phoneHUD.SetActiveRecursively(false);
        else
            tabletHUD.SetActiveRecursively(false);
    }

    public override void OnLoaded()
    {
    }

    void OnDisable()
    {
        if (HUD.Instance.bottomSectionAnimator != null)
        {
            HUD.Instance.bottomSectionAnimator.transform.localScale = Vector3.one;
        }
    }
    
    protected override bool OnHintUsed()
    {
        scene.UseHint();
        return true;
    }

    public void OnGUIButtonPressed(GUIButton b)
    {
        if (b.GetComponent<EnginePiece>())
        {
            GameObject obj = Instantiate(magnifierPrefab) as GameObject;
            EnginePieceMagnifier magnifier = obj.GetComponent<EnginePieceMagnifier>();
            magnifier.Init(b.gameObject);
            magnifier.SetOverColor(Color.yellow);
            // The pressed button is destroyed once the magnifier has been initialized from it.
            Destroy(b.gameObject);
        }
    }
}
