/*
 * Spawns the hint particle prefab from Resources at myTransform's position, shifted 100 along z.
 */
using UnityEngine;

public class HintObject : GUIButton
{
    public void PlayHintEffect()
    {
        OnPlayHintEffect();
    }

    private void OnPlayHintEffect()
    {
        Instantiate(Resources.Load("Effects/hint_particle"), myTransform.position + new Vector3(0, 0, 100), Quaternion.identity);
    }
}
