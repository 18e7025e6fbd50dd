/*
 * Outline settings for panel selection: arrays of color and animation-curve assets, an outline
 * material and a width.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "PanelSelectProperties", menuName = "ScriptableObjects/PanelSelectPropertiesSO")]
    public class PanelSelectPropertiesSO : QuamelioScriptableObject
    {
        /// <summary>
        /// outlineColors and outlineAnims are separate arrays, and nothing here ties their lengths
        /// together.
        /// </summary>
        [field: SerializeField] public ColorFieldSO[] outlineColors { get; private set; }
        [field: SerializeField] public AnimationCurveFieldSO[] outlineAnims { get; private set; }
        [field: SerializeField] public Material outlineMaterial { get; private set; }
        [field: SerializeField] public float outlineWidth { get; private set; }
    }
}
