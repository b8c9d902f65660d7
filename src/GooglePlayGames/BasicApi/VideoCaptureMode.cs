using UnityEngine;
using GooglePlayGames.Native.Cwrapper;
using Types = GooglePlayGames.Native.Cwrapper.Types;
namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// The mode the video capturing is set to.
	/// </summary>
	public enum VideoCaptureMode
	{
		/// <summary>
		/// Unknown mode.
		/// </summary>
		Unknown = -1,
		
		/// <summary>
		/// Capture mode is set to file.
		/// </summary>
		File = 0,
		
		/// <summary>
		/// Capture mode is set to RTMP stream.
		/// </summary>
		Stream = 1,
	}
}
