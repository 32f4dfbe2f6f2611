// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

		List<UnityAction> L { get { return listeners ?? (listeners = new List<UnityAction>()); } }
		public void AddListener(UnityAction call) { L.Add(call); }
		/// <summary>
		/// Only listeners added at runtime run here, while Unity also calls the persistent
		/// listeners set in the Inspector.
		/// </summary>
		public void Invoke() { foreach (var a in L.ToArray()) a(); }
	}
}
