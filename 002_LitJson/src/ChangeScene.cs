/*
 * Component whose Start and Update methods are empty.
 */
using UnityEngine;

public class ChangeScene : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
