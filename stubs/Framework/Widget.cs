// Stand-in for the maker's framework widgets: IWidget and Widget.Create (a new placeholder widget).
using UnityEngine;

public interface IWidget : IHandlerBase
{
}

public static class Widget
{
	/// <summary>A new root object named after T carrying T, its fields filled as the widget prefab would hold them.</summary>
	public static T Create<T>() where T : Component
	{
		return Placeholder.Create(typeof(T), typeof(T).Name).GetComponent<T>();
	}
}
