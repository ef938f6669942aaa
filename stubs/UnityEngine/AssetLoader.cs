// Stands in for the Unity 3.x engine: loading of serialized assets (Assets/<path>.json) and copying of serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Assets
	{
		static Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static Dictionary<string, Type> types = new Dictionary<string, Type>();
		static Dictionary<Type, List<FieldInfo>> serialized = new Dictionary<Type, List<FieldInfo>>();
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(GameObject), typeof(Transform) };
		static readonly JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static void Clear() { cache.Clear(); }

		internal static Type FindType(string name)
		{
			Type t;
			if (types.TryGetValue(name, out t)) return t;
			foreach (string a in new[] { "Assembly-CSharp", "Assembly-CSharp-firstpass", "EZGUI" })
				try { Assembly.Load(a); } catch (Exception) { }
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				if ((t = asm.GetType(name) ?? (asm == engine ? asm.GetType("UnityEngine." + name) : null)) != null) break;
			if (t == null) Debug.LogError("Type not found: " + name);
			return types[name] = t;
		}

		internal static object Create(Type t)
		{
			if (t.IsValueType || t.GetConstructor(Declared, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static Object Load(string path)
		{
			Object o;
			if (cache.TryGetValue(path, out o)) return o;
			// Assets come from JSON text files under Engine.AssetsFolder, not from Unity's built
			// asset data; as with Unity's Resources.Load, a missing path gives null and a path
			// already loaded gives the same cached object again.
			string file = Path.Combine(Engine.AssetsFolder, path + ".json");
			if (!File.Exists(file)) return null;
			JsonElement root = JsonDocument.Parse(File.ReadAllText(file), options).RootElement, type;
			if (root.TryGetProperty("type", out type))
			{
				o = (Object)Create(FindType(type.GetString()));
				o.name = Path.GetFileName(path);
				cache[path] = o;
				Fill(o, root, null);
				return o;
			}
			var pending = new List<KeyValuePair<Component, JsonElement>>();
			GameObject go = Build(root, null, pending);
			cache[path] = go;
			foreach (var p in pending) Fill(p.Key, p.Value, go);
			return go;
		}

		// A prefab asset is a template: not in the world, no messages.
		static GameObject Build(JsonElement e, Transform parent, List<KeyValuePair<Component, JsonElement>> pending)
		{
			JsonElement v;
			var go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "", true);
			if (e.TryGetProperty("active", out v)) go._active = v.GetBoolean();
			if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			Transform t = go.transform;
			if (parent != null) { t._parent = parent; parent.children.Add(t); }
			if (e.TryGetProperty("position", out v)) t.localPosition = Vec(v);
			if (e.TryGetProperty("rotation", out v)) t.localEulerAngles = Vec(v);
			if (e.TryGetProperty("scale", out v)) t.localScale = Vec(v);
			if (e.TryGetProperty("components", out v))
				foreach (JsonElement c in v.EnumerateArray())
				{
					Type ct = FindType(c.GetProperty("type").GetString());
					pending.Add(new KeyValuePair<Component, JsonElement>(ct == typeof(Transform) ? t : go.Attach(ct), c));
				}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement c in v.EnumerateArray()) Build(c, t, pending);
			return go;
		}

		static Vector3 Vec(JsonElement v) { return new Vector3(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle()); }

		static void Fill(object target, JsonElement e, GameObject root)
		{
			Type t = target.GetType();
			foreach (JsonProperty p in e.EnumerateObject())
			{
				if (p.Name == "type") continue;
				FieldInfo f = FindField(t, p.Name);
				// A writable property is set when no field of that name exists, which Unity's
				// serialization never does, since it stores fields only.
				PropertyInfo pi = f == null ? t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
				if (f != null) f.SetValue(target, Value(p.Value, f.FieldType, root));
				else if (pi != null && pi.CanWrite) pi.SetValue(target, Value(p.Value, pi.PropertyType, root));
				else Debug.LogWarning("Asset field not found: " + t.Name + "." + p.Name);
			}
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Declared);
				if (f != null) return f;
			}
			return null;
		}

		static object Value(JsonElement v, Type t, GameObject root)
		{
			JsonElement x;
			switch (v.ValueKind)
			{
				case JsonValueKind.Null: return t.IsValueType ? Activator.CreateInstance(t) : null;
				case JsonValueKind.True: case JsonValueKind.False: return v.GetBoolean();
				case JsonValueKind.String:
					if (t.IsEnum) return Enum.Parse(t, v.GetString());
					return t == typeof(string) ? v.GetString() : Convert.ChangeType(v.GetString(), t, CultureInfo.InvariantCulture);
				case JsonValueKind.Number:
					if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
					return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
				case JsonValueKind.Array:
					Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
					var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
					foreach (JsonElement item in v.EnumerateArray()) list.Add(Value(item, et, root));
					if (!t.IsArray) return list;
					Array arr = Array.CreateInstance(et, list.Count);
					list.CopyTo(arr, 0);
					return arr;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (v.TryGetProperty("asset", out x)) return Coerce(Load(x.GetString()), t);
				if (v.TryGetProperty("ref", out x))
				{
					Transform tr = root == null ? null : x.GetString() == "" ? root.transform : root.transform.Find(x.GetString());
					if (tr == null) { Debug.LogWarning("Asset ref not found: " + x.GetString()); return null; }
					return Coerce(v.TryGetProperty("component", out x) ? (Object)tr.gameObject.GetComponent(FindType(x.GetString())) : tr.gameObject, t);
				}
				if (v.TryGetProperty("type", out x)) t = FindType(x.GetString());
			}
			if ((t == typeof(byte[]) || t == typeof(string)) && v.TryGetProperty("file", out x))
			{
				byte[] bytes = File.ReadAllBytes(Path.Combine(Engine.AssetsFolder, x.GetString()));
				return t == typeof(string) ? (object)Encoding.UTF8.GetString(bytes) : bytes;
			}
			object inst = Create(t);
			Fill(inst, v, root);
			return inst;
		}

		static Object Coerce(Object o, Type t)
		{
			if (o == null || t.IsInstanceOfType(o)) return o;
			GameObject g = o is Component ? ((Component)o).gameObject : o as GameObject;
			if (g == null) return null;
			if (t == typeof(GameObject)) return g;
			return typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : null;
		}

		// Instantiate copies what Unity serializes: public and [SerializeField] fields of serializable types
		// (every field of the engine's own types); references into the copied hierarchy go to the copies.
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Serialized(src.GetType())) f.SetValue(dst, CloneValue(f.GetValue(src), map));
		}

		static List<FieldInfo> Serialized(Type type)
		{
			List<FieldInfo> list;
			if (serialized.TryGetValue(type, out list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (t.Assembly == engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))))
						list.Add(f);
			return serialized[type] = list;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && t.Assembly == engine)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object CloneValue(object v, Dictionary<Object, Object> map)
		{
			// A null reference to a class instance stays null in the copy, whereas Unity's
			// serializer cannot hold null for a serializable custom class and gives such a field a
			// fresh instance.
			if (v == null) return null;
			var o = v as Object;
			if ((object)o != null) { Object r; return map.TryGetValue(o, out r) ? r : o; }
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.Assembly == engine) return v;
			var a = v as Array;
			if (a != null)
			{
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(CloneValue(a.GetValue(i), map), i);
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) l.Add(CloneValue(x, map));
				return l;
			}
			if (!Serializable(t)) return v;
			object copy = Create(t);
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
