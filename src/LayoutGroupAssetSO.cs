/*
 * Stores layout settings whose names match the properties of Unity's horizontal and vertical
 * layout groups: padding, spacing, child alignment, reverse arrangement, and per-axis flags for
 * control size, use scale and force expand.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "LayoutGroupAssetSO", menuName = "ScriptableObjects/LayoutGroupAssetSO", order = 27)]
    public class LayoutGroupAssetSO : QuamelioScriptableObject
    {
        /// <summary>
        /// RectOffset holds left, right, top and bottom padding.
        /// </summary>
        [field: SerializeField] public RectOffset padding { get; private set; }
        [field: SerializeField] public float spacing { get; private set; }
        [field: SerializeField] public TextAnchor childAlignment { get; private set; }
        [field: SerializeField] public bool reverseArrangment { get; private set; }
        /// <summary>
        /// Each flag comes as a Width/Height pair, one value for each axis.
        /// </summary>
        [field: SerializeField] public bool controlChildSizeWidth { get; private set; }
        [field: SerializeField] public bool controlChildSizeHeight { get; private set; }
        [field: SerializeField] public bool useChildScaleWidth { get; private set; }
        [field: SerializeField] public bool useChildScaleHeight { get; private set; }
        [field: SerializeField] public bool childForceExpandWidth { get; private set; }
        [field: SerializeField] public bool childForceExpandHeight { get; private set; }
    }
}
