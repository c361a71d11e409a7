// Stand-in for Unity 4's UnityEngine.Application (level loading, the web page calls, the log
// callback) and for the web page hosting the player (BrowserPage, stub-only).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback s_LogCallback;

		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>Outside a frame the level loads at once; inside one, at the end of that frame.</summary>
		public static void LoadLevel(string name) { EngineHost.LoadLevel(name); }

		public static void ExternalEval(string script) { BrowserPage.Record("eval: " + script); }

		public static void ExternalCall(string functionName, params object[] args)
		{
			string[] parts = Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : Convert.ToString(a, CultureInfo.InvariantCulture));
			BrowserPage.Record("call: " + functionName + "(" + string.Join(", ", parts) + ")");
		}

		public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }

		internal static void Emit(object message, LogType type, string stackTrace = "")
		{
			LogCallback callback = s_LogCallback;
			if (callback != null)
				callback(message == null ? "Null" : message.ToString(), stackTrace, type);
		}
	}

	/// <summary>The web page hosting the game: Application.ExternalEval/ExternalCall land here.</summary>
	public static class BrowserPage
	{
		public static List<string> Calls = new List<string>();

		internal static void Record(string call)
		{
			Calls.Add(call);
			Console.Out.WriteLine("[page] " + call);
		}
	}
}
