/*
 * Panel material asset whose GetFileName returns the material's name, or null when none is set.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "Material_", menuName = "ScriptableObjects/MaterialSO", order = 1)]
    public class PanelMaterialSO : BaseClassUI_SO
    {
        protected override string GetFileName()
        {
            if (!material) { return null; }
            return material.name;
        }
    }
}
