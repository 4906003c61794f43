// Stand-in for the Unity engine (not Unity's code): the copying behind Object.Instantiate (object trees, field values, references into the copied tree remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const int MaxDepth = 7;
		static readonly object Skip = new object();

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject srcGo = original as GameObject;
			Component srcComponent = original as Component;
			if ((object)srcComponent != null)
				srcGo = srcComponent.m_GameObject;

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if ((object)srcGo == null)
				return CloneLoose(original, map);

			Transform src = srcGo.transform;
			GameObject root = CloneTree(src, null, map);
			root.name = srcGo.name + "(Clone)";
			root.transform.m_LocalPosition = place ? position : src.position;
			root.transform.m_LocalRotation = place ? rotation : src.rotation;
			root.transform.m_LocalScale = src.m_LocalScale;

			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component from = pair.Key as Component;
				if ((object)from != null && !(from is Transform))
					CopyFields(from, pair.Value, map, 0);
			}

			Engine.RefreshTree(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(Transform src, Transform parent, Dictionary<object, object> map)
		{
			GameObject s = src.m_GameObject;
			GameObject d = new GameObject(s.name);
			d.m_ActiveSelf = s.m_ActiveSelf;
			d.tag = s.tag;
			d.layer = s.layer;
			d.isStatic = s.isStatic;
			Transform dt = d.transform;
			dt.m_LocalPosition = src.m_LocalPosition;
			dt.m_LocalRotation = src.m_LocalRotation;
			dt.m_LocalScale = src.m_LocalScale;
			if ((object)parent != null)
			{
				dt.m_Parent = parent;
				parent.m_Children.Add(dt);
			}
			map[s] = d;
			map[src] = dt;
			foreach (Component c in s.m_Components.ToArray())
			{
				if (c.m_Destroyed || c is Transform)
					continue;
				Component nc = Engine.CreateComponentRaw(d, c.GetType());
				Behaviour b = c as Behaviour;
				if ((object)b != null)
					((Behaviour)nc).m_Enabled = b.m_Enabled;
				map[c] = nc;
			}
			foreach (Transform child in src.m_Children.ToArray())
				CloneTree(child, dt, map);
			return d;
		}

		// An object outside any GameObject (ScriptableObject, Material, Texture...): a copy of the same type.
		static Object CloneLoose(Object original, Dictionary<object, object> map)
		{
			Type type = original.GetType();
			Object copy = null;
			ConstructorInfo copyCtor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { type }, null);
			if (copyCtor != null)
				copy = (Object)copyCtor.Invoke(new object[] { original });
			else
			{
				if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					copy = (Object)Activator.CreateInstance(type, true);
				else
					copy = Resources.CreateBlank(type);
				if ((object)copy == null)
					throw new ArgumentException("Instantiate: cannot copy an object of type " + type.Name);
				map[original] = copy;
				CopyFields(original, copy, map, 0);
			}
			copy.name = original.name + "(Clone)";
			if (copy is ScriptableObject)
			{
				Engine.SendLifeMessage(copy, "Awake");
				Engine.SendLifeMessage(copy, "OnEnable");
			}
			return copy;
		}

		// ---- fields ----

		struct FieldCopy
		{
			public FieldInfo Field;
			public bool Engine;
		}

		static readonly Dictionary<Type, FieldCopy[]> s_Fields = new Dictionary<Type, FieldCopy[]>();

		// Engine-internal bases whose fields belong to the object model itself.
		static bool IsModelBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(object);
		}

		// Engine types keep all their state; game types keep what Unity would serialize (public or [SerializeField], not readonly, not [NonSerialized]).
		static FieldCopy[] FieldsOf(Type type)
		{
			FieldCopy[] result;
			if (s_Fields.TryGetValue(type, out result))
				return result;
			List<FieldCopy> list = new List<FieldCopy>();
			for (Type t = type; t != null && !IsModelBase(t); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (!engine)
					{
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
							continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
							continue;
					}
					list.Add(new FieldCopy { Field = f, Engine = engine });
				}
			}
			result = list.ToArray();
			s_Fields[type] = result;
			return result;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			foreach (FieldCopy fc in FieldsOf(from.GetType()))
			{
				object v = CopyValue(fc.Field.GetValue(from), map, fc.Engine, depth);
				if (v != Skip)
					fc.Field.SetValue(to, v);
			}
		}

		static bool IsSystemType(Type t)
		{
			return t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal));
		}

		static object CopyValue(object value, Dictionary<object, object> map, bool engine, int depth)
		{
			// A null field of a [Serializable] class type stays null in this stub, unlike Unity,
			// whose serializer gives the copy a new default instance of that class.
			if (value == null)
				return null;
			Object uo = value as Object;
			if ((object)uo != null)
			{
				object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type type = value.GetType();
			if (type.IsValueType || value is string)
				return value;
			if (depth >= MaxDepth)
				return engine ? value : Skip;

			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
					return engine ? array.Clone() : Skip;
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object e = CopyValue(array.GetValue(i), map, engine, depth + 1);
					copy.SetValue(e == Skip ? null : e, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object e = CopyValue(item, map, engine, depth + 1);
					list.Add(e == Skip ? null : e);
				}
				return list;
			}
			if (engine)
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
				{
					IDictionary dict = (IDictionary)Activator.CreateInstance(type);
					foreach (DictionaryEntry entry in (IDictionary)value)
						dict[entry.Key] = CopyValue(entry.Value, map, true, depth + 1);
					return dict;
				}
				return value;
			}
			// game data classes marked [Serializable] are copied by value, as Unity's serializer does; other references are not serialized
			if (!IsSystemType(type) && type.IsDefined(typeof(SerializableAttribute), false))
			{
				// Two fields that refer to one [Serializable] object still share a single copy
				// here, because the map returns the copy already made; Unity's serializer instead
				// gives each field its own separate copy.
				object existing;
				if (map.TryGetValue(value, out existing))
					return existing;
				object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true)
					: RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return Skip;
		}
	}
}
