/*
 * Derives pieceName by deleting every in_ and dyn_ from the object name, so in_belt and dyn_belt
 * both become belt.
 */
using UnityEngine;

public class EnginePiece : MonoBehaviour
{
    [HideInInspector]
    public string pieceName;
    [HideInInspector]
    public bool locked;

    private void Awake()
    {
        pieceName = name.Replace("in_", string.Empty);
        pieceName = pieceName.Replace("dyn_", string.Empty);
    }
}
