using UnityEngine;
using GooglePlayGames.Native.Cwrapper;
using Types = GooglePlayGames.Native.Cwrapper.Types;

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Video quality level for a recording.
	/// </summary>
	public enum VideoQualityLevel
	{
		/// <summary>
		/// Unknown quality level.
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// Standard definition (480p).
		/// </summary>
		SD = 0,

		/// <summary>
		/// High definition (720p).
		/// </summary>
		HD = 1,

		/// <summary>
		/// Extra high definition (1080p).
		/// </summary>
		XHD = 2,

		/// <summary>
		/// Full high definition (2160p).
		/// </summary>
		FullHD = 3,
	}
}
