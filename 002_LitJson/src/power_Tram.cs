/*
 * On fade-in, unlocks a log entry and points the nest button at the nest game once the bird has
 * been lured, otherwise at the bird scene.
 */
using UnityEngine;

public class power_Tram : SceneRoot 
{
    public SceneChangeButton toNest;    
    public override void OnSceneFadeInComplete()
    {
        base.OnSceneFadeInComplete();
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 101);
        
        if(Chapter5.GetChapterSceneState().hasKey("BIRD_LURED"))
        {
            toNest.scene = Scene.city_NestGame;
        }
        else
        {
            toNest.scene = Scene.city_NestBird;
        }
    }    
}
