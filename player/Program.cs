// The start: a short host that does the engine's part. It loads the first engine scene, steps frames on
// the simulated clock and reads one command a line from standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Drives the game from text commands. Main boots the host, runs three simulated seconds, prints
/// what is on screen, then executes standard-input lines until the input ends or a quit is
/// requested. Each line is split into words and dispatched on its first word. Targets are found
/// among the live MonoBehaviours, by type name (the last match wins) or else by GameObject name.
/// Their fields and methods, inherited and private ones included, are reached by reflection, and
/// Convert turns the text arguments into the parameter types. Host.Step(5) runs after every command
/// so the game has frames to react before the next line.
/// </summary>
public static class Program
{
	/// <summary>
	/// DeclaredOnly is added per level in Field and Method, so each base type is searched on its
	/// own.
	/// </summary>
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	static void Main()
	{
		Host.Boot();
		Host.Run(3f);
		Look();
		string line;
		// Ends on end of input, where ReadLine gives null, or once a quit has been requested.
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
			Execute(line);
	}

	/// <summary>Runs one command line, then a few frames so the game reacts.</summary>
	public static void Execute(string line)
	{
		// Runs of spaces count as one, so an argument can never contain a space.
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # are neither echoed nor followed by frames.
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		Console.WriteLine("> " + line.Trim());
		// A missing word throws IndexOutOfRangeException, and a bad number throws FormatException;
		// both are printed here. Reflection wraps a game exception in TargetInvocationException,
		// so the inner message is the one shown.
		try { Command(w); }
		catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
		Host.Step(5);
	}

	static void Command(string[] w)
	{
		switch (w[0])
		{
		case "call": Call(w[1], w[2], w.Skip(3).ToArray()); break;
		case "set":
			Component c = Handler(w[1]);
			FieldInfo f = c == null ? null : Field(c.GetType(), w[2]);
			if (f == null) { Console.WriteLine("no field " + w[1] + "." + w[2]); break; }
			// The fourth word is converted to the field's type, so "set Shop coins 30" stores the
			// int 30 in an int field.
			f.SetValue(c, Convert(w[3], f.FieldType));
			break;
		case "down": Pointer(w, true); break;
		// Same as down: the pointer stays held and only moves to the new position.
		case "drag": Pointer(w, true); break;
		case "up": Pointer(w, false); break;
		case "key":
			// Whatever word follows, this always presses Escape, holds it for one step and
			// releases it.
			Input.SetKey(KeyCode.Escape, true); Host.Step(); Input.SetKey(KeyCode.Escape, false);
			break;
		// The invariant culture makes "0.5" parse the same under every locale.
		case "wait": Host.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
		case "look": if (w.Length > 1) LookAt(w[1]); else Look(); break;
		case "pause": Host.Pause(true); break;
		case "resume": Host.Pause(false); break;
		case "quit": Application.Quit(); break;
		default: Console.WriteLine("unknown command: " + w[0]); break;
		}
	}

