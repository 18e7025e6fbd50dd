using UnityEngine;

namespace Quamelio
{
    public class CeilingObject : ElevatorObjectBase
    {
        public void AssignMaterialToCeilingByID(string id)
        {
            CreateMenuItemsUI menu = FindObjectOfType<CreateMenuItemsUI>(true);
            if (menu == null)
            {
                QuamelioLog.LogWarning($"No menu to find the ceiling material '{id}' in.", this);
                return;
            }

            foreach (BaseClassUI_SO so in menu.ceilingTextures)
            {
                if (so != null && so.id == id)
                {
                    AssignMaterialToCeiling(so.material, id);
                    return;
                }
            }
            QuamelioLog.LogWarning($"No ceiling material has the id '{id}'.", this);
        }

        public void AssignMaterialToCeiling(Material material, string id)
        {
            foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>(true))
            {
                meshRenderer.material = material;
            }

            MaterialID materialID = GetComponent<MaterialID>();
            if (materialID == null)
            {
                materialID = gameObject.AddComponent<MaterialID>();
            }
            materialID.SetID(id);
        }
    }
}
