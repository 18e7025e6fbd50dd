/*
 * Asset storing one UI ColorBlock, the tint set that Selectable controls use for their states;
 * only this class can replace it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "ColorBlock_", menuName = "ScriptableObjects/ColorBlockSO", order = 2)]
    public class ColorBlockVariableSO : QuamelioScriptableObject
    {
        [field: SerializeField]
        public ColorBlock colorBlock { get; private set; }
    }
}
