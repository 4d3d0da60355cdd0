// Stand-in for Unity's Debug: Log prints to standard output, errors to standard error.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		static string Text(object message) { return message is Object && !(Object)message || message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); }

		public static void LogException(Exception e)
		{
			string trace = e.StackTrace ?? "";
			// Only the first stack trace line is kept, while Unity logs the whole trace.
			int cut = trace.IndexOf('\n');
			Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + " " + (cut < 0 ? trace : trace.Substring(0, cut)).Trim());
		}
	}
}
