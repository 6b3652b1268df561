/*
 * Inspector field naming the scene the back action returns to.
 */
using UnityEngine;

public class SceneSpecifier : MonoBehaviour {
	
	public Scene sceneToGoBackTo;
}
