// Stand-in for UnityEngine.HideInInspector (engine): hides a serialized field in the editor; no effect at run time.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
