// Stand-in for the 2D Toolkit UI parts: tk2dUIItem (a button raising down/up/click), tk2dUIScrollableArea, tk2dUITweenItem, tk2dProgress.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown, OnUp, OnClick, OnRelease;
	public event Action<tk2dUIItem> OnDownUIItem, OnUpUIItem, OnClickUIItem, OnReleaseUIItem;

	public bool IsPressed { get; private set; }

	// The presses a touch would make: down, then up (over the item: a click as well), then release.
	public void SimulateDown()
	{
		if (IsPressed) return;
		IsPressed = true;
		if (OnDown != null) OnDown();
		if (OnDownUIItem != null) OnDownUIItem(this);
	}

	public void SimulateUp(bool overItem)
	{
		if (!IsPressed) return;
		IsPressed = false;
		if (OnUp != null) OnUp();
		if (OnUpUIItem != null) OnUpUIItem(this);
		if (overItem)
		{
			if (OnClick != null) OnClick();
			if (OnClickUIItem != null) OnClickUIItem(this);
		}
		if (OnRelease != null) OnRelease();
		if (OnReleaseUIItem != null) OnReleaseUIItem(this);
	}

	public void SimulateClick() { SimulateDown(); SimulateUp(true); }

	void OnDisable() { if (IsPressed) SimulateUp(false); }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	[SerializeField] float value, contentLength, visibleAreaLength;

	// The scroll position, 0 (start) to 1 (end).
	public float Value { get { return value; } set { this.value = Mathf.Clamp01(value); } }
	public float ContentLength { get { return contentLength; } set { contentLength = value; } }
	public float VisibleAreaLength { get { return visibleAreaLength; } set { visibleAreaLength = value; } }
}

// Scales its object down while its item is pressed and back on release.
[RequireComponent(typeof(tk2dUIItem))]
public class tk2dUITweenItem : MonoBehaviour
{
	public Vector3 onDownScale = new Vector3(0.9f, 0.9f, 0.9f);
	Vector3 upScale;
	bool down;

	void OnEnable()
	{
		tk2dUIItem item = GetComponent<tk2dUIItem>();
		item.OnDown += Down;
		item.OnRelease += Up;
	}

	void OnDisable()
	{
		tk2dUIItem item = GetComponent<tk2dUIItem>();
		if (item == null) return;
		item.OnDown -= Down;
		item.OnRelease -= Up;
		Up();
	}

	void Down()
	{
		if (down) return;
		down = true;
		upScale = transform.localScale;
		transform.localScale = Vector3.Scale(upScale, onDownScale);
	}

	void Up()
	{
		if (!down) return;
		down = false;
		transform.localScale = upScale;
	}
}

public class tk2dProgress : MonoBehaviour
{
	[SerializeField] float percent;
	// 0 to 100.
	public float Percent { get { return percent; } set { percent = Mathf.Clamp(value, 0f, 100f); } }
}
