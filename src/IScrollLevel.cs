using UnityEngine;

/// <summary>
/// Scroll page listener that also configures a level object within a page and returns through an
/// out argument whether it is enabled.
/// </summary>
public interface IScrollLevel : IScrollPage
{
	void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable);
}
