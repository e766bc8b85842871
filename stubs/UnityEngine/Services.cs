// Stand-in for the engine's static services: Application (paths from settings, scene loads), Debug (to the
// console), Time (fixed steps driven by EngineLoop), Screen, SystemInfo and Input (no device input).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;

		// The folder of the checkout (the one holding 002_Assets), found from the running program.
		internal static string CheckoutPath
		{
			get
			{
				for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
					if (Directory.Exists(Path.Combine(dir.FullName, "002_Assets")))
						return dir.FullName;
				return Directory.GetCurrentDirectory();
			}
		}

		// Settings: UNITY_PERSISTENT_DATA_PATH, UNITY_STREAMING_ASSETS_PATH.
		public static string persistentDataPath
		{
			get { return Setting("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "SLGSanGuo", "persistent")); }
		}

		public static string streamingAssetsPath
		{
			get { return Setting("UNITY_STREAMING_ASSETS_PATH", Path.Combine(CheckoutPath, "002_Assets", "StreamingAssets")); }
		}

		internal static string Setting(string name, string fallback)
		{
			string path = Environment.GetEnvironmentVariable(name);
			if (string.IsNullOrEmpty(path))
				path = fallback;
			Directory.CreateDirectory(path);
			return path.Replace('\\', '/');
		}

		/// <summary>
		/// This stub always reports LinuxPlayer. Unity reports the platform that is actually
		/// running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>
		/// Always true in this stub. Unity gives false in the editor outside Play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }

		public static int targetFrameRate { get; set; }

		public static bool QuitRequested { get; private set; }

		/// <summary>
		/// This stub only sets QuitRequested. In a Unity player, Quit ends the application.
		/// </summary>
		public static void Quit() { QuitRequested = true; }

		public static void LoadLevelAdditive(string name) { EngineLoop.LoadSceneAtFrameEnd(name); }

		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
	}

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }

		public static void LogWarning(object message) { Write(LogType.Warning, message); }

		public static void LogError(object message) { Write(LogType.Error, message); }

		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			if (Application.logCallback != null)
				Application.logCallback(text, type == LogType.Exception ? ((Exception)message).StackTrace : "", type);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float step)
		{
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The width and height are fixed at 1136 by 640 in this stub. Unity reports the real
		/// screen or window size.
		/// </summary>
		public static int width { get { return 1136; } }
		public static int height { get { return 640; } }
		public static int sleepTimeout { get; set; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			// This stub reads UNITY_DEVICE_ID or falls back to the machine name. Unity gets the
			// identifier from the device.
			get { return Environment.GetEnvironmentVariable("UNITY_DEVICE_ID") ?? Environment.MachineName; }
		}
	}

	// No device input: no key is ever down and the pointer stays put.
	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static bool GetKey(KeyCode key) { return false; }

		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public enum KeyCode
	{
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
	}
}
