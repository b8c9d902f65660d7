// Stand-in for the 2D Toolkit camera: it sits on an orthographic Camera and reports the world extents of the screen.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	// The screen in world units about the camera: 2 x orthographicSize high, as wide as the screen's aspect.
	public Rect ScreenExtents
	{
		get
		{
			Camera c = GetComponent<Camera>();
			float h = 2f * (c != null ? c.orthographicSize : 12.8f);
			float w = h * Screen.width / Screen.height;
			return new Rect(-w / 2f, -h / 2f, w, h);
		}
	}
}
