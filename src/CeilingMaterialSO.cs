/*
 * Ceiling material option asset named after its material. It returns null when no material is
 * assigned or the material has been destroyed.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "Material_", menuName = "ScriptableObjects/CeilingMaterialSO", order = 0)]
    public class CeilingMaterialSO : BaseClassUI_SO
    {
        protected override string GetFileName()
        {
            if (!material)
            {
                return null;
            }

            return material.name;
        }
    }
}
