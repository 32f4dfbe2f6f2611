// Test helpers: a fresh engine and boot object per test, the server stand-in in-process, and scene objects
// built as the engine would load them (fields wired before Awake).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Kit
{
	static string server;

	/// <summary>
	/// The server stand-in, started once on a free loopback port: "http://127.0.0.1:PORT". It is also the process's
	/// http_proxy for other hosts (the iTunes lookup), set before any request since HttpClient reads it once.
	/// </summary>
	public static string Server => server ??= Proxy(global::Server.GameServer.Start(0).BaseUrl);

	static string Proxy(string url)
	{
		Environment.SetEnvironmentVariable("http_proxy", url);
		Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1,localhost");
		return url;
	}

	/// <summary>
	/// A fresh launch: engine reset, an empty persistent folder (or the one given), the boot object as
	/// the example builds it, and frames until the first scene (MovieScene) has loaded.
	/// </summary>
	public static GameObject Boot(string dataFolder = null, string serverURL = null)
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = dataFolder ?? Directory.CreateTempSubdirectory("game-test").FullName;
		GameSceneManager.isCalibration = false;
		GameSceneConstants.isPausing = false;
		Heyzap.HZIncentivizedAd.FetchFindsAd = true;
		UnityEngine.Purchasing.StandardPurchasingModule.PendingPurchases.Clear();
		_HTTP.api = APIHostHelper.GetAPIHost();
		GameObject boot = global::Boot.BuildBootObject(serverURL ?? Server + "/api/", Server + "/bundles/");
		Assert.True(EngineHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MovieScene", 5));
		return boot;
	}

	/// <summary>Runs frames (with real time passing, for HTTP) until cond holds; false after ms.</summary>
	public static bool WaitFor(Func<bool> cond, int ms = 10000, float dt = 1f / 60f)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (watch.ElapsedMilliseconds < ms) {
			if (cond()) return true;
			EngineHost.Frame(dt);
			Thread.Sleep(1);
		}
		return cond();
	}

	/// <summary>Runs frames for the given seconds of game time.</summary>
	public static void Run(float seconds, float dt = 1f / 60f)
	{
		for (float t = 0; t < seconds; t += dt) EngineHost.Frame(dt);
	}

	/// <summary>
	/// A scene object holding T, its empty serialized fields filled with plain objects (see Wire),
	/// then setup, then activated so Awake sees the wired fields.
	/// </summary>
	public static T Make<T>(Action<T> setup = null, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		if (parent != null) go.transform.SetParent(parent, false);
		T c = go.AddComponent<T>();
		Wire(c);
		setup?.Invoke(c);
		go.SetActive(true);
		return c;
	}

	/// <summary>
	/// Fills every empty serialized field of c with a plain object: a child GameObject, a child holding
	/// the component type (wired in turn), a material, a blank sprite; empty lists, arrays filled.
	/// </summary>
	public static void Wire(Component c, int depth = 0)
	{
		for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
				object v = f.GetValue(c);
				if (f.FieldType.IsArray && v is Array a) {
					for (int i = 0; i < a.Length; i++)
						if (a.GetValue(i) == null) a.SetValue(Create(f.FieldType.GetElementType(), c, f.Name + i, depth), i);
				} else if (v == null || (v is UnityEngine.Object o && o == null)) {
					if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(c, Activator.CreateInstance(f.FieldType));
					else
						f.SetValue(c, Create(f.FieldType, c, f.Name, depth));
				}
			}
		}
	}

	static object Create(Type type, Component owner, string name, int depth)
	{
		if (type == typeof(GameObject)) return Child(owner, name);
		if (type == typeof(Transform) || type == typeof(RectTransform)) return Child(owner, name).transform;
		if (type == typeof(Material)) return new Material((Shader)null);
		if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100);
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || depth > 2) return null;
		Component c = Child(owner, name).AddComponent(type);
		if (c is MonoBehaviour) Wire(c, depth + 1);
		return c;
	}

	static GameObject Child(Component owner, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(owner.transform, false);
		return go;
	}
}
