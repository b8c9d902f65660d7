// Stand-in for the maker's framework PriveLio.Diagnostics.Debugger: assertions and errors to the engine log.
using UnityEngine;

namespace PriveLio.Diagnostics
{
	public static class Debugger
	{
		public static void Assert(bool condition, string message)
		{
			if (!condition) Debug.LogError("Assertion failed: " + message);
		}

		public static void LogError(object message) { Debug.LogError(message); }
	}
}
