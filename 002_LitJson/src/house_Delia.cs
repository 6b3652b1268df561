/*
 * Vignette with no behaviour beyond its base class's load handling.
 */
using UnityEngine;

public class house_Delia : VignetteRoot {

    protected override void OnVignetteLoaded(SceneRoot curRoot) {
        base.OnVignetteLoaded(curRoot);
    }
}
