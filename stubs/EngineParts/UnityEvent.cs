// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T>).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

		List<UnityAction> L { get { return listeners ?? (listeners = new List<UnityAction>()); } }
		public void AddListener(UnityAction call) { L.Add(call); }
		public void RemoveListener(UnityAction call) { L.Remove(call); }
		public void RemoveAllListeners() { L.Clear(); }
		public void Invoke() { foreach (var a in L.ToArray()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		[NonSerialized] List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		List<UnityAction<T0>> L { get { return listeners ?? (listeners = new List<UnityAction<T0>>()); } }
		public void AddListener(UnityAction<T0> call) { L.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { L.Remove(call); }
		public void RemoveAllListeners() { L.Clear(); }
		public void Invoke(T0 arg0) { foreach (var a in L.ToArray()) a(arg0); }
	}
}
