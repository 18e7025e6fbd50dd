/*
 * Screenshot capture settings: an output filename, the camera anchor's rotation and position, a
 * layer mask for what the camera renders, the projection mode, and the output image size in
 * pixels.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "ScreenShotPropertiesSO_", menuName = "ScriptableObjects/ScreenShotPropertiesSO", order = 21)]
    public class ScreenShotPropertiesSO : QuamelioScriptableObject
    {
        [field: SerializeField] public string filename { get; private set; }
        [field: SerializeField] public Quaternion cameraAnchorRotation { get; private set; }
        [field: SerializeField] public Vector3 cameraAnchorPosition { get; private set; }

        [field: SerializeField] public LayerMask cameraLayerMask { get; private set; }
        [field: SerializeField] public bool isOrthographic { get; private set; }
        /// <summary>
        /// Used with isOrthographic; in Unity, orthographic size is half the vertical view height
        /// in world units.
        /// </summary>
        [field: SerializeField] public float orthographicSize { get; private set; }
        /// <summary>
        /// Width and height give the pixel size of the captured image.
        /// </summary>
        [field: SerializeField] public int screenshotWidth { get; private set; }
        [field: SerializeField] public int screenshotHeight { get; private set; }
    }
}
