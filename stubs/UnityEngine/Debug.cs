// Stand-in for the Unity engine (UnityEngine): Debug writes to the console and, for a message logged on the
// main thread, raises Application.logMessageReceived, as the engine's log does.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }

		public static void LogException(Exception exception)
		{
			Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		static void Write(LogType type, object message)
		{
			Emit(type, message == null ? "Null" : message.ToString(), type == LogType.Log ? "" : Environment.StackTrace);
		}

		[ThreadStatic] static bool s_InHandler;

		static void Emit(LogType type, string text, string stackTrace)
		{
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			Console.Out.WriteLine(prefix + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
			if (s_InHandler || !PlayerLoop.OnMainThread) return; // a listener that logs does not hear itself
			s_InHandler = true;
			try { Application.RaiseLog(text, stackTrace, type); }
			catch (Exception e) { Console.Out.WriteLine("[Exception] log listener: " + e); }
			finally { s_InHandler = false; }
		}
	}
}
