// Stand-in for Unity's native object registry and script lifecycle (Awake/OnEnable/Start/Update/OnDisable/OnDestroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Runtime
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static void Register(GameObject go) => objects.Add(go);
		internal static IEnumerable<GameObject> ActiveObjects() => objects.ToArray().Where(g => !g.destroyed && g.activeInHierarchy);
		internal static IEnumerable<GameObject> Roots() => objects.Where(g => !g.destroyed && g.transform.parentT == null);
		// List.Remove/IndexOf go through Object.Equals, under which two destroyed objects are equal (as in Unity).
		internal static int IndexOfRef<T>(List<T> list, T item) where T : class => list.FindIndex(x => ReferenceEquals(x, item));
		internal static void RemoveRef<T>(List<T> list, T item) where T : class { int i = IndexOfRef(list, item); if (i >= 0) list.RemoveAt(i); }

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			if (type == typeof(GameObject)) return ActiveObjects();
			return components.ToArray().Where(c => !c.destroyed && type.IsInstanceOfType(c) && c.go.activeInHierarchy);
		}

		// ---- messages -------------------------------------------------------------------------------
		/// <summary>A method by name on the type or any base type, any access; virtual overrides dispatch normally.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			var key = (type, name, args);
			lock (methodCache)
			{
				if (methodCache.TryGetValue(key, out var m)) return m;
				for (var t = type; t != null && t != typeof(Component) && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
				methodCache[key] = m;
				return m;
			}
		}

		/// <summary>Calls a message method if the component's type has it; exceptions are logged. Returns false when absent.</summary>
		internal static bool Message(Component c, string name, object arg = null, bool hasArg = false)
		{
			var m = FindMethod(c.GetType(), name, hasArg ? 1 : 0);
			if (m == null) return false;
			try
			{
				var r = m.Invoke(c, hasArg ? new[] { arg } : null);
				// Any message whose method returns an IEnumerator is started as a coroutine here,
				// including Awake and Update. Unity runs Start and certain event messages as
				// coroutines, but not Awake or Update.
				if (r is IEnumerator e && c is MonoBehaviour mb) Coroutines.Start(mb, e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, c); }
			catch (Exception e) { Debug.LogException(e, c); }
			return true;
		}

		// ---- components and activation --------------------------------------------------------------
		internal static Component AddComponent(GameObject go, Type type)
		{
			// Adding to a destroyed GameObject returns null here. Unity throws a
			// MissingReferenceException instead.
			if (go.destroyed) return null;
			if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
			var c = AddRaw(go, type);
			if (go.activeInHierarchy) Enable(c);
			return c;
		}
		internal static Component AddRaw(GameObject go, Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.comps.Add(c);
			components.Add(c);
			return c;
		}

		static bool EnabledFlag(Component c) => !(c is Behaviour b) || b.enabledField;

		static void Enable(Component c)
		{
			if (!c.awoken) { c.awoken = true; Message(c, "Awake"); }
			if (!c.destroyed && !c.live && EnabledFlag(c) && c.go.activeInHierarchy) { c.live = true; Message(c, "OnEnable"); }
		}

		/// <summary>The object just became active in the hierarchy: Awake/OnEnable for it and its active children.</summary>
		internal static void Activate(GameObject go)
		{
			foreach (var c in go.comps.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) return;
				if (!c.destroyed) Enable(c);
			}
			foreach (var child in go.transform.children.ToArray())
				if (!child.destroyed && child.go.activeSelfField && go.activeInHierarchy) Activate(child.go);
		}

		/// <summary>The object just became inactive: OnDisable for live components, coroutines stopped, children too.</summary>
		internal static void Deactivate(GameObject go)
		{
			foreach (var c in go.comps.ToArray())
			{
				if (c.live) { c.live = false; Message(c, "OnDisable"); }
				if (c is MonoBehaviour mb) Coroutines.Stop(mb, x => true);
			}
			foreach (var child in go.transform.children.ToArray())
				if (child.go.activeSelfField) Deactivate(child.go);
		}

		// ---- destroy --------------------------------------------------------------------------------
		internal static void QueueDestroy(Object o, float t) { lock (pendingDestroys) pendingDestroys.Add((o, Time.time + Math.Max(0, t))); }

		internal static void RunDestroys()
		{
			(Object obj, float due)[] due;
			lock (pendingDestroys)
			{
				due = pendingDestroys.Where(p => p.due <= Time.time).ToArray();
				pendingDestroys.RemoveAll(p => p.due <= Time.time);
			}
			foreach (var p in due) DestroyNow(p.obj);
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			switch (o)
			{
				case GameObject go:
					if (go.activeInHierarchy) Deactivate(go);
					else StopAll(go);
					CallOnDestroy(go);
					if (go.transform.parentT != null) RemoveRef(go.transform.parentT.children, go.transform);
					MarkDestroyed(go);
					break;
				case Transform t:
					Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
					break;
				case Component c:
					if (c.live) { c.live = false; Message(c, "OnDisable"); }
					if (c is MonoBehaviour mb) Coroutines.Stop(mb, x => true);
					if (c.awoken) Message(c, "OnDestroy");
					RemoveRef(c.go.comps, c);
					c.destroyed = true;
					break;
				default:
					o.destroyed = true;
					break;
			}
		}
		static void StopAll(GameObject go)
		{
			foreach (var c in go.comps) if (c is MonoBehaviour mb) Coroutines.Stop(mb, x => true);
			foreach (var child in go.transform.children) StopAll(child.go);
		}
		static void CallOnDestroy(GameObject go)
		{
			foreach (var c in go.comps.ToArray()) if (c.awoken && !c.destroyed) Message(c, "OnDestroy");
			foreach (var child in go.transform.children.ToArray()) CallOnDestroy(child.go);
		}
		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (var c in go.comps) { c.destroyed = true; c.live = false; }
			foreach (var child in go.transform.children) MarkDestroyed(child.go);
		}

		// ---- the per-frame phases -------------------------------------------------------------------
		internal static void Compact()
		{
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		internal static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (var c in components.ToArray())
					if (c.live && !c.started && !c.destroyed && c.go.activeInHierarchy)
					{
						c.started = true; any = true;
						Message(c, "Start");
					}
				if (!any) break;
			}
		}

		internal static void RunMessage(string name)
		{
			// Only components live as the pass begins: one enabled during it (a popup shown from an Update) gets the
			// message from the next pass, as in Unity.
			foreach (var c in components.Where(c => c.live).ToArray())
				if (c.live && c.started && !c.destroyed && FindMethod(c.GetType(), name, 0) != null) Message(c, name);
		}

		internal static void Broadcast(string name, bool arg)
		{
			foreach (var c in components.ToArray())
				if (c.live && !c.destroyed) Message(c, name, arg, true);
		}

		internal static void DestroyAll()
		{
			foreach (var go in Roots().ToArray()) DestroyNow(go);
			foreach (var go in objects.ToArray()) if (!go.destroyed) DestroyNow(go);
			lock (pendingDestroys) pendingDestroys.Clear();
			Compact();
		}
	}
}
