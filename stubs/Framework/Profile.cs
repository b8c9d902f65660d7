// Stand-in for the maker's framework PriveLio.Profile: build profile switches (cheats off).
namespace PriveLio
{
	public static class Profile
	{
		/// <summary>Lets locked levels be opened; off unless a test or tool turns it on.</summary>
		public static bool IsEnableCheat;

		internal static void ResetStandIn() { IsEnableCheat = false; }
	}
}
