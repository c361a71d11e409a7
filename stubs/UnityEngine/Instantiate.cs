// Stand-in for Unity 4's Object.Instantiate: clones a whole object tree the way Unity's
// serialisation does (new script instances, serialized fields copied, references into the tree
// repointed to the clones, engine components' state copied).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).m_GameObject : null);
			if (src == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> pairs = new List<Component>();
			long firstSerial = EngineHost.BeginDefer();
			try
			{
				GameObject clone = CloneTree(src, map, pairs);
				clone.name = src.name + "(Clone)";
				clone.m_Transform.position = position ?? src.m_Transform.position;
				clone.m_Transform.rotation = rotation ?? src.m_Transform.rotation;
				for (int i = 0; i < pairs.Count; i += 2)
					pairs[i + 1].CopyFrom(pairs[i], map);
				return map[original];
			}
			finally
			{
				EngineHost.EndDefer(firstSerial);
			}
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<Component> pairs)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_Transform.CopyPose(src.m_Transform);
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform)
					continue;
				Component d = (Component)Activator.CreateInstance(c.GetType(), true);
				d.m_GameObject = go;
				go.m_Components.Add(d);
				map[c] = d;
				pairs.Add(c);
				pairs.Add(d);
			}
			foreach (Transform child in src.m_Transform.m_Children)
				CloneTree(child.m_GameObject, map, pairs).m_Transform.SetParentKeepLocal(go.m_Transform);
			return go;
		}

		/// <summary>Copies the fields Unity serialises (public or [SerializeField], of a serialisable type).</summary>
		internal static void CopySerializedFields(object src, object dst, Dictionary<Object, Object> map)
		{
			CopyFields(src, dst, src.GetType(), map, 0);
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (IsSerialized(f))
						f.SetValue(dst, CloneValue(f.GetValue(src), f.FieldType, map, depth));
		}

		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
				&& IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsValueType && t.Namespace == "UnityEngine")
				return true;
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || (t.Namespace != null && t.Namespace.StartsWith("System")))
				return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CloneValue(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (v == null)
				return null;
			if (v is Object)
			{
				Object mapped;
				return map.TryGetValue((Object)v, out mapped) ? mapped : v;
			}
			if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Namespace == "UnityEngine"))
				return v;
			if (v is Array)
			{
				Array a = (Array)v, copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(CloneValue(a.GetValue(i), t.GetElementType(), map, depth), i);
				return copy;
			}
			if (v is IList)
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
					list.Add(CloneValue(item, t.GetGenericArguments()[0], map, depth));
				return list;
			}
			// a [Serializable] class or struct: copied by value, as Unity does (to a depth of 7)
			if (depth >= 7)
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			object obj = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, obj, t, map, depth + 1);
			return obj;
		}
	}
}
