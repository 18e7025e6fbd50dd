/*
 * Lets a Unity AnimationCurve be created and shared as a project asset.
 */
using UnityEngine;

namespace Quamelio {

	[CreateAssetMenu(fileName = "AnimationCurve", menuName = "Quamelio Studios/Animation Curve")]
	public class AnimationCurveAsset : ClassToAsset<AnimationCurve> { }
}
