/*
 * Asset holding one AnimationCurve, serialized through the auto-property's backing field; only
 * this class can replace it.
 */
using UnityEngine;


namespace Quamelio
{
    [CreateAssetMenu(fileName = "AnimCurve_", menuName = "ScriptableObjects/AnimationCurveFieldSO")]
    public class AnimationCurveFieldSO : QuamelioScriptableObject
    {
        [field: SerializeField]
        public AnimationCurve value { get; private set; }
    }
}
