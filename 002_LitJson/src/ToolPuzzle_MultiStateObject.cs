using UnityEngine;

/// <summary>
/// An object shown in one of several states, each a GameObject in states; only the current one is
/// active. The current state is kept in the scene's saved state under the object's name, so it is
/// restored on the next visit.
/// </summary>
public class ToolPuzzle_MultiStateObject : MonoBehaviour
{
	private const string STATE_KEY_SUFFIX = "_MULTI_STATE";

	public GameObject[] states;

	private int currentStateIndex;

	void Awake()
	{
		currentStateIndex = GetSceneState().getValueAsInt(name + STATE_KEY_SUFFIX, currentStateIndex);
	}

	/// <summary>
	/// On every activation: switching the scene or a close-up on recursively, as SceneManager does
	/// after a load, switches every state on again.
	/// </summary>
	void OnEnable()
	{
		ShowState();
	}

	public int GetCurrentStateIndex()
	{
		return currentStateIndex;
	}

	public void SetState(int stateIndex)
	{
		if (stateIndex < 0 || stateIndex >= states.Length)
		{
			Debug.LogError("ToolPuzzle_MultiStateObject " + name + " has no state " + stateIndex);
			return;
		}
		currentStateIndex = stateIndex;
		ShowState();
		GetSceneState().AddObject(name + STATE_KEY_SUFFIX, currentStateIndex.ToString());
	}

	private void ShowState()
	{
		for (int i = 0; i < states.Length; i++)
		{
			if (states[i] != null)
			{
				states[i].SetActiveRecursively(i == currentStateIndex);
			}
		}
	}

	private static SceneState GetSceneState()
	{
		return StateManager.Instance.GetScene(SceneManager.Instance.currentScene.ToString());
	}
}
