using System;
using UnityEngine;

namespace Quamelio
{
	// A coloured section header in the inspector (drawn by the editor); here it only keeps its arguments.
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public class QuamelioHeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public readonly int space;
		public readonly string color;
		public readonly bool drawLine;

		public QuamelioHeaderAttribute(string header = null, int space = 0, string color = null, bool drawLine = false)
		{
			this.header = header;
			this.space = space;
			this.color = color;
			this.drawLine = drawLine;
		}
	}
}
