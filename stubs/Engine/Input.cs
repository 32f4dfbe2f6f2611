// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode; the host feeds input through EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	/// <summary>
	/// Only fingerId, position and phase exist; Unity's Touch also carries deltaPosition, deltaTime
	/// and tapCount, among others.
	/// </summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] current = new Touch[0];
		static readonly List<Touch> fed = new List<Touch>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly List<(KeyCode key, bool press, bool release)> fedKeys = new List<(KeyCode, bool, bool)>();

		public static Touch[] touches => (Touch[])current.Clone();
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);

		internal static void FeedTouch(int fingerId, TouchPhase phase, Vector2 pos) => fed.Add(new Touch { fingerId = fingerId, phase = phase, position = pos });
		internal static void FeedKey(KeyCode key, bool press, bool release) => fedKeys.Add((key, press, release));

		/// <summary>Makes what was fed since the last frame the input of this frame.</summary>
		internal static void BeginFrame()
		{
			current = fed.ToArray();
			fed.Clear();
			down.Clear(); up.Clear();
			foreach (var (key, press, release) in fedKeys)
			{
				if (press) down.Add(key);
				if (release) up.Add(key);
			}
			fedKeys.Clear();
		}
		internal static void Reset()
		{
			current = new Touch[0]; fed.Clear(); down.Clear(); up.Clear(); fedKeys.Clear();
		}
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319 }
}
