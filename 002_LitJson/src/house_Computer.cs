/*
 * Shows pages that a lever flips, and saves the current page in SceneState under
 * CURRENT_SLIDE_KEY. On load, the saved slide's flip clip is sampled at time 0 to pose the pages.
 * Each lever pull plays that clip for ANIMATION_LENGTH, moves to the next slide (Four wraps to
 * One) and saves. The lever's collider doubles as a busy flag while a flip runs.
 */
using UnityEngine;
using System.Collections;

public class house_Computer : SceneRoot {
    private const string CURRENT_SLIDE_KEY = "currentSlideKey";
    /// <summary>
    /// A fixed wait, independent of the clips' actual lengths.
    /// </summary>
    private const float ANIMATION_LENGTH = 0.6f;
    
    private enum Slide {
        One,
        Two,
        Three,
        Four,
    }
    
    private Slide currentSlide;
    
    public Animation pages;
    public GUIButton lever;
    /// <summary>
    /// Entry i is the clip that flips away from slide i+1.
    /// </summary>
    private static string[] turnAniamtions = new string[]{"pageFlip1", "pageFlip2", "pageFlip3", "pageFlip4"};
    
    protected override void OnSceneLoaded() {
        base.OnSceneLoaded();
        if(pages == null) {
            Debug.LogError("Missing pages link!");
        }
        if(lever == null) {
            Debug.LogError("Missing lever link!");
        }
        currentSlide = GetCurrentSlideFromFile();
        // Sampling at time 0 poses the pages at the start of the current slide's flip without
        // playing it.
        pages.gameObject.SampleAnimation(pages.GetClip(GetAnimationName(currentSlide)), 0);
    }  
    
    public override void OnSceneFadeInComplete() {
        base.OnSceneFadeInComplete();
        PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 41);
    }
    
    private Slide GetCurrentSlideFromFile() {
        Slide curSlide = Slide.One;
        if(SceneState.hasKey(CURRENT_SLIDE_KEY)) {
            curSlide = SceneState.getValueAsEnum<Slide>(CURRENT_SLIDE_KEY);
        }
        return curSlide;
    }
    
    public void OnGUIButtonClicked(GUIButton button) {
        if(button == lever && CanPullLever()) {
            StartCoroutine(PullLever());
        }
    }
    
    /// <summary>
    /// The collider is off only while PullLever is running, so a second pull cannot overlap.
    /// </summary>
    private bool CanPullLever() {
        return lever.collider.enabled;
    }
    
    private IEnumerator PullLever() {
        lever.collider.enabled = false;
        
        pages.Play(GetAnimationName(currentSlide));
        
        yield return new WaitForSeconds(ANIMATION_LENGTH);
        pages.Stop();
        currentSlide = GetNextSlide(currentSlide);
        
        lever.collider.enabled = true;
        
        Save();
    }
    
    private string GetAnimationName(Slide slide) {
        switch(slide) {
        case Slide.One:
            return turnAniamtions[0];
        case Slide.Two:
            return turnAniamtions[1];
        case Slide.Three:
            return turnAniamtions[2];
        case Slide.Four:
            return turnAniamtions[3];
        default:
            Debug.LogError("No handler for state : slide = " + slide);
            return string.Empty;
        }
    }
    
    private Slide GetNextSlide(Slide slide) {
        switch(slide) {
        case Slide.One:
            return Slide.Two;
        case Slide.Two:
            return Slide.Three;
        case Slide.Three:
            return Slide.Four;
        case Slide.Four:
            return Slide.One;
        default:
            Debug.LogError("No handler for state : slide = " + slide);
            return Slide.One;
        }
    }
    
    private void Save() {
        SceneState.AddObject(CURRENT_SLIDE_KEY, currentSlide.ToString());
    }
}
