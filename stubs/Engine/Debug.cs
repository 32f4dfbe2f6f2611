// Stand-in for UnityEngine.Debug: writes to the console and keeps every line in Debug.Logged for the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>Every logged line, "Warning: ", "Error: " and "Exception: " prefixed for those kinds (host reads it).</summary>
		public static readonly List<string> Logged = new List<string>();

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string line = type == LogType.Log ? text : type + ": " + text;
			lock (Logged) Logged.Add(line);
			Console.WriteLine(line);
		}

		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception);
		public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
	}
}
