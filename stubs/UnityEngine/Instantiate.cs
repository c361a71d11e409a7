// Stand-in for Unity 4's Object.Instantiate: clones a whole object tree the way Unity's
// serialisation does (new script instances, serialized fields copied, references into the tree
// repointed to the clones, engine components' state copied).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).m_GameObject : null);
			// Only GameObjects and Components can be cloned here; any other Object, such as a
			// Material, throws ArgumentException, unlike Unity, which clones it.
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

		/// <summary>Copies the fields Unity serialises (public, of a serialisable type).</summary>
		internal static void CopySerializedFields(object src, object dst, Dictionary<Object, Object> map)
		{
			CopyFields(src, dst, src.GetType(), map);
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (IsSerialized(f))
						f.SetValue(dst, CloneValue(f.GetValue(src), f.FieldType, map));
		}

		static bool IsSerialized(FieldInfo f)
		{
			// This stub skips private fields marked [SerializeField], arrays and custom
			// [Serializable] classes, unlike Unity, which serialises all three.
			return !f.IsInitOnly && !f.IsLiteral && f.IsPublic && IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableType(t.GetGenericArguments()[0]);
			return t.IsValueType && t.Namespace == "UnityEngine";
		}

		static object CloneValue(object v, Type t, Dictionary<Object, Object> map)
		{
			if (v == null)
				return null;
			if (v is Object)
			{
				Object mapped;
				return map.TryGetValue((Object)v, out mapped) ? mapped : v;
			}
			if (v is IList)
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
					list.Add(CloneValue(item, t.GetGenericArguments()[0], map));
				return list;
			}
			return v;
		}
	}
}
