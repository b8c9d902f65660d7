namespace GooglePlayGames.BasicApi
{
	// The various gravity values are used when showing the Achievements or Leaderboards UI. On
	// platforms that don't have popups (Android pre-marshmallow M), this setting has no effect.
	public enum Gravity
	{
		// Align the object to the top edge of its container.
		TOP = 48,
		// Align the object to the bottom edge of its container.
		BOTTOM = 80,
		// Align the object to the left edge of its container.
		LEFT = 3,
		// Align the object to the right edge of its container.
		RIGHT = 5,

		// Android-only additional gravity constants

		// Put the object in the center of its container horizontally, but not vertically.
		CENTER_HORIZONTAL = 1 // Android.View.Gravity.CenterHorizontal
	}
}
