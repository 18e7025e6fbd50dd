/*
 * Asset holding one Color value, serialized through the backing field and read-only to other
 * classes.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "Color_", menuName = "ScriptableObjects/ColorFieldSO")]
    public class ColorFieldSO : QuamelioScriptableObject
    {
        [field: SerializeField]
        public Color value { get; private set; }
    }
}
