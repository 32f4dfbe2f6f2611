// Stand-in for UnityEngine.SceneManagement and AsyncOperation: scenes are names, loaded at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone => done;
		internal void Complete() { done = true; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal Scene(string name) { this.name = name; }
		public string name { get; }
	}

	public static class SceneManager
	{
		internal static Scene active = new Scene("");
		internal static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() => active;

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => pending.Add((sceneName, mode, null));
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			pending.Add((sceneName, mode, op));
			return op;
		}

		/// <summary>End of frame: runs the loads requested before it.</summary>
		internal static void RunPendingLoads()
		{
			var now = pending.ToArray();
			pending.Clear();
			foreach (var p in now)
			{
				var scene = new Scene(p.name);
				if (p.mode == LoadSceneMode.Single)
				{
					foreach (var go in Runtime.Roots().Where(g => !g.dontDestroy).ToArray()) Runtime.DestroyNow(go);
					active = scene;
				}
				// An unregistered scene name still clears the non-persistent roots and becomes the
				// active scene, with a "Scene loaded" log. Unity logs an error and loads nothing
				// when a scene is not in the build.
				if (EngineHost.SceneBuilders.TryGetValue(p.name, out var build))
				{
					try { build(); } catch (Exception e) { Debug.LogException(e); }
				}
				Debug.Log("Scene loaded: " + p.name);
				p.op?.Complete();
				foreach (var h in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
				{
					try { ((Action<Scene, LoadSceneMode>)h)(scene, p.mode); } catch (Exception e) { Debug.LogException(e); }
				}
			}
		}
		internal static void Reset() { pending.Clear(); active = new Scene(""); sceneLoaded = null; }
	}
}
