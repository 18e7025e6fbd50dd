/*
 * Adds a Create menu entry for a WeakReferenceAsset subclass that declares no members of its own.
 */
using UnityEngine;

namespace Quamelio {

	[CreateAssetMenu(fileName = "NewSceneReference", menuName = "Quamelio Studios/References/Scene")]
	public class SceneReferenceAsset : WeakReferenceAsset { }
}
