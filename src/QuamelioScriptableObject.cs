/*
 * Abstract ScriptableObject base type that adds no members of its own.
 */
using UnityEngine;

namespace Quamelio
{
	public abstract class QuamelioScriptableObject : ScriptableObject
	{
	}
}
