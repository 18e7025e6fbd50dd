/*
 * Flooring material asset that adds a FloorColor value, and whose GetFileName returns the assigned
 * material's name.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "Material_", menuName = "ScriptableObjects/FlooringSO", order = 3)]
    public class FlooringMaterialSO : BaseClassUI_SO
    {
        [field: QuamelioHeader(null, 0, "#69BE28FF", true), SerializeField] public FloorColor m_FloorColor { get; private set; }

        protected override string GetFileName()
        {
            // With no material assigned, the method returns null instead of throwing.
            if (!material) { return null; }
            return material.name;
        }
    }
}
