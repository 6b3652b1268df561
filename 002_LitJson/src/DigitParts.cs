/*
 * Holds an inspector-set array of flags for its object, hides its own mesh on Awake and reports
 * its object name.
 */
using UnityEngine;

public class DigitParts : MonoBehaviour
{
    public bool[] digitParts;
    
    public bool[] GetDigitParts()
    {
        return digitParts;
    }
    
    void Awake()
    {
        MeshRenderer mR = transform.GetComponent<MeshRenderer>();
        mR.enabled = false;
    }
    
    public string GameObjectName()
    {
        return this.gameObject.name;
    }
    
}
