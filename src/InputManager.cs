using System;
using UnityEngine;

/// <summary>
/// Behaviour of the "play" scene that turns the pointer (mouse button 0 or touch 0) into static
/// events each frame: down when pressed, drag every frame while held, up when released; each
/// passes the screen position.
/// </summary>
public class InputManager : MonoBehaviour
{
	public static event Action<Vector3> onMouseDown;
	public static event Action<Vector3> onMouseDrag;
	public static event Action<Vector3> onMouseUp;

	void Update()
	{
		Vector3 position = Input.mousePosition;

		if (Input.GetMouseButtonDown(0))
		{
			if (onMouseDown != null) onMouseDown(position);
		}
		else if (Input.GetMouseButton(0))
		{
			if (onMouseDrag != null) onMouseDrag(position);
		}

		if (Input.GetMouseButtonUp(0))
		{
			if (onMouseUp != null) onMouseUp(position);
		}
	}
}
