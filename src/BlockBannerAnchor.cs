/*
 * Computes world-space Y positions for bottom UI from the main camera's visible area and the
 * banner ad. The first GetBannerPositionY call caches the screen size and the banner's world
 * height plus a fixed 0.6 navigation bar margin, and later calls reuse them. SetBottomPosition
 * places the bottom object there and its mask 2 units higher.
 */
using UnityEngine;

using PriveLio.Store;

public static class BlockBannerAnchor
{
	private const float ANDROID_NAVIGATIONBAR_HEIGHT	=	0.6f;

	static bool isSet = false;

	static Vector2 screenSize = Vector2.zero;
	static float bannerHeightToWorldPointY = 0.0f;
	
	public static float GetBannerPositionY ()
	{
		if (isSet == false) {
			int bannerHeightInPixel							=	AdManagerV3.GetBannerHeightInPixel();
			screenSize										=	GetScreenSize();
			// ScreenToWorldPoint of the banner's pixel row gives a world Y; adding half the screen
			// height converts it to a height measured from the bottom.
			bannerHeightToWorldPointY						=	Camera.main.ScreenToWorldPoint (new Vector3(0, bannerHeightInPixel)).y + screenSize.y / 2;

			bannerHeightToWorldPointY						+=	ANDROID_NAVIGATIONBAR_HEIGHT;

			isSet = true;
		}

		// When UncleBill.IsRich is true, the banner height is left out and only the margin above
		// the bottom edge applies.
		if (UncleBill.IsRich)
		return -Mathf.Abs (screenSize.y) / 2.0f + ANDROID_NAVIGATIONBAR_HEIGHT;

		// if you don't have banner ad, return -Mathf.Abs(screenSize.y) / 2.0f;
		return -Mathf.Abs(screenSize.y) / 2.0f + bannerHeightToWorldPointY;
	}

	/* get screen bounds(in camera viewport) of the main camera.
	 */
	static Vector2 GetScreenSize()
	{


		
		var bottomLeft					=	Camera.main.ViewportToWorldPoint (new Vector3(0, 0, Camera.main.nearClipPlane));
		var topRight					=	Camera.main.ViewportToWorldPoint (new Vector3(1, 1, Camera.main.nearClipPlane));
		float width						=	topRight.x - bottomLeft.x;
		float height					=	topRight.y - bottomLeft.y;


		return new Vector2(width, height);
	}

	public static float GetTopPositionY()
	{
		return Camera.main.ViewportToWorldPoint (new Vector3(1, 1f, Camera.main.nearClipPlane)).y;
	}

	public static float GetWidgetInterval(GameObject topMask, GameObject bottomMask, float originalwidgetInterval)
	{
		Vector3 localTopMask = Scene.CurrentScene().transform.InverseTransformPoint( topMask.transform.position );

		float heightLength = Mathf.Abs (localTopMask.y-2) + Mathf.Abs(bottomMask.transform.localPosition.y);
		int cnt = (int)(heightLength/originalwidgetInterval);

		// Splits the span into cnt+1 equal gaps, each smaller than originalwidgetInterval. For
		// example, span 10 with interval 3 gives cnt 3 and gaps of 2.5.
		return heightLength/(cnt+1);
	}

	public static void SetBottomPosition(GameObject bottomMask, GameObject bottom)
	{
		float positionY =  GetBannerPositionY();

		Vector3 maskPos = bottomMask.transform.localPosition;
		maskPos.y = positionY+2;

		bottomMask.transform.localPosition = maskPos;
		bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, positionY, bottom.transform.localPosition.z);
	}
}
