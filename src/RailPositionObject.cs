using UnityEngine;

namespace Quamelio
{
    public class RailPositionObject : ElevatorObjectBase
    {
        public void AssignMaterialToRailingByID(string id)
        {
            CreateMenuItemsUI menu = FindObjectOfType<CreateMenuItemsUI>(true);
            if (menu == null)
            {
                QuamelioLog.LogWarning($"No menu to find the handrail material '{id}' in.", this);
                return;
            }

            foreach (BaseClassUI_SO so in menu.handrailTextures)
            {
                if (so != null && so.id == id)
                {
                    AssignMaterialToRailing(so.material, id);
                    return;
                }
            }
            QuamelioLog.LogWarning($"No handrail material has the id '{id}'.", this);
        }

        public void AssignMaterialToRailing(Material material, string id)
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
