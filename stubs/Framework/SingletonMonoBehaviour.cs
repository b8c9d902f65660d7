// Stand-in for the maker's framework SingletonMonoBehaviour<T>: the first live instance is the valid one.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T Instance { get { return SingletonSlots.Get(typeof(T)) as T; } }

	protected virtual void Awake() { SingletonSlots.Claim(typeof(T), this); }

	public bool IsValid() { return SingletonSlots.Get(typeof(T)) == this; }
}

static class SingletonSlots
{
	static Dictionary<Type, MonoBehaviour> slots = new Dictionary<Type, MonoBehaviour>();

	internal static void ResetStandIn() { slots.Clear(); }

	// A destroyed instance reads as null (the engine's == null), so its slot is free again.
	internal static MonoBehaviour Get(Type t)
	{
		MonoBehaviour m;
		return slots.TryGetValue(t, out m) && m != null ? m : null;
	}

	internal static void Claim(Type t, MonoBehaviour m)
	{
		if (Get(t) == null) slots[t] = m;
	}
}
