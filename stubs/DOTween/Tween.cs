// Stand-in for DOTween's core (DG.Tweening: Tween, Tweener, Sequence, DOTween, settings and control extensions).
// Interpolation is real but every Ease is approximated as linear. Tweens are advanced by a hidden runner
// component (Time.deltaTime, or unscaled time after SetUpdate(true)) from the frame after they were made;
// a tween whose target object was destroyed is killed.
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

	public enum Ease
	{
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
		InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
	}

	public abstract class Tween
	{
		internal float duration, delay, delayDone, position;
		internal int loops = 1, lastLoop, createdFrame;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool isRelative, autoKill = true, unscaled, playing = true, active = true, started, completed;
		internal object target;
		internal Sequence parent;
		internal TweenCallback onComplete, onUpdate, onStart, onKill;

		internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : Duration * loops; } }
		internal virtual float Duration { get { return duration; } }

		internal void Advance(float dt)
		{
			if (!active || !playing) return;
			if (delayDone < delay)
			{
				delayDone += dt;
				if (delayDone < delay) return;
				dt = delayDone - delay;
				delayDone = delay;
			}
			Goto(position + dt);
		}

		/// <summary>Moves to time t (delay excluded, loops included), firing start/update/complete.</summary>
		internal void Goto(float t)
		{
			if (!active) return;
			if (!started) { started = true; Startup(); if (onStart != null) onStart(); }
			position = Math.Min(Math.Max(t, 0), FullDuration);
			bool end = position >= FullDuration;
			int loop; float local;
			if (Duration <= 0) { loop = Math.Max(loops - 1, 0); local = 0; end = loops >= 0; }
			else if (end) { loop = loops - 1; local = Duration; }
			else { loop = (int)(position / Duration); local = position - loop * Duration; }
			if (loop != lastLoop) { lastLoop = loop; NewLoop(); }
			bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
			Apply(loop, back ? Duration - local : local);
			if (onUpdate != null) onUpdate();
			if (end && !completed)
			{
				completed = true;
				if (onComplete != null) onComplete();
				if (autoKill && parent == null) DoKill();
			}
		}

		internal void DoKill()
		{
			if (!active) return;
			active = false;
			if (onKill != null) onKill();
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

		internal override void Apply(int loop, float local)
		{
			float f = duration > 0 ? local / duration : 1;
			setter(lerp(start, end, loopType == LoopType.Incremental ? loop + f : f));
		}
	}

	public sealed class Sequence : Tween
	{
		readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
		float lastStart;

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
			lastStart = at + t.delay;
			items.Add(new KeyValuePair<float, Tween>(lastStart, t));
			duration = Math.Max(duration, lastStart + t.FullDuration);
		}

		internal void AddCallback(float at, TweenCallback cb) { Add(at, new CallbackTween(cb)); }
		internal float End { get { return Duration; } }
		internal float LastStart { get { return lastStart; } }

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

	internal sealed class CallbackTween : Tween
	{
		readonly TweenCallback cb;
		internal CallbackTween(TweenCallback cb) { this.cb = cb; }
		internal override void Apply(int loop, float local) { if (!completed) cb(); }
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
				var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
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
				t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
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

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(Lerp(a, b, t)), (a, b) => a + b));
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

		/// <summary>Kills the tweens whose target is targetOrId; returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (var t in TweenManager.tweens.ToArray())
				if (t.active && Equals(t.target, targetOrId)) { t.Kill(complete); n++; }
			return n;
		}

		public static int KillAll(bool complete = false)
		{
			int n = 0;
			foreach (var t in TweenManager.tweens.ToArray())
				if (t.active) { t.Kill(complete); n++; }
			return n;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
		public static T SetRelative<T>(this T t) where T : Tween { return t.SetRelative(true); }
		public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { t.isRelative = isRelative; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetAutoKill<T>(this T t) where T : Tween { return t.SetAutoKill(true); }
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
		public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
		/// <summary>Called after the last loop; not when the tween is killed.</summary>
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }

		public static Sequence Append(this Sequence s, Tween t) { s.Add(s.End, t); return s; }
		public static Sequence Join(this Sequence s, Tween t) { s.Add(s.LastStart, t); return s; }
		public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t); return s; }
		public static Sequence AppendInterval(this Sequence s, float interval) { s.duration = s.End + interval; return s; }
		public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.AddCallback(s.End, callback); return s; }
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

		public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
		public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
		public static void Complete(this Tween t) { if (t != null && t.active && t.loops >= 0) t.Goto(t.FullDuration); }
		public static bool IsActive(this Tween t) { return t != null && t.active; }
		public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing && !t.completed; }
	}
}
