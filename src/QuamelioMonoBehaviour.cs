/*
 * Empty MonoBehaviour subclass used as the common base for Quamelio components.
 */
using UnityEngine;

namespace Quamelio
{
	public class QuamelioMonoBehaviour : MonoBehaviour
	{
	}
}
