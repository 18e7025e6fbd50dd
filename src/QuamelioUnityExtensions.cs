using UnityEngine;

namespace Quamelio
{
	public static class QuamelioUnityExtensions
	{
		/// <summary>
		/// Decomposes quaternion into swing and twist components.
		/// </summary>
		/// <param name="rotation"></param>
		/// <param name="axis">Axis direction vector in local space</param>
		/// <param name="swing">Swing of the twist, in degrees</param>
		/// <param name="twist">Twist around the axis, in degrees (negative when turning the other way)</param>
		public static void ToSwingTwist(this Quaternion rotation, Vector3 axis, out float swing, out float twist)
		{
			// Twist keeps the quaternion's vector part projected onto the axis, plus w. Projection
			// means the axis need not be unit length.
			Vector3 twistRotation = Vector3.Project(new Vector3(rotation.x, rotation.y, rotation.z), axis);
			Quaternion twistQuaternion = new Quaternion(twistRotation.x, twistRotation.y, twistRotation.z, rotation.w).normalized;
			twistQuaternion.ToAngleAxis(out twist, out Vector3 twistAxis);
			// ToAngleAxis gives 0..360 around its own axis. The sign flips when that axis opposes
			// the given one.
			if (Vector3.Dot(twistAxis, axis) < 0f) twist = -twist;
			// swing = rotation * inverse(twist)
			(rotation * new Quaternion(-twistQuaternion.x, -twistQuaternion.y, -twistQuaternion.z, twistQuaternion.w)).ToAngleAxis(out swing, out _);
		}

		/// <summary>
		/// Sets the transform and any of its children to a layer
		/// </summary>
		/// <param name="target"></param>
		/// <param name="layer"></param>
		public static void SetLayerRecursively(this Transform target, int layer)
		{
			target.gameObject.layer = layer;
			// Recursion depth equals hierarchy depth.
			foreach (Transform child in target)
			{
				SetLayerRecursively(child, layer);
				child.gameObject.layer = layer;
			}
		}

		public static RectTransform AsRectTransform(this Transform transform)
		{
			// Null when the transform is not a RectTransform.
			return transform as RectTransform;
		}

		public static RectTransform ParentAsRectTransform(this Transform transform)
		{
			return transform.parent as RectTransform;
		}

		/// <summary>
		/// Like WithX commands, but alpha only
		/// </summary>
		/// <param name="color"></param>
		/// <param name="alpha"></param>
		/// <returns></returns>
		public static Color WithAlpha(this Color color, float alpha)
		{
			// Color is a struct, so the caller's value is unchanged.
			Color copy = color;
			copy.a = alpha;
			return copy;
		}
	}
}
