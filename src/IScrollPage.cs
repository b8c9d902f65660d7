using UnityEngine;

/// <summary>
/// Callbacks from a tk2d scroll page, with the page index, when a page changes or needs updating.
/// </summary>
public interface IScrollPage
{
	void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
	void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
}
