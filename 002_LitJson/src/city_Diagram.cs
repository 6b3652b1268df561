/// <summary>
/// Unlocks log book entry 98 once the vignette finishes loading, after the base class setup has
/// run.
/// </summary>
public class city_Diagram : VignetteRoot
{
    protected override void OnVignetteLoaded(SceneRoot curRoot)
    {
        base.OnVignetteLoaded(curRoot);

		//Log entry unlock.
		PersistentLogBook.Instance.Unlock( PersistentLogBook.Tab.Entry, 98 );
    }  
}
