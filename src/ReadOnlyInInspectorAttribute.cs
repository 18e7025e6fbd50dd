using System;
using UnityEngine;

namespace Quamelio
{
	// Shows the field greyed out in the inspector (drawn by the editor).
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public class ReadOnlyInInspectorAttribute : PropertyAttribute
	{
	}
}
