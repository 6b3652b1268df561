/*
 * A component whose OnEnable and OnDisable handlers are empty.
 */
using UnityEngine;

public class Pegs : MonoBehaviour
{

 
    private void OnEnable()
    {
    }
    
    private void OnDisable()
    {
    }
}
