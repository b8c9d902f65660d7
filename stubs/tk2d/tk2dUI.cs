// Stand-in for the 2D Toolkit UI parts: tk2dUIItem (a button), tk2dUIScrollableArea, tk2dUITweenItem, tk2dProgress.
using System;
using UnityEngine;

// Nothing presses it here: the host sends a button's message to its handler.
public class tk2dUIItem : MonoBehaviour
{
	public event Action<tk2dUIItem> OnDownUIItem, OnUpUIItem;
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	[SerializeField] float value, contentLength, visibleAreaLength;

	// The scroll position, 0 (start) to 1 (end).
	public float Value { get { return value; } set { this.value = Mathf.Clamp01(value); } }
	public float ContentLength { get { return contentLength; } set { contentLength = value; } }
	public float VisibleAreaLength { get { return visibleAreaLength; } set { visibleAreaLength = value; } }
}

public class tk2dUITweenItem : MonoBehaviour { }

public class tk2dProgress : MonoBehaviour
{
	[SerializeField] float percent;
	// 0 to 100.
	public float Percent { get { return percent; } set { percent = Mathf.Clamp(value, 0f, 100f); } }
}
