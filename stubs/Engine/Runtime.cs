// Stand-in for the game engine (UnityEngine): time, input, the application, the screen, the device,
// the log and the resources. Time advances with the host's frames, never with the wall clock.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		private static float s_timeScale = 1f;
		private static float s_deltaTime;
		internal static bool inFixedStep;

		public static float timeScale { get { return s_timeScale; } set { s_timeScale = Math.Max(0f, value); } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : s_deltaTime; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			s_deltaTime = dt * s_timeScale;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			time += s_deltaTime;
		}

		internal static void Reset()
		{
			s_timeScale = 1f;
			s_deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		/// <summary>True during the one frame in which the host pressed the key.</summary>
		public static bool GetKeyDown(KeyCode key) { return Player.s_keysDown.Contains(key); }
	}

	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static int targetFrameRate { get; set; }
		public static bool runInBackground { get; set; }
		public static bool isPlaying { get { return true; } }
		public static string persistentDataPath { get { return Player.dataPath; } }
		public static string dataPath { get { return Path.GetDirectoryName(Resources.root); } }

		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Player.LoadAsync(name); }
		public static void Quit() { Player.RequestQuit(); }
	}

	public static class Screen
	{
		/// <summary>
		/// Settable here, unlike Unity's read-only Screen.width and height, which report the real
		/// display; Camera.pixelWidth and pixelHeight scale these.
		/// </summary>
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static int sleepTimeout { get; set; }
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		public static string deviceModel { get { return "stand-in device"; } }
		/// <summary>
		/// Fixed values here: Unity reports the actual hardware, but every run of this stub looks
		/// like the same handheld device.
		/// </summary>
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string graphicsDeviceName { get { return "none"; } }
		public static string graphicsDeviceVendor { get { return "none"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}

	public static class Debug
	{
		/// <summary>
		/// Lines go to the console with a Warning: or Error: prefix, where Unity writes to its own
		/// log with a log type; DrawRay draws nothing.
		/// </summary>
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public class TextAsset : Object
	{
		private readonly string m_text;

		public TextAsset(string text) { m_text = text; }

		public string text { get { return m_text; } }
	}

	public static class Resources
	{
		private static readonly string[] TEXT = { ".xml", ".txt", ".bytes" };
		private static readonly string[] AUDIO = { ".wav" };

		/// <summary>The folder of the data files, the project's src/Resources copied beside the build.</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>A prefab the layouts build, a text file as a TextAsset, a sound as an AudioClip;
		/// anything else null.</summary>
		public static Object Load(string path)
		{
			Object prefab = Player.LoadPrefab(path);
			if (prefab != null) return prefab;
			string file = Path.Combine(root, path);
			foreach (string ext in TEXT)
			{
				if (File.Exists(file + ext)) return new TextAsset(File.ReadAllText(file + ext)) { name = Path.GetFileName(path) };
			}
			foreach (string ext in AUDIO)
			{
				if (File.Exists(file + ext)) return AudioClip.FromWav(Path.GetFileName(path), File.ReadAllBytes(file + ext));
			}
			return null;
		}

		/// <summary>
		/// Frees nothing, unlike Unity, which unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		/// <summary>The engine's built-in layers, and the UI toolkit's.</summary>
		public static int NameToLayer(string name)
		{
			switch (name)
			{
				case "Default": return 0;
				case "TransparentFX": return 1;
				case "Ignore Raycast": return 2;
				case "Water": return 4;
				case "UI": return 5;
				case "NGUI": return 8;
			}
			return -1;
		}
	}
}
