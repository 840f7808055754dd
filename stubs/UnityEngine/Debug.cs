// Stand-in of the Unity engine: Debug. Every log line goes to standard output, so that the start shows
// what the game did; errors and warnings carry a prefix.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }

		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

		public static void LogError(object message) { Console.WriteLine("Error: " + message); }

		internal static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}
}
