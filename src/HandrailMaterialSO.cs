/*
 * Handrail material asset whose GetFileName returns the material's name, or null when no material
 * is set.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "Material_", menuName = "ScriptableObjects/HandrailMaterialSO", order = 4)]
    public class HandrailMaterialSO : BaseClassUI_SO
    {
        protected override string GetFileName()
        {
            if (!material) { return null; }
            return material.name;
        }
    }
}
