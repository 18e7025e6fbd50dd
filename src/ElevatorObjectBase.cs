using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quamelio
{
    // A cabinet part that is one selectable option: thisBaseSO is the option asset it stands for.
    public class ElevatorObjectBase : QuamelioMonoBehaviour
    {
        [field: QuamelioHeader, SerializeField]
        public BaseClassUI_SO thisBaseSO { get; private set; }

        // Looks the asset of this id up in one of the menu's lists (as SelectEachPanel does for panels) and applies it.
        protected void AssignMaterialByID(Func<CreateMenuItemsUI, List<BaseClassUI_SO>> textures, string kind, string id)
        {
            CreateMenuItemsUI menu = FindObjectOfType<CreateMenuItemsUI>(true);
            if (menu == null)
            {
                QuamelioLog.LogWarning($"No menu to find the {kind} material '{id}' in.", this);
                return;
            }

            foreach (BaseClassUI_SO so in textures(menu))
            {
                if (so != null && so.id == id)
                {
                    AssignMaterial(so.material, id);
                    return;
                }
            }
            QuamelioLog.LogWarning($"No {kind} material has the id '{id}'.", this);
        }

        // Every MeshRenderer of this part takes the material; its MaterialID keeps the id.
        protected void AssignMaterial(Material material, string id)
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
