/*
 * Abstract base: subclasses receive the owning object and the field to check.
 */
using System;
using System.Reflection;

namespace Quamelio
{
	public abstract class QuamelioValidateAttribute : Attribute
	{
		public abstract void Validate(object caller, FieldInfo field);
	}
}