	static void Pointer(string[] w, bool held)
	{
		// The x and y words are screen coordinates. The optional fourth word is an int and
		// defaults to 0.
		Input.SetPointer(new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture), 0f), held, w.Length > 3 ? int.Parse(w[3]) : 0);
	}

	static IEnumerable<MonoBehaviour> Behaviours()
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>();
	}

	/// <summary>The handler of that type name, the top-most (last opened) when there are several.</summary>
	static Component Handler(string name)
	{
		return Behaviours().LastOrDefault(b => b.GetType().Name == name);
	}

	static FieldInfo Field(System.Type t, string name)
	{
		// GetField without DeclaredOnly skips private fields of base classes, so the walk climbs
		// one type at a time and the nearest declaration wins.
		for (; t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
			if (f != null) return f;
		}
		return null;
	}

	static MethodInfo Method(System.Type t, string name, int count)
	{
		for (; t != null; t = t.BaseType)
		{
			// Keeps methods with at most max(1, count) parameters and picks the one whose count is
			// closest. With no arguments a one-parameter OnClick(tk2dUIItem) still qualifies. With
			// two arguments and overloads of 1 and 2 parameters, the 2-parameter one wins.
			MethodInfo m = t.GetMethods(All | BindingFlags.DeclaredOnly).Where(x => x.Name == name && x.GetParameters().Length <= Math.Max(1, count))
				.OrderBy(x => Math.Abs(x.GetParameters().Length - count)).FirstOrDefault();
			if (m != null) return m;
		}
		return null;
	}

	static void Call(string target, string method, string[] arg)
	{
		Component handler = Handler(target);
		List<Component> targets = new List<Component>();
		if (handler != null) targets.Add(handler);
		else
		{
			// The fallback looks only at objects that carry a MonoBehaviour. Every behaviour on
			// the named object is tried, so each one that has the method is called.
			GameObject go = Behaviours().Select(b => b.gameObject).LastOrDefault(g => g.name == target);
			if (go == null) { Console.WriteLine("no handler or object " + target); return; }
			targets.AddRange(go.GetComponents<MonoBehaviour>());
		}
		bool called = false;
		foreach (Component c in targets)
		{
			MethodInfo m = Method(c.GetType(), method, arg.Length);
			if (m == null) continue;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				// Missing arguments are passed on as null, which Convert turns into the default
				// value.
				string a = i < arg.Length ? arg[i] : null;
				// For a tk2dUIItem parameter the argument names a child anywhere under the
				// handler; otherwise the handler's own object is used. An item is added when none
				// exists, so the method always receives one.
				if (ps[i].ParameterType == typeof(tk2dUIItem))
				{
					GameObject owner = c.gameObject;
					Transform child = a == null ? null : FindChild(c.transform, a);
					if (child != null) owner = child.gameObject;
					args[i] = owner.GetComponent<tk2dUIItem>() ?? owner.AddComponent<tk2dUIItem>();
				}
				else args[i] = Convert(a, ps[i].ParameterType);
			}
			m.Invoke(c, args);
			called = true;
		}
		if (!called) Console.WriteLine("no method " + method + " on " + target);
	}

	static Transform FindChild(Transform t, string name)
	{
		// Depth-first: a child is checked before its own subtree, and the first match in that
		// order wins.
		foreach (Transform c in t)
		{
			if (c.name == name) return c;
			Transform r = FindChild(c, name);
			if (r != null) return r;
		}
		return null;
	}

	static object Convert(string s, System.Type t)
	{
		// A missing argument gives 0 or false for value types and null for references.
		if (s == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
		// Enum names match case-insensitively, and numeric strings are accepted too.
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (t == typeof(object))
		{
			int i;
			// For an object parameter, "7" becomes the int 7, while any other text stays a string.
			return int.TryParse(s, out i) ? (object)i : s;
		}
		// Invariant culture: "1.5" reads as a number and "true" as a bool. Text that does not fit
		// throws, and Execute prints the error.
		return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	/// <summary>The open scene, the popups and the texts they show.</summary>
	static void Look()
	{
		foreach (MonoBehaviour b in Behaviours().Where(b => b is IGameScene || b is IPopupWnd || b is IUIOverlay))
		{
			// The label comes from the first interface that matches, checked in the order scene,
			// popup, overlay.
			Console.WriteLine((b is IGameScene ? "scene " : b is IPopupWnd ? "popup " : "overlay ") + b.gameObject.name);
			// Passing false leaves out inactive children, and texts that are empty are skipped.
			foreach (tk2dTextMesh t in b.GetComponentsInChildren<tk2dTextMesh>(false))
				if (!string.IsNullOrEmpty(t.text)) Console.WriteLine("  " + t.gameObject.name + ": " + t.text);
			foreach (TextMesh t in b.GetComponentsInChildren<TextMesh>(false))
				if (!string.IsNullOrEmpty(t.text)) Console.WriteLine("  " + t.gameObject.name + ": " + t.text);
		}
	}

	/// <summary>Screen positions of the active objects with that name.</summary>
	static void LookAt(string name)
	{
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.name == name))
		{
			// Needs Camera.main. The rounded x and y printed below can be fed straight to down and
			// up.
			Vector3 p = Camera.main.WorldToScreenPoint(t.position);
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1:0} {2:0}", t.name, p.x, p.y));
		}
	}
}
