// Stand-in for UnityEngine.Application, Screen and PlayerPrefs (kept in a JSON file under persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { English = 10 }

	public static class Application
	{
		internal static string dataFolder;
		/// <summary>URLs passed to OpenURL, in order (host reads it).</summary>
		public static readonly List<string> OpenedUrls = new List<string>();
		/// <summary>Set by Quit (host reads it).</summary>
		public static bool QuitRequested { get; internal set; }

		public static string persistentDataPath
		{
			get
			{
				var p = dataFolder ?? Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string streamingAssetsPath => Path.Combine(Path.GetDirectoryName(typeof(Application).Assembly.Location) ?? AppContext.BaseDirectory, "StreamingAssets");
		/// <summary>
		/// Fixed at Android here; Unity reports the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; } = SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Only records and logs the URL; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("Application.OpenURL: " + url); }
		/// <summary>
		/// Only sets QuitRequested; in a Unity player, Quit ends the application.
		/// </summary>
		public static void Quit() { QuitRequested = true; Debug.Log("Application.Quit"); }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public static class PlayerPrefs
	{
		class Store { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, float> floats { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }
		static Store store;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
		static Store S
		{
			get
			{
				var f = FilePath;
				if (store == null || loadedFrom != f)
				{
					loadedFrom = f;
					try { store = File.Exists(f) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(f)) : new Store(); }
					catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); store = new Store(); }
				}
				return store;
			}
		}
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
		internal static void Forget() { store = null; }

		/// <summary>
		/// Every setter rewrites the whole JSON file at once; Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
		public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; Save(); }
		static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }
	}
}
