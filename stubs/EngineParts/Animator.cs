// Stand-in for Unity's Animator without controller assets: states are set by Play/CrossFade, parameters are only stored.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime { get; internal set; }
		public bool IsName(string name) { return this.name != null && (this.name == name || "Base Layer." + this.name == name); }
	}

	/// <summary>The current state's normalizedTime grows by one per second of scaled time while enabled
	/// (state length 1 s); a test enters the state a controller would reach with Play(name).</summary>
	public class Animator : Behaviour
	{
		public float speed = 1;
		[NonSerialized] string state;
		[NonSerialized] float stateTime;
		[NonSerialized] List<string> paramList;
		[NonSerialized] Dictionary<string, object> valueMap;

		List<string> parameters { get { return paramList ?? (paramList = new List<string>()); } }
		Dictionary<string, object> values { get { return valueMap ?? (valueMap = new Dictionary<string, object>()); } }

		public static int StringToHash(string name) { return name == null ? 0 : StableHash(name); }

		static int StableHash(string s)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in s) h = (h ^ c) * 16777619;
				return h;
			}
		}

		public int parameterCount { get { return parameters.Count; } }

		public void Play(string stateName) { Play(stateName, -1, 0); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			state = stateName;
			stateTime = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1, 0); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { name = state, normalizedTime = stateTime };
		}

		public bool IsInTransition(int layerIndex) { return false; }

		void Set(string name, object value)
		{
			if (!values.ContainsKey(name)) parameters.Add(name);
			values[name] = value;
		}

		T Get<T>(string name) { object v; return values.TryGetValue(name, out v) && v is T ? (T)v : default(T); }

		/// <summary>A parameter given by its hash, or by its index in the order the parameters were first set.</summary>
		string NameOf(int id)
		{
			var n = parameters.Find(p => StringToHash(p) == id);
			return n ?? (id >= 0 && id < parameters.Count ? parameters[id] : null);
		}

		public void SetTrigger(string name) { Set(name, true); }
		public void ResetTrigger(int id) { var n = NameOf(id); if (n != null) Set(n, false); }
		public void SetBool(string name, bool value) { Set(name, value); }
		public bool GetBool(string name) { return Get<bool>(name); }

		void Update() { if (state != null) stateTime += Time.deltaTime * speed; }
	}
}
