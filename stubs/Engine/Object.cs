// Stand-in for UnityEngine.Object and GameObject: fake null for destroyed objects, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal bool destroyed;
		readonly int instanceId = Interlocked.Increment(ref nextId);
		string objName = "";

		public string name
		{
			get => this is Component c ? (c.go != null ? c.go.name : objName) : objName;
			set { if (this is Component c && c.go != null) c.go.name = value; else objName = value; }
		}
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override int GetHashCode() => instanceId;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);

		internal object CloneMemberwise() => MemberwiseClone();

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

		/// <summary>Takes effect at the end of the frame (or after t seconds of scaled time).</summary>
		public static void Destroy(Object obj, float t = 0f) { if (!IsNull(obj)) Runtime.QueueDestroy(obj, t); }
		/// <summary>
		/// allowDestroyingAssets is ignored here, and every object is destroyed at once. Unity
		/// refuses to destroy an asset unless that flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { if (!IsNull(obj)) Runtime.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.go;
			if (go != null) go.transform.root.gameObject.dontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Runtime.FindObjects(type).FirstOrDefault();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool activeSelfField = true;
		internal bool dontDestroy;
		readonly Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register)
		{
			this.name = name;
			tr = new RectTransform { go = this, awoken = true };
			comps.Add(tr);
			if (register) Runtime.Register(this);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		/// <summary>
		/// The setter stores any string here. Unity throws a UnityException when the tag is not
		/// defined in the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => activeSelfField;
		public bool activeInHierarchy => activeSelfField && (tr.parentT == null || tr.parentT.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			// A destroyed object returns silently here. Unity throws a MissingReferenceException
			// when a destroyed GameObject is used.
			if (activeSelfField == value || destroyed) return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			bool now = activeInHierarchy;
			if (!was && now) Runtime.Activate(this);
			else if (was && !now) Runtime.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) => Runtime.AddComponent(this, type);

		internal IEnumerable<Component> Live(Type t) => comps.Where(c => !c.destroyed && t.IsInstanceOfType(c));
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => Live(type).FirstOrDefault();
		public T[] GetComponents<T>() => Live(typeof(T)).Cast<T>().ToArray();

		IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var child in tr.children.ToArray())
				foreach (var g in child.go.Tree(includeInactive)) yield return g;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.Live(type)).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.Live(typeof(T))).Cast<T>().ToArray();

		/// <summary>An active GameObject by name, or by path "a/b/c" (leading '/' means a root).</summary>
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (!name.Contains('/')) return Runtime.ActiveObjects().FirstOrDefault(g => g.name == name);
			var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (var root in Runtime.ActiveObjects().Where(g => g.name == parts[0] && (g.tr.parentT == null || !name.StartsWith("/"))))
			{
				var t = parts.Length > 1 ? root.tr.Find(parts[1]) : root.tr;
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}
		/// <summary>
		/// A tag that no object carries, including an undefined one, gives an empty array here.
		/// Unity throws for an undefined tag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Runtime.ActiveObjects().Where(g => g.tag == tag).ToArray();
	}
}
