// Stand-in for Unity's Instantiate: copies a GameObject hierarchy with its components and serialized fields.
//
// Game scripts copy public and [SerializeField] instance fields of serializable types (Unity's rule); the engine's own
// component types (this assembly) copy every instance field not marked [NonSerialized]. Object references inside the
// copied hierarchy are remapped to the copy; [Serializable] classes, arrays and List<T> are deep-copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly engineAssembly = typeof(Object).Assembly;
		static readonly Dictionary<(Type, bool), FieldInfo[]> fieldCache = new Dictionary<(Type, bool), FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.go;
			if (srcRoot == null)
			{
				var copy = (Object)original.CloneMemberwise();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var newRoot = CopyTree(srcRoot, map);
			newRoot.name = srcRoot.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);

			// No parent, a position or instantiateInWorldSpace: the copy keeps the world placement; else the original's
			// local values apply under the new parent.
			var t = newRoot.transform;
			bool world = position.HasValue || worldStays || parent == null;
			if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
			else if (world) { t.position = srcRoot.transform.position; t.rotation = srcRoot.transform.rotation; t.localScale = srcRoot.transform.lossyScale; }
			if (parent != null) t.SetParentQuiet(parent, world);
			if (newRoot.activeInHierarchy) Runtime.Activate(newRoot);
			return original is GameObject ? newRoot : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var dst = new GameObject(src.name, false) { tag = src.tag };
			dst.activeSelfField = src.activeSelfField;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.CopyFrom(src.transform);
			foreach (var c in src.comps)
				if (!(c is Transform) && !c.destroyed)
				{
					var nc = Runtime.AddRaw(dst, c.GetType());
					if (c is Behaviour b) ((Behaviour)nc).enabledField = b.enabledField;
					map[c] = nc;
				}
			Runtime.Register(dst);
			foreach (var child in src.transform.children)
				if (!child.destroyed)
				{
					var dc = CopyTree(child.go, map).transform;
					dc.parentT = dst.transform;
					dst.transform.children.Add(dc);
				}
			return dst;
		}

		static bool IsEngineType(Type t) => t.Assembly == engineAssembly;

		/// <summary>Fields Instantiate copies, declared below the engine's base classes.</summary>
		static FieldInfo[] Fields(Type type, bool engine)
		{
			lock (fieldCache)
			{
				if (fieldCache.TryGetValue((type, engine), out var f)) return f;
				var list = new List<FieldInfo>();
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
					foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (fi.IsNotSerialized) continue;
						if (engine) { list.Add(fi); continue; }
						if ((fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)) && !fi.IsInitOnly && Serializable(fi.FieldType)) list.Add(fi);
					}
				return fieldCache[(type, engine)] = list.ToArray();
			}
		}

		/// <summary>Unity's serializable field types.</summary>
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType) return false;
			return t.IsSerializable || IsEngineType(t);
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			bool engine = IsEngineType(src.GetType());
			foreach (var f in Fields(src.GetType(), engine))
				f.SetValue(dst, CopyValue(f.GetValue(src), engine, map));
		}

		static object CopyValue(object v, bool engine, Dictionary<object, object> map)
		{
			switch (v)
			{
				// A null stays null in the copy; Unity's serializer instead fills a null field of
				// a [Serializable] class type with a new instance.
				case null: return null;
				case string _: return v;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case Delegate d: return Rebind(d, map);
			}
			// The copy takes the value's runtime type, so a subclass held in a field of base type
			// stays a subclass; Unity's serializer, without SerializeReference, stores by the
			// field's declared type.
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum) return v;
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), engine, map), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (var item in (IList)v) nl.Add(CopyValue(item, engine, map));
				return nl;
			}
			if (v is IDictionary dict && engine)
			{
				var nd = (IDictionary)Activator.CreateInstance(t);
				map[v] = nd;
				foreach (DictionaryEntry e in dict) nd[CopyValue(e.Key, engine, map)] = CopyValue(e.Value, engine, map);
				return nd;
			}
			if (t.IsValueType && !HasReferences(t)) return v;
			if (!t.IsSerializable && !(engine && IsEngineType(t))) return t.IsValueType || engine ? v : null;
			// Game classes: default constructor, then the serialized fields; engine classes: every field.
			bool all = engine && IsEngineType(t);
			object copy = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			// Mapping the original before its fields keeps shared references and cycles shared in
			// the clone; Unity's serializer, without SerializeReference, gives each field that
			// refers to a plain class its own separate copy.
			if (!t.IsValueType) map[v] = copy;
			for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
				foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && (all || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && Serializable(f.FieldType)))
						f.SetValue(copy, CopyValue(f.GetValue(v), engine, map));
			return copy;
		}

		static bool HasReferences(Type t) =>
			t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(f => !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || HasReferences(f.FieldType)));

		/// <summary>Delegates whose target lies in the copied hierarchy are pointed at the copy.</summary>
		static Delegate Rebind(Delegate d, Dictionary<object, object> map)
		{
			var parts = d.GetInvocationList().Select(p =>
				p.Target != null && map.TryGetValue(p.Target, out var nt) ? Delegate.CreateDelegate(p.GetType(), nt, p.Method) : p).ToArray();
			return Delegate.Combine(parts);
		}
	}
}
