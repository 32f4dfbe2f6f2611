// Stand-in for DOTween's core (DG.Tweening: Tween, Tweener, Sequence, DOTween, settings and control extensions).
// Interpolation is linear. Tweens are advanced by a hidden runner component (Time.deltaTime) from the frame
// after they were made; a tween whose target object was destroyed is killed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
	using DG.Tweening.Core;

	public delegate void TweenCallback();

	public enum LoopType { Restart, Yoyo, Incremental }

	public abstract class Tween
	{
		internal float duration, position;
		internal int loops = 1, lastLoop, createdFrame;
		internal LoopType loopType;
		internal bool isRelative, active = true, started, completed;
		internal object target;
		internal Sequence parent;
		internal TweenCallback onComplete;

		internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : Duration * loops; } }
		internal virtual float Duration { get { return duration; } }

		internal void Advance(float dt)
		{
			if (!active) return;
			Goto(position + dt);
		}

		/// <summary>Moves to time t (loops included), firing complete.</summary>
		internal void Goto(float t)
		{
			if (!active) return;
			if (!started) { started = true; Startup(); }
			position = Math.Min(Math.Max(t, 0), FullDuration);
			bool end = position >= FullDuration;
			int loop; float local;
			if (Duration <= 0) { loop = Math.Max(loops - 1, 0); local = 0; end = loops >= 0; }
			else if (end) { loop = loops - 1; local = Duration; }
			else { loop = (int)(position / Duration); local = position - loop * Duration; }
			if (loop != lastLoop) { lastLoop = loop; NewLoop(); }
			bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
			Apply(loop, back ? Duration - local : local);
			if (end && !completed)
			{
				completed = true;
				if (onComplete != null) onComplete();
				if (parent == null) DoKill();
			}
		}

		internal void DoKill()
		{
			if (!active) return;
			active = false;
		}

		internal bool TargetDestroyed { get { var o = target as UnityEngine.Object; return target is UnityEngine.Object && o == null; } }

		internal virtual void Startup() { }
		internal virtual void NewLoop() { }
		internal abstract void Apply(int loop, float local);
	}

	public abstract class Tweener : Tween { }

	/// <summary>Interpolates from the getter's value when the tween starts (or a given start) to the end
	/// value (start + end with SetRelative); Incremental loops keep adding the change.</summary>
	internal sealed class TweenerCore<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, T> add;
		readonly T endValue;
		readonly bool hasStart;
		T start, end;

		internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.lerp = lerp;
			this.add = add;
		}

		internal TweenerCore(DOSetter<T> setter, T startValue, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
			: this(null, setter, endValue, duration, lerp, add)
		{
			start = startValue;
			hasStart = true;
		}

		internal override void Startup()
		{
			if (!hasStart) start = getter();
			end = isRelative ? add(start, endValue) : endValue;
		}

		/// <summary>
		/// DOTween's default ease is OutQuad, but here the fraction f goes to lerp unchanged, and
		/// no ease can be set. A tween of 0 to 10 over 2 s therefore gives 5 at 1 s.
		/// </summary>
		internal override void Apply(int loop, float local)
		{
			float f = duration > 0 ? local / duration : 1;
			setter(lerp(start, end, loopType == LoopType.Incremental ? loop + f : f));
		}
	}

	public sealed class Sequence : Tween
	{
		readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

		internal override float Duration
		{
			get
			{
				float d = duration;
				foreach (var i in items) d = Math.Max(d, i.Key + i.Value.FullDuration);
				return d;
			}
		}

		internal void Add(float at, Tween t)
		{
			if (t == null) return;
			t.parent = this;
			TweenManager.tweens.Remove(t);
			items.Add(new KeyValuePair<float, Tween>(at, t));
			duration = Math.Max(duration, at + t.FullDuration);
		}

		internal float End { get { return Duration; } }

		internal override void NewLoop()
		{
			if (loopType != LoopType.Restart) return;
			foreach (var i in items) i.Value.completed = false;
		}

		internal override void Apply(int loop, float local)
		{
			foreach (var i in items)
			{
				var t = i.Value;
				if ((local >= i.Key || t.started) && !(t.completed && local - i.Key >= t.FullDuration)) t.Goto(local - i.Key);
			}
		}

		internal void KillChildren()
		{
			foreach (var i in items) { if (i.Value is Sequence) ((Sequence)i.Value).KillChildren(); i.Value.DoKill(); }
		}
	}

	/// <summary>The hidden runner: one GameObject kept across scene loads, made again after an engine reset.</summary>
	internal sealed class DOTweenRunner : MonoBehaviour
	{
		void Update() { TweenManager.Update(); }
	}

	internal static class TweenManager
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenRunner runner;

		internal static T Add<T>(T t) where T : Tween
		{
			if (runner == null)
			{
				tweens.Clear();
				var go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<DOTweenRunner>();
			}
			t.createdFrame = Time.frameCount;
			tweens.Add(t);
			return t;
		}

		internal static void Update()
		{
			foreach (var t in tweens.ToArray())
			{
				if (!t.active || t.createdFrame == Time.frameCount) continue;
				if (t.TargetDestroyed) { t.DoKill(); continue; }
				t.Advance(Time.deltaTime);
			}
			tweens.RemoveAll(t => !t.active);
		}
	}

	public static class DOTween
	{
		static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<float>(getter, setter, endValue, duration, Lerp, (a, b) => a + b));
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b));
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<Color>(getter, setter, endValue, duration,
				(a, b, t) => new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t)), (a, b) => a + b));
		}

		/// <summary>A virtual tween: calls setter with values from startValue to endValue.</summary>
		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<float>(setter, startValue, endValue, duration, Lerp, (a, b) => a + b));
		}

		public static Sequence Sequence() { return TweenManager.Add(new Sequence()); }
	}

	public static class TweenSettingsExtensions
	{
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
		public static T SetRelative<T>(this T t) where T : Tween { return t.SetRelative(true); }
		public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { t.isRelative = isRelative; return t; }
		public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
		/// <summary>Called after the last loop; not when the tween is killed.</summary>
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

		public static Sequence Append(this Sequence s, Tween t) { s.Add(s.End, t); return s; }
		public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t); return s; }
	}

	/// <summary>Control calls; like DOTween's they accept a null tween (SnapController kills one that may not exist).</summary>
	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active) return;
			if (complete) t.Goto(t.loops < 0 ? t.position : t.FullDuration);
			if (t is Sequence) ((Sequence)t).KillChildren();
			t.DoKill();
		}

		/// <summary>
		/// An empty body: DOTween's Play resumes a paused tween, but nothing in this stub can pause
		/// one. Every tween already runs from the frame after it is made, so this call only returns
		/// the tween.
		/// </summary>
		public static T Play<T>(this T t) where T : Tween { return t; }
	}
}
