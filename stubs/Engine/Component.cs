// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, live, started; // Awake called; between OnEnable and OnDisable; Start called

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string t) => go.tag == t;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;
		public bool enabled
		{
			get => enabledField;
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				if (go == null || destroyed || !awoken || !go.activeInHierarchy) return;
				if (value && !live) { live = true; Runtime.Message(this, "OnEnable"); }
				else if (!value && live) { live = false; Runtime.Message(this, "OnDisable"); }
			}
		}
		public bool isActiveAndEnabled => enabledField && go != null && !destroyed && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Runtime.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = m.Invoke(this, value == null ? null : new[] { value }) as IEnumerator;
			return routine == null ? null : Coroutines.Start(this, routine);
		}
		/// <summary>
		/// Only the IEnumerator overload exists; Unity can also stop a coroutine by its Coroutine
		/// handle or by method name.
		/// </summary>
		public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.routine == routine);
		public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

		public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Invokes.Add(this, methodName, time, repeatRate);
		public void CancelInvoke() => Invokes.Cancel(this, null);
		public void CancelInvoke(string methodName) => Invokes.Cancel(this, methodName);
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		/// <summary>
		/// Only the one-type constructor exists; Unity's attribute also takes two or three types,
		/// filling m_Type1 and m_Type2.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	/// <summary>
	/// The item name is dropped; Unity keeps it in the attribute's menuItem field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
