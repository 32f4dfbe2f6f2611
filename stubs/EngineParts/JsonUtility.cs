// Stand-in for Unity's JsonUtility over System.Text.Json: public and [SerializeField] fields of [Serializable] types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
#pragma warning disable SYSLIB0050 // IsNotSerialized / TypeAttributes.Serializable mirror Unity's own markers

namespace UnityEngine
{
	/// <summary>Fields only (no properties), base-class fields first; [NonSerialized], static, readonly and
	/// UnityEngine.Object-typed fields are skipped, as are types Unity cannot serialize (dictionaries, delegates...).
	/// FromJson constructs the object (so initialisers of members missing in the JSON stay) and sets the
	/// members present; enums are numbers; a JSON string is not read into a number field.</summary>
	public static class JsonUtility
	{
		const int MaxDepth = 10;

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			try
			{
				using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				{
					if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
					// Any type is constructed here, including UnityEngine.Object types, for which
					// Unity's FromJson throws and FromJsonOverwrite must be used instead.
					return Populate(Activator.CreateInstance(type, true), doc.RootElement);
				}
			}
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, 0);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			var chain = new List<Type>();
			for (; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
			foreach (var c in chain)
				foreach (var f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && Supported(f.FieldType))
						yield return f;
		}

		static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}

		static bool Custom(Type t)
		{
			return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsPrimitive && !t.IsEnum
				&& !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		static bool Supported(Type t)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (typeof(Object).IsAssignableFrom(t)) return false;
			var e = ElementType(t);
			if (e != null) return ElementType(e) == null && Supported(e);
			return Custom(t);
		}

		static object Populate(object obj, JsonElement el)
		{
			foreach (var f in Fields(obj.GetType()))
			{
				JsonElement v;
				if (el.TryGetProperty(f.Name, out v)) f.SetValue(obj, Read(f.FieldType, v, f.GetValue(obj)));
			}
			return obj;
		}

		static object Read(Type t, JsonElement v, object existing)
		{
			var k = v.ValueKind;
			if (t == typeof(string))
				return k == JsonValueKind.String ? v.GetString() : k == JsonValueKind.Number ? v.GetRawText() : k == JsonValueKind.Null ? null : existing;
			if (t == typeof(bool)) return k == JsonValueKind.True ? true : k == JsonValueKind.False ? (object)false : existing;
			if (t.IsPrimitive || t.IsEnum)
			{
				if (k != JsonValueKind.Number) return existing;
				if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
				long l;
				decimal d = v.TryGetInt64(out l) ? l : (decimal)Math.Truncate(v.GetDouble());
				var u = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
				object n = Convert.ChangeType(d, u, CultureInfo.InvariantCulture);
				return t.IsEnum ? Enum.ToObject(t, n) : n;
			}
			var et = ElementType(t);
			if (et != null)
			{
				var items = k == JsonValueKind.Array ? v.EnumerateArray().Select(x => Read(et, x, Default(et))).ToList() : new List<object>();
				if (k != JsonValueKind.Array && k != JsonValueKind.Null) return existing;
				if (t.IsArray)
				{
					var a = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
					return a;
				}
				var list = (IList)Activator.CreateInstance(t);
				foreach (var x in items) list.Add(x);
				return list;
			}
			if (k == JsonValueKind.Object) return Populate(Activator.CreateInstance(t, true), v);
			return k == JsonValueKind.Null ? Activator.CreateInstance(t, true) : existing;
		}

		static object Default(Type t)
		{
			return t.IsValueType ? Activator.CreateInstance(t) : null;
		}

		static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			if (depth <= MaxDepth)
				foreach (var f in Fields(obj.GetType()))
				{
					w.WritePropertyName(f.Name);
					WriteValue(w, f.FieldType, f.GetValue(obj), depth);
				}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
		{
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t == typeof(float)) w.WriteNumberValue((float)v);
			else if (t == typeof(double)) w.WriteNumberValue((double)v);
			else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
			else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
			else if (ElementType(t) != null)
			{
				w.WriteStartArray();
				if (v != null) foreach (var x in (IEnumerable)v) WriteValue(w, ElementType(t), x, depth);
				w.WriteEndArray();
			}
			else WriteObject(w, v ?? Activator.CreateInstance(t, true), depth + 1);
		}
	}
}
