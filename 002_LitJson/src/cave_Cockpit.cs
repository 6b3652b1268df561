/*
 * Completes the vignette only when the crystal cutter's fly finishes; flies of any other object
 * are ignored.
 */
using UnityEngine;

public class cave_Cockpit : VignetteRoot
{
    public GameObject CrystalCutter;

    public void OnFlyFinished(GameObject flyingObject)
    {
        if (flyingObject == CrystalCutter)
        {
                base.Complete();
        }
    }
}
