// Stand-in for the Unity engine (not Unity's code): the script attributes (RequireComponent is acted on by AddComponent; the others only mark).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class AddComponentMenu : Attribute
	{
		public readonly string componentMenu;

		public AddComponentMenu(string menuName)
		{
			componentMenu = menuName;
		}
	}
}
