// Stand-in for the Unity engine: time, screen, files, settings, layers and input; not Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float time => (float)Engine.time;

		// The fixed step inside FixedUpdate and physics, the frame's time otherwise.
		public static float deltaTime => Engine.inFixed ? fixedDeltaTime : EngineHost.frameTime;

		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	// The paths are settings of the host (Unity's are read-only).
	public static class Application
	{
		public static string dataPath { get; set; } = Directory.GetCurrentDirectory();
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-stand-in", "persistent");
		public static string temporaryCachePath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-stand-in", "cache");
		public static bool isPlaying => true;
	}

	// One line each on standard error, so that standard output stays the host's.
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}
	}

	public class TextAsset : Object
	{
		internal TextAsset(byte[] data)
		{
			bytes = data;
		}

		public byte[] bytes { get; }
		public string text => Encoding.UTF8.GetString(bytes);
	}

	// Files under Application.dataPath + "/Resources"; "Map/3" finds Map/3.bytes (any extension).
	public static class Resources
	{
		// The game loads only text assets.
		public static T Load<T>(string path) where T : Object
		{
			string file = FindFile(path);
			if (file == null || typeof(T) != typeof(TextAsset))
			{
				return null;
			}
			return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) } as T;
		}

		private static string FindFile(string path)
		{
			string full = Path.Combine(Application.dataPath, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files)
			{
				if (Path.GetFileName(f) == name || Path.GetFileNameWithoutExtension(f) == name)
				{
					return f;
				}
			}
			return null;
		}
	}

	// Kept in persistentDataPath/PlayerPrefs.txt, one "key<TAB>value" line a key; the game stores
	// only whole numbers.
	public static class PlayerPrefs
	{
		private static Dictionary<string, int> entries;
		private static string loadedFrom;

		private static Dictionary<string, int> Entries
		{
			get
			{
				string dir = Application.persistentDataPath;
				if (entries == null || loadedFrom != dir)
				{
					entries = new Dictionary<string, int>();
					loadedFrom = dir;
					string file = Path.Combine(dir, "PlayerPrefs.txt");
					if (File.Exists(file))
					{
						foreach (string line in File.ReadAllLines(file))
						{
							string[] parts = line.Split('\t');
							if (parts.Length == 2 && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
							{
								entries[parts[0]] = value;
							}
						}
					}
				}
				return entries;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Entries.TryGetValue(key, out int value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Entries[key] = value;
			Save();
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, int> e in Entries)
			{
				sb.Append(e.Key).Append('\t').Append(e.Value.ToString(CultureInfo.InvariantCulture)).Append('\n');
			}
			Directory.CreateDirectory(loadedFrom);
			File.WriteAllText(Path.Combine(loadedFrom, "PlayerPrefs.txt"), sb.ToString());
		}

		internal static void Drop()
		{
			entries = null;
			loadedFrom = null;
		}
	}

	// "Default" is layer 0; any other name gets a number from 8 on its first use.
	public struct LayerMask
	{
		internal static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

		public static int NameToLayer(string layerName)
		{
			if (layerName == "Default")
			{
				return 0;
			}
			if (!layers.TryGetValue(layerName, out int layer))
			{
				layer = 8 + layers.Count;
				layers[layerName] = layer;
			}
			return layer;
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	// Touches added by the host show for the next frame only; the tilt stays until changed. The device
	// has no keys.
	public static class Input
	{
		private static readonly List<Touch> touchList = new List<Touch>();
		private static Vector2 lastTouch;

		public static Vector3 acceleration { get; set; }
		public static int touchCount => touchList.Count;

		public static Touch GetTouch(int index)
		{
			return touchList[index];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}

		// Host only: finger 0 at this screen position; deltaPosition is from its previous touch.
		public static void AddTouch(TouchPhase phase, Vector2 position)
		{
			Vector2 delta = phase == TouchPhase.Began ? Vector2.zero : position - lastTouch;
			lastTouch = position;
			touchList.Add(new Touch { fingerId = 0, phase = phase, position = position, deltaPosition = delta });
		}

		internal static void EndFrame()
		{
			touchList.Clear();
		}

		internal static void Clear()
		{
			EndFrame();
			lastTouch = Vector2.zero;
			acceleration = Vector3.zero;
		}
	}
}
