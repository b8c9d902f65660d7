// Stand-in for the kit's paged scroller: it keeps a page count and index and, on a page change, has the scene root
// (its IScrollPage/IScrollLevel handler) fill the page's level slots. Pages and slots are child objects
// "page<i>" and "page<i>/level<j>"; the number of slots per page comes from the layout file ("pages" section).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class tk2dUIScrollPage : MonoBehaviour
{
	int pageCount = -1, pageIndex;
	readonly List<GameObject> pages = new List<GameObject>();

	// When nothing set it, the count the layout gives ("<Owner>.<field>.pageCount"), else 1.
	public int PageCount
	{
		get
		{
			if (pageCount < 0)
			{
				Type owner; string member;
				pageCount = FindOwner(out owner, out member) ? Math.Max(1, Layout.PageSlots(owner, member + ".pageCount")) : 1;
			}
			return pageCount;
		}
		set
		{
			pageCount = Math.Max(0, value);
			if (pageIndex >= pageCount) pageIndex = Math.Max(0, pageCount - 1);
		}
	}

	public int PageIndex { get { return pageIndex; } }

	public void GoToNextPage() { if (pageIndex + 1 < PageCount) ChangePage(pageIndex + 1, true, 0.5f); }
	public void GoToPrevPage() { if (pageIndex > 0) ChangePage(pageIndex - 1, true, 0.5f); }

	// Shows the page (no animation here: the change is immediate), fills its slots and reports the change.
	public void ChangePage(int index, bool animate, float time)
	{
		int count = PageCount;
		if (count <= 0) return;
		pageIndex = Math.Min(Math.Max(index, 0), count - 1);
		for (int i = 0; i < count; i++) Page(i).SetActive(i == pageIndex);
		for (int i = count; i < pages.Count; i++) if (pages[i] != null) pages[i].SetActive(false);
		GameObject page = Page(pageIndex);

		IScrollPage root = SceneRoot();
		if (root == null) return;
		root.OnUpdatePage(this, page, pageIndex);
		IScrollLevel levels = root as IScrollLevel;
		if (levels != null)
		{
			int slots = SlotCount();
			for (int j = 0; j < slots; j++)
			{
				GameObject slot = Child(page, "level" + j);
				bool enable;
				levels.OnUpdateLevel(this, slot, pageIndex, pageIndex * slots + j, out enable);
				slot.SetActive(enable);
			}
		}
		root.OnChangedPage(this, page, pageIndex);
	}

	GameObject Page(int i)
	{
		while (pages.Count <= i) pages.Add(null);
		if (pages[i] == null) pages[i] = Child(gameObject, "page" + i);
		return pages[i];
	}

	// On a placeholder, Find makes the missing child as a placeholder (so slots get the components asked of them).
	static GameObject Child(GameObject parent, string name)
	{
		Transform t = parent.transform.Find(name);
		if (t != null) return t.gameObject;
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent.transform, false);
		return g;
	}

	// The topmost ancestor carrying an IScrollPage handler.
	IScrollPage SceneRoot()
	{
		IScrollPage found = null;
		for (Transform t = transform; t != null; t = t.parent)
			foreach (MonoBehaviour m in t.GetComponents<MonoBehaviour>())
				if (m is IScrollPage) { found = (IScrollPage)m; break; }
		return found;
	}

	int SlotCount()
	{
		Type owner; string member;
		return FindOwner(out owner, out member) ? Layout.PageSlots(owner, member) : 0;
	}

	// The component (on an ancestor) whose field holds this scroll page names the layout entry.
	bool FindOwner(out Type owner, out string field)
	{
		for (Transform t = transform.parent; t != null; t = t.parent)
			foreach (MonoBehaviour m in t.GetComponents<MonoBehaviour>())
				for (Type ty = m.GetType(); ty != null && ty != typeof(MonoBehaviour); ty = ty.BaseType)
					foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.FieldType == typeof(tk2dUIScrollPage) && ReferenceEquals(f.GetValue(m), this))
						{
							owner = m.GetType(); field = f.Name;
							return true;
						}
		owner = null; field = null;
		return false;
	}
}
