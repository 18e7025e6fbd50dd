/*
 * Collects the panels of this layout and applies a material to all of them. Only direct children
 * that carry a MeshRenderer count as panels. GetPanels maps each of those renderers to its
 * SelectEachPanel, so both arrays share the same indices.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quamelio
{
    // One wall-panel layout: its children are its panels.
    public class PanelLayoutObject : ElevatorObjectBase
    {
        // The MeshRenderers of the panels, in child order.
        public MeshRenderer[] GetMeshRenderers()
        {
            List<MeshRenderer> renderers = new List<MeshRenderer>();
            // Enumerating a Transform yields only its direct children, so panels nested deeper are
            // not found.
            foreach (Transform child in transform)
            {
                MeshRenderer renderer = child.GetComponent<MeshRenderer>();
                if (renderer != null)
                {
                    renderers.Add(renderer);
                }
            }
            return renderers.ToArray();
        }

        // The panels, index for index with GetMeshRenderers().
        public SelectEachPanel[] GetPanels()
        {
            MeshRenderer[] renderers = GetMeshRenderers();
            SelectEachPanel[] panels = new SelectEachPanel[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                // This entry is null when the renderer's GameObject has no SelectEachPanel;
                // AssignMaterialToPanel skips those entries.
                panels[i] = renderers[i].GetComponent<SelectEachPanel>();
            }
            return panels;
        }

        public void AssignMaterialToPanel(BaseClassUI_SO so)
        {
            foreach (SelectEachPanel panel in GetPanels())
            {
                if (panel != null)
                {
                    // Every panel receives the same id, so all of them take the same material.
                    panel.OnAssignMaterialByID(so.id);
                }
            }
        }
    }
}
