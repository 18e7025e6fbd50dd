/*
 * Applies a handrail material to this rail position, either looked up by id or given directly.
 */
using UnityEngine;

namespace Quamelio
{
    public class RailPositionObject : ElevatorObjectBase
    {
        public void AssignMaterialToRailingByID(string id)
        {
            AssignMaterialByID(menu => menu.handrailTextures, "handrail", id);
        }

        public void AssignMaterialToRailing(Material material, string id)
        {
            AssignMaterial(material, id);
        }
    }
}
