// Stand-in for Unity's script attributes that the game uses (SerializeField, HideInInspector, RequireComponent).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	// AddComponent adds the required components first
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type_;
		public RequireComponent(Type requiredComponent) { type_ = requiredComponent; }
	}
}
