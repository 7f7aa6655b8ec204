using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs an action from an empty transition scene, once the scene that asked for it is unloaded.
/// The transition scene holds one ScenePivot, which runs the pending action on Start.
/// </summary>
public class ScenePivot : MonoBehaviour
{
	public const string sceneName = "ScenePivot";

	private static Action ms_pendingAction;

	public static void ExecuteWithTransitionScene(Action action)
	{
		ms_pendingAction = action;
		SceneManager.LoadScene(sceneName);
	}

	private void Start()
	{
		Action action = ms_pendingAction;
		ms_pendingAction = null;
		if (action != null)
		{
			action();
		}
	}
}
