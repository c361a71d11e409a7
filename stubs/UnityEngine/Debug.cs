// Stand-in for Unity 4's UnityEngine.Debug: messages go to Application.RegisterLogCallback's
// callback (nothing is printed without one).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Application.Emit(message, LogType.Log); }
		public static void LogWarning(object message) { Application.Emit(message, LogType.Warning); }
		public static void LogError(object message) { Application.Emit(message, LogType.Error); }

		public static void LogException(Exception exception)
		{
			Application.Emit(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
		}
	}
}
