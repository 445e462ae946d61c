// Stand-in for Unity's UnityEngine.Debug: the log goes to standard output (Log) and error (warnings, errors).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(TextWriter writer, string level, object message)
		{
			writer.WriteLine("[" + level + "] " + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { Write(Console.Out, "Log", message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write(Console.Error, "Warning", message); }
		public static void LogError(object message) { Write(Console.Error, "Error", message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(Console.Error, "Exception", exception); }

		// Drawing in the scene view: nothing to draw here.
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
