// Stand-in for Unity's coroutine scheduler, yield instructions and MonoBehaviour.Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal Kind kind;
		internal int frame;     // frame in which the current wait began
		internal float until;   // WaitForSeconds: scaled time to resume at
		internal object waitOn; // CustomYieldInstruction or AsyncOperation
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
		internal enum Kind { NextFrame, Seconds, EndOfFrame, Other, Custom, Async }
		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();
		static bool inEndOfFrame;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine };
			running.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in running.ToArray())
				if (c.owner == (object)owner && !c.done && which(c)) { c.done = true; running.Remove(c); }
		}

		internal static void Clear() { foreach (var c in running) c.done = true; running.Clear(); inEndOfFrame = false; }

		/// <summary>Runs the routine up to its next yield and records what it waits for.</summary>
		static void Advance(Coroutine c)
		{
			if (c.done) return;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e, c.owner); more = false; }
			if (c.done) return;
			if (!more) { Finish(c); return; }
			var y = c.routine.Current;
			c.frame = Time.frameCount; c.waitOn = null;
			switch (y)
			{
				case WaitForSeconds w: c.kind = Coroutine.Kind.Seconds; c.until = Time.time + w.seconds; break;
				case WaitForEndOfFrame _: c.kind = Coroutine.Kind.EndOfFrame; if (inEndOfFrame) c.frame++; break;
				case Coroutine other:
					if (other.done) c.kind = Coroutine.Kind.NextFrame;
					else { c.kind = Coroutine.Kind.Other; other.waiters.Add(c); }
					break;
				case AsyncOperation op: c.kind = Coroutine.Kind.Async; c.waitOn = op; break;
				case CustomYieldInstruction cy: c.kind = Coroutine.Kind.Custom; c.waitOn = cy; break;
				case IEnumerator nested:
					var child = Start(c.owner, nested);
					if (child == null || child.done) c.kind = Coroutine.Kind.NextFrame;
					else { c.kind = Coroutine.Kind.Other; child.waiters.Add(c); }
					break;
				default: c.kind = Coroutine.Kind.NextFrame; break;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
			foreach (var w in c.waiters.ToArray()) if (!w.done && w.kind == Coroutine.Kind.Other) Advance(w);
			c.waiters.Clear();
		}

		static bool OwnerGone(Coroutine c) => c.owner.destroyed || c.owner.go == null || !c.owner.go.activeInHierarchy;

		/// <summary>The update phase: resumes yields of null, WaitForSeconds, custom instructions and async operations.</summary>
		internal static void RunUpdate()
		{
			foreach (var c in running.ToArray())
			{
				if (c.done) continue;
				if (OwnerGone(c)) { c.done = true; running.Remove(c); continue; }
				if (c.frame >= Time.frameCount) continue;
				bool resume;
				try
				{
					resume = c.kind switch
					{
						Coroutine.Kind.NextFrame => true,
						Coroutine.Kind.Seconds => Time.time >= c.until,
						Coroutine.Kind.Custom => !((CustomYieldInstruction)c.waitOn).keepWaiting,
						Coroutine.Kind.Async => ((AsyncOperation)c.waitOn).isDone,
						_ => false,
					};
				}
				catch (Exception e) { Debug.LogException(e, c.owner); c.done = true; running.Remove(c); continue; }
				if (resume) Advance(c);
			}
		}

		/// <summary>The end-of-frame phase: resumes WaitForEndOfFrame yields made before it began.</summary>
		internal static void RunEndOfFrame()
		{
			inEndOfFrame = true;
			try
			{
				foreach (var c in running.ToArray())
					if (!c.done && c.kind == Coroutine.Kind.EndOfFrame && c.frame <= Time.frameCount)
					{
						if (OwnerGone(c)) { c.done = true; running.Remove(c); continue; }
						Advance(c);
					}
			}
			finally { inEndOfFrame = false; }
		}
	}

	internal static class Invokes
	{
		class Entry { public MonoBehaviour owner; public string method; public float due, rate; public bool cancelled; }
		static readonly List<Entry> entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string method, float time, float rate) =>
			entries.Add(new Entry { owner = owner, method = method, due = Time.time + time, rate = rate });
		internal static void Cancel(MonoBehaviour owner, string method)
		{
			foreach (var e in entries.Where(e => e.owner == (object)owner && (method == null || e.method == method))) e.cancelled = true;
			entries.RemoveAll(e => e.cancelled);
		}
		internal static void Clear() => entries.Clear();

		internal static void Run()
		{
			foreach (var e in entries.ToArray())
			{
				if (e.cancelled) continue;
				if (e.owner.destroyed) { e.cancelled = true; continue; }
				if (Time.time < e.due) continue;
				// Invoke passes -1, so it fires once; an InvokeRepeating rate of zero or below
				// likewise fires once here, whereas Unity throws an exception for such a rate.
				if (e.rate > 0) e.due += e.rate; else e.cancelled = true;
				if (!Runtime.Message(e.owner, e.method)) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
			}
			entries.RemoveAll(e => e.cancelled);
		}
	}
}
