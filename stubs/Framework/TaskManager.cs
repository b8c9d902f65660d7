// Stand-in for the maker's framework TaskManager: runs coroutines on a hidden host behaviour that also ticks Scene.
using System.Collections;
using UnityEngine;

public static class TaskManager
{
	static FrameworkRunner runner;

	internal static void ResetStandIn() { runner = null; }

	internal static void Ensure()
	{
		if (runner != null) return;
		GameObject go = new GameObject("~Framework");
		Object.DontDestroyOnLoad(go);
		runner = go.AddComponent<FrameworkRunner>();
	}

	public static Coroutine StartCoroutine(IEnumerator routine)
	{
		Ensure();
		return runner.StartCoroutine(routine);
	}
}

/// <summary>Hidden per-frame host: coroutines of TaskManager and Scene, the back key, the popup queue.</summary>
class FrameworkRunner : MonoBehaviour
{
	void Update()
	{
		if (Scene.EnableAndroidEscapeEvent && Input.GetKeyDown(KeyCode.Escape)) Scene.Escape();
		Scene.ProcessQueue();
	}
}
