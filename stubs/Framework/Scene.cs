// Stand-in for the maker's framework scene manager: scenes, popups, overlays, transitions, input lock, back key.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Scene
{
	/// <summary>A screen transition: covers the screen, then uncovers it, each over the given time.</summary>
	public abstract class Transition
	{
		public abstract IEnumerator CoTransitionOut(float time);
		public abstract IEnumerator CoTransitionIn(float time);
	}

	class Entry
	{
		public string name;
		public GameObject go;
		public Component handler;
		public object param;
		public Action<object> callback;
	}

	public static string TransitionName = "Custom";
	public static float SceneChangeTime = 1.0f;
	static bool locked, changing, escapeEvent;
	static Entry scene;
	static List<Entry> popups = new List<Entry>();
	static List<Entry> queue = new List<Entry>();
	static List<Entry> overlays = new List<Entry>();

	internal static void ResetStandIn()
	{
		TransitionName = "Custom"; SceneChangeTime = 1.0f;
		locked = changing = escapeEvent = false;
		scene = null; popups.Clear(); queue.Clear(); overlays.Clear();
	}

	public static bool EnableAndroidEscapeEvent
	{
		get { return escapeEvent; }
		set { escapeEvent = value; if (value) TaskManager.Ensure(); }
	}

	// One flag, not a counter: any Unlock releases every Lock.
	public static bool IsLocked { get { return locked; } }
	public static void Lock(string name = null) { locked = true; }
	public static void Unlock() { locked = false; }

	public static GameObject CurrentScene() { return scene != null ? scene.go : null; }
	public static GameObject CurrentPopup() { return popups.Count > 0 ? popups[popups.Count - 1].go : null; }
	public static bool IsPopupOpen() { return popups.Count > 0; }
	public static bool IsPopupOpen(string name) { return popups.Exists(e => e.name == name); }

	/// <summary>Leaves the current scene and enters the named one halfway through SceneChangeTime.</summary>
	public static void ChangeTo(string name, object param = null)
	{
		if (changing) { Debug.LogWarning("Scene.ChangeTo(" + name + ") ignored: a scene change is running"); return; }
		Debug.Log("Scene.ChangeTo " + name);
		if (SceneChangeTime <= 0f) { Swap(name, param); ProcessQueue(); return; }
		changing = true;
		Lock();
		TaskManager.StartCoroutine(CoChange(name, param, SceneChangeTime, MakeTransition(TransitionName)));
	}

	static IEnumerator CoChange(string name, object param, float time, Transition tr)
	{
		float half = time / 2f;
		if (tr != null) yield return TaskManager.StartCoroutine(tr.CoTransitionOut(half));
		else yield return new WaitForSeconds(half);
		try { Swap(name, param); }
		catch { changing = false; Unlock(); throw; }
		if (tr != null) yield return TaskManager.StartCoroutine(tr.CoTransitionIn(half));
		else yield return new WaitForSeconds(half);
		changing = false;
		Unlock();
		ProcessQueue();
	}

	static Transition MakeTransition(string name)
	{
		Type t = FindType(name + "Transition", typeof(Transition));
		return t != null && !t.IsAbstract ? (Transition)Activator.CreateInstance(t) : null;
	}

	static void Swap(string name, object param)
	{
		if (scene != null)
		{
			Entry old = scene;
			scene = null;
			IGameScene h = old.handler as IGameScene;
			if (h != null && old.go != null) h.OnLeaveScene();
			Remove(old);
		}
		scene = Make(name, param, null);
		IGameScene s = scene.handler as IGameScene;
		if (s != null) { s.DoDataExchange(); s.OnEnterScene(param); }
	}

	public static void ShowPopup(string name, object param = null, Action<object> callback = null)
	{
		Open(Make(name, param, callback));
	}

	/// <summary>Opens the popup when no popup is open (and no scene change runs), else after the ones before it.</summary>
	public static void QueuePopup(string name, object param = null, Action<object> callback = null)
	{
		Debug.Log("Scene.QueuePopup " + name);
		queue.Add(new Entry { name = name, param = param, callback = callback });
		ProcessQueue();
	}

	internal static void ProcessQueue()
	{
		if (changing || popups.Count > 0 || queue.Count == 0) return;
		Entry e = queue[0];
		queue.RemoveAt(0);
		Open(Make(e.name, e.param, e.callback));
	}

	static void Open(Entry e)
	{
		Debug.Log("Scene.ShowPopup " + e.name);
		if (e.handler == null) e.go.AddComponent<BlankPopup>();
		popups.Add(e);
		IPopupWnd p = e.handler as IPopupWnd;
		if (p != null) { p.DoDataExchange(); p.OnEnterPopup(e.param); }
	}

	/// <summary>Closes the top popup of that name and hands result to the callback given when it opened.</summary>
	public static void ClosePopup(string name, object result = null)
	{
		int i = popups.FindLastIndex(x => x.name == name);
		if (i < 0) { Debug.LogWarning("Scene.ClosePopup: " + name + " is not open"); return; }
		Entry e = popups[i];
		popups.RemoveAt(i);
		Debug.Log("Scene.ClosePopup " + name + " -> " + (result == null ? "null" : result.ToString()));
		IPopupWnd p = e.handler as IPopupWnd;
		if (p != null) p.OnLeavePopup();
		Remove(e);
		if (e.callback != null) e.callback(result);
		ProcessQueue();
	}

	public static void ShowOverlay(string name, object param = null)
	{
		Debug.Log("Scene.ShowOverlay " + name);
		Entry e = Make(name, param, null);
		overlays.Add(e);
		IUIOverlay o = e.handler as IUIOverlay;
		if (o != null) { o.DoDataExchange(); o.OnEnterUIOveray(param); }
	}

	public static void CloseOverlay(string name)
	{
		int i = overlays.FindLastIndex(x => x.name == name);
		if (i < 0) { Debug.LogWarning("Scene.CloseOverlay: " + name + " is not open"); return; }
		Entry e = overlays[i];
		overlays.RemoveAt(i);
		IUIOverlay o = e.handler as IUIOverlay;
		if (o != null) o.OnLeaveUIOveray();
		Remove(e);
	}

	/// <summary>The nearest scene, popup or overlay root above obj (itself included), else its top parent.</summary>
	public static GameObject FindSceneRoot(GameObject obj)
	{
		for (Transform t = obj.transform; t != null; t = t.parent)
			if (IsRoot(t.gameObject)) return t.gameObject;
		return obj.transform.root.gameObject;
	}

	static bool IsRoot(GameObject go)
	{
		if (scene != null && scene.go == go) return true;
		return popups.Exists(e => e.go == go) || overlays.Exists(e => e.go == go);
	}

	/// <summary>Bounds of every active renderer under obj; an empty box at its position when there is none.</summary>
	public static Bounds GetRenderBound(GameObject obj)
	{
		Renderer[] rs = obj.GetComponentsInChildren<Renderer>();
		if (rs.Length == 0) return new Bounds(obj.transform.position, Vector3.zero);
		Bounds b = rs[0].bounds;
		for (int i = 1; i < rs.Length; i++) b.Encapsulate(rs[i].bounds);
		return b;
	}

	/// <summary>The back key: OnEscape to the top popup, else to the scene; ignored while locked.</summary>
	internal static void Escape()
	{
		if (locked || changing) return;
		GameObject target = popups.Count > 0 ? CurrentPopup() : CurrentScene();
		if (target == null) return;
		Debug.Log("Scene: back key -> " + target.name);
		target.SendMessage("OnEscape", SendMessageOptions.DontRequireReceiver);
	}

	// The root named `name` carrying the component named name + "Handler" (a blank root when none exists).
	static Entry Make(string name, object param, Action<object> callback)
	{
		Entry e = new Entry { name = name, param = param, callback = callback };
		Type t = FindType(name + "Handler", typeof(Component));
		e.go = Placeholder.Create(t, name);
		if (t != null) e.handler = e.go.GetComponent(t);
		return e;
	}

	static void Remove(Entry e)
	{
		if (e.go == null) return;
		e.go.SetActive(false);
		Object.Destroy(e.go);
	}

	static Type FindType(string name, Type baseType)
	{
		foreach (Type t in typeof(Scene).Assembly.GetTypes())
			if (t.Name == name && baseType.IsAssignableFrom(t)) return t;
		return null;
	}
}

/// <summary>A popup with no handler (a blank prefab): the back key or a press closes it.</summary>
class BlankPopup : MonoBehaviour
{
	void Update() { if (Input.GetMouseButtonDown(0)) OnEscape(); }
	void OnEscape() { Scene.ClosePopup(name, null); }
}
