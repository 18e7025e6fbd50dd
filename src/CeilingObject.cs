/*
 * Cabinet ceiling part that applies a material, either found by id among the menu's ceiling
 * textures or passed in directly.
 */
using UnityEngine;

namespace Quamelio
{
    public class CeilingObject : ElevatorObjectBase
    {
        public void AssignMaterialToCeilingByID(string id)
        {
            AssignMaterialByID(menu => menu.ceilingTextures, "ceiling", id);
        }

        public void AssignMaterialToCeiling(Material material, string id)
        {
            AssignMaterial(material, id);
        }
    }
}
