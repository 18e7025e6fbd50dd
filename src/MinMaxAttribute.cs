using System;
using UnityEngine;

namespace Quamelio
{
	// A min/max slider for a Vector2 range in the inspector (drawn by the editor); here it only keeps its limits.
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public class MinMaxAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public MinMaxAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
