/*
 * Floor part that applies a flooring material, either found by id among the menu's flooring
 * textures or given as an asset, and records the id in a MaterialID component.
 */
using UnityEngine;

namespace Quamelio
{
    public class FloorObject : QuamelioMonoBehaviour
    {
        public void AssignFlooringMaterialByID(string id)
        {
            // The true argument lets the menu be found even while it is inactive.
            CreateMenuItemsUI menu = FindObjectOfType<CreateMenuItemsUI>(true);
            if (menu == null)
            {
                QuamelioLog.LogWarning($"No menu to find the flooring material '{id}' in.", this);
                return;
            }

            foreach (BaseClassUI_SO so in menu.flooringTextures)
            {
                // The first asset with a matching id wins; null entries are skipped, and no match
                // only logs a warning.
                if (so != null && so.id == id)
                {
                    AssignFlooringMaterial(so);
                    return;
                }
            }
            QuamelioLog.LogWarning($"No flooring material has the id '{id}'.", this);
        }

        // The floor's own mesh takes the material (its children hold the quote text).
        public void AssignFlooringMaterial(BaseClassUI_SO so)
        {
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                meshRenderer.material = so.material;
            }

            MaterialID materialID = GetComponent<MaterialID>();
            if (materialID == null)
            {
                // Added on the first assignment, so later assignments reuse the same component.
                materialID = gameObject.AddComponent<MaterialID>();
            }
            materialID.SetID(so.id);
        }
    }
}
