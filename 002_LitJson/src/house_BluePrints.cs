/// <summary>
/// Unlocks log book entry 53 after the base vignette load runs.
/// </summary>
public class house_BluePrints : VignetteRoot
{
	protected override void OnVignetteLoaded(SceneRoot curRoot)
	{
		base.OnVignetteLoaded(curRoot);
		
		PersistentLogBook.Instance.Unlock(PersistentLogBook.Tab.Entry, 53);	
	}
}
