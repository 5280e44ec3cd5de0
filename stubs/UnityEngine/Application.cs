// Stand-in for the game engine's Application and Debug (UnityEngine): scene loading by name or index
// at the end of the frame, the log callback, persistentDataPath.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Log = 3,
		Exception = 4
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;

		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static bool isPlaying { get { return true; } }
		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }

		// One callback at a time; registering replaces the previous one.
		public static void RegisterLogCallback(LogCallback handler)
		{
			logCallback = handler;
		}

		// Takes effect at the end of the current frame.
		public static void LoadLevel(string name)
		{
			if(!Runtime.scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Runtime.pendingLevel = name;
		}

		public static void LoadLevel(int index)
		{
			if(index < 0 || index >= Runtime.sceneOrder.Count)
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Runtime.pendingLevel = Runtime.sceneOrder[index];
		}

		internal static void Log(string message, string stackTrace, LogType type)
		{
			LogCallback cb = logCallback;
			if(cb != null)
			{
				cb(message, stackTrace, type);
			}
		}
	}

	// Messages go only to the registered log callback; the host decides what to print.
	public static class Debug
	{
		public static void Log(object message)
		{
			Application.Log(Text(message), Environment.StackTrace, LogType.Log);
		}

		public static void LogError(object message)
		{
			Application.Log(Text(message), Environment.StackTrace, LogType.Error);
		}

		// Exceptions thrown by scripts in engine calls land here (the frame goes on); they are also
		// written to standard error so they are never lost.
		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("[engine] exception: " + exception);
			Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
		}

		private static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}

	public struct NetworkMessageInfo
	{
	}
}
