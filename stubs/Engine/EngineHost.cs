// Stand-in for the Unity player loop: the host (a program or a test) drives frames, input and scene contents.
//
// Host API (static class UnityEngine.EngineHost):
//   Frame(dt)                 one frame of dt seconds: Time (deltaTime = dt * timeScale, unscaledTime, time, frameCount),
//                             the input fed since the last frame, pending Start calls, Update, coroutines (yield null,
//                             WaitForSeconds, custom instructions such as WWW, AsyncOperation), Invoke/InvokeRepeating,
//                             LateUpdate, then the end of the frame: WaitForEndOfFrame, Destroy, pending scene loads.
//   RunFrames(n, dt = 1/60)   n frames.   RunUntil(cond, maxFrames = 600, dt = 1/60): frames until cond() is true
//                             (checked before each frame); returns whether it became true.
//   Reset()                   destroys every object (DontDestroyOnLoad ones too), drops coroutines, invokes, pending
//                             destroys/loads, input, sceneLoaded handlers and SceneBuilders, Time back to 0, timeScale 1,
//                             active scene "", Screen 1080 x 1920, Debug.Logged and Application.OpenedUrls/QuitRequested cleared.
//   SceneBuilders[name]       an Action run when scene `name` loads (after the old roots are destroyed, before
//                             SceneManager.sceneLoaded is raised): it builds what the scene holds.
//   Touch(fingerId, phase, x, y)   a touch at pixel (x, y) (origin bottom-left) present in the next frame only;
//                             feed it again each frame it should last (Began, then Moved/Stationary, then Ended).
//   WorldToScreen(x, y)       pixel position that Camera.ScreenPointToRay + Physics.Raycast map to world (x, y, 0);
//                             WorldHalfWidth/WorldHalfHeight set the mapping (see Camera.cs).
//   PressKey(key)             GetKeyDown and GetKeyUp true in the next frame.
//   ApplicationPause(bool), ApplicationFocus(bool)   send OnApplicationPause/OnApplicationFocus to live components.
//   PersistentDataPath        Application.persistentDataPath (default <temp>/unity-standin/persistent); PlayerPrefs
//                             live in playerprefs.json there.
//   SetScreen(w, h)           Screen.width/height (default 1080 x 1920).
//   Logs: Debug.Logged (all lines). Application.OpenedUrls, QuitRequested.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
		public static float WorldHalfWidth = 1.5f;
		public static float WorldHalfHeight = 2.5f;

		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			Runtime.Compact();
			Runtime.RunStarts();
			Runtime.RunMessage("Update");
			Coroutines.RunUpdate();
			Invokes.Run();
			Runtime.RunMessage("LateUpdate");
			Coroutines.RunEndOfFrame();
			Runtime.RunDestroys();
			SceneManager.RunPendingLoads();
		}

		public static void RunFrames(int n, float deltaTime = 1f / 60f) { for (int i = 0; i < n; i++) Frame(deltaTime); }

		public static bool RunUntil(Func<bool> condition, int maxFrames = 600, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Frame(deltaTime);
			}
			return condition();
		}

		public static void Reset()
		{
			Coroutines.Clear();
			Invokes.Clear();
			Runtime.DestroyAll();
			Coroutines.Clear();
			Invokes.Clear();
			SceneManager.Reset();
			SceneBuilders.Clear();
			Input.Reset();
			Time.Reset();
			SetScreen(1080, 1920);
			lock (Debug.Logged) Debug.Logged.Clear();
			Application.OpenedUrls.Clear();
			Application.QuitRequested = false;
		}

		public static void Touch(int fingerId, TouchPhase phase, float x, float y) => Input.FeedTouch(fingerId, phase, new Vector2(x, y));
		public static Vector2 WorldToScreen(float x, float y) =>
			new Vector2((x / WorldHalfWidth + 1f) / 2f * Screen.width, (y / WorldHalfHeight + 1f) / 2f * Screen.height);
		public static void PressKey(KeyCode key) => Input.FeedKey(key, true, true);

		public static void ApplicationPause(bool paused) => Runtime.Broadcast("OnApplicationPause", paused);
		public static void ApplicationFocus(bool focused) => Runtime.Broadcast("OnApplicationFocus", focused);

		public static string PersistentDataPath
		{
			get => Application.persistentDataPath;
			set { Application.dataFolder = value; PlayerPrefs.Forget(); }
		}
		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
	}
}
