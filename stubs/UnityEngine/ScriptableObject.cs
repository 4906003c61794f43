// Stand-in for the Unity engine (not Unity's code): ScriptableObject (plain data objects; CreateInstance sends Awake and OnEnable).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		/// <summary>
		/// Unity warns when this is made with new; this stub gives no warning.
		/// </summary>
		public ScriptableObject()
		{
			Engine.s_ScriptableObjects.Add(this);
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("Instance of " + (type == null ? "null" : type.Name) + " couldn't be created.");
				return null;
			}
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.SendLifeMessage(so, "Awake");
			Engine.SendLifeMessage(so, "OnEnable");
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
