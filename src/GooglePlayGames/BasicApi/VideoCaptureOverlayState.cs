using UnityEngine;
using GooglePlayGames.Native.Cwrapper;
using Types = GooglePlayGames.Native.Cwrapper.Types;
namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// The state of video capture in relation to the capture overlay UI.
	/// </summary>
	public enum VideoCaptureOverlayState
	{
		/// <summary>
		/// Unknown state.
		/// </summary>
		Unknown = -1,

		
		/// <summary>
		/// The overlay UI is visible and can be interacted with by the user.
		/// </summary>
		Shown = 1,
		
		/// <summary>
		/// The user has started a content recording through the overlay.
		/// </summary>
		Started = 2,
		
		/// <summary>
		/// The user has stopped a content recording through the overlay. The
		/// recording may still be being compiled on the server.
		/// </summary>
		Stopped = 3,
		
		/// <summary>
		/// The UI is no longer visible. This does not imply that the video
		/// capturing has stopped. This transition will also occur if the video
		/// capturing is stopped by calling StopVideoCapturing() or
		/// DisableOverlay();
		/// </summary>
		Dismissed = 4,
	}
}
