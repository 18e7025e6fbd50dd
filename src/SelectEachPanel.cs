/*
 * Gives a wall panel an outline selection highlight and lets its material be swapped. RunAwake
 * builds an Outline_Child object that shares the panel's mesh and carries the renderer, collider
 * and Outline components. It fetches shared outline settings through
 * EventBridge.UX.onGetOutlineSetup and nudges the child off the panel face according to its mask
 * layer. Selecting, clearing and the layout-change pulse all animate OutlineWidth with DOTween,
 * using the settings' width, curves and colors. While enabled, the panel answers flash events with
 * the pulse, and each screenshot event toggles between a screenshot look and its saved material
 * and outline.
 */
using DG.Tweening;
using QuickOutline;
using UnityEngine;

namespace Quamelio
{
    public class SelectEachPanel : QuamelioMonoBehaviour, ISelectable
    {
        [ReadOnlyInInspector]
        [SerializeField]
        private GameObject m_ChildOutline;
        [ReadOnlyInInspector]
        [SerializeField]
        private GameObject m_ChildText;
        [ReadOnlyInInspector]
        [SerializeField]
        private MeshFilter m_MeshOutline;
        [ReadOnlyInInspector]
        [SerializeField]
        private MeshRenderer m_ChildMeshRenderer;
        [ReadOnlyInInspector]
        [SerializeField]
        private MeshRenderer m_MeshRenderer;
        [ReadOnlyInInspector]
        [SerializeField]
        private MeshCollider m_MeshCollider;
        [ReadOnlyInInspector]
        [SerializeField]
        private MeshCollider m_ChildMeshCollider;
        [ReadOnlyInInspector]
        [SerializeField]
        private Outline m_Outline;
        [ReadOnlyInInspector]
        [SerializeField]
        private QuoteText m_QuoteText;
        [ReadOnlyInInspector]
        [SerializeField]
        private TMPro.TMP_Text m_QuoteTMP;
        /// <summary>
        /// Set through onGetOutlineSetup in RunAwake. The selection, clear and pulse methods read
        /// outlineWidth, outlineColors and outlineAnims (indices 0 to 2) from it directly, so
        /// RunAwake must have run with settings available before any of them is called.
        /// </summary>
        [ReadOnlyInInspector]
        [SerializeField]
        private PanelSelectPropertiesSO m_OutlineProperties;

        /// <summary>
        /// OnSelect toggles this flag, while clearing and the pulse reset it. Tween completion
        /// callbacks read it when they fire, so the outline's final enabled state follows the
        /// latest value rather than the value when the tween began.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// Material and outline width saved by one screenshot event so that the next one can
        /// restore them.
        /// </summary>
        private Material tempMaterial;
        private float tempWidth;
        /// <summary>
        /// Flips on every screenshot event: odd calls apply the screenshot look and even calls undo
        /// it.
        /// </summary>
        private bool screenshotSwitch;

        /// <summary>
        /// Local-space distance that moves the outline child off the panel face. RunAwake negates
        /// this field in place for left-mask panels.
        /// </summary>
        private float popoutOffset = 0.01f;

        /// <summary>
        /// Each piece is created only when its serialized reference is empty, so a panel that was
        /// set up before reuses its existing child and components. Must run before OnSelect,
        /// OnClearSelection, OnChangeLayout or screenshot events, which all use m_Outline and
        /// m_OutlineProperties.
        /// </summary>
        public void RunAwake()
        {
            if (m_ChildOutline == null)
            {
                m_ChildOutline = new GameObject("Outline_Child");
                m_ChildOutline.transform.SetParent(transform);
            }
            if (m_MeshOutline == null)
            {
                m_MeshOutline = m_ChildOutline.AddComponent<MeshFilter>();
                // Reading MeshFilter.mesh gives the child this panel's own mesh instance, so the
                // outline follows the panel's geometry. The child collider takes the same mesh
                // below if it has none.
                m_MeshOutline.mesh = GetComponent<MeshFilter>().mesh;
            }
            if (m_MeshRenderer == null)
            {
                m_MeshRenderer = GetComponent<MeshRenderer>();
            }
            if (m_ChildMeshRenderer == null)
            {
                m_ChildMeshRenderer = m_ChildOutline.AddComponent<MeshRenderer>();
            }
            if (m_ChildMeshCollider == null)
            {
                m_ChildMeshCollider = m_ChildOutline.AddComponent<MeshCollider>();
            }
            if (m_MeshCollider == null)
            {
                m_MeshCollider = gameObject.AddComponent<MeshCollider>();
            }
            if (m_Outline == null)
            {
                m_Outline = m_ChildOutline.AddComponent<Outline>();
            }
            if(m_ChildMeshCollider.sharedMesh == null)
            {
                m_ChildMeshCollider.sharedMesh = m_MeshOutline.mesh;
            }

            // Passes the field by ref so the listener can write the shared settings into it;
            // SelectionManager answers with its panelPropertiesSO.
            EventBridge.UX.onGetOutlineSetup.Invoke(ref m_OutlineProperties);

            m_Outline.OutlineMode = Outline.Mode.OutlineVisible;
            // Width starts at zero and the component is disabled, so nothing shows until a
            // selection tween enables it and grows the width.
            m_Outline.OutlineWidth = 0;
            if (m_OutlineProperties != null)
            {
                m_ChildMeshRenderer.material = m_OutlineProperties.outlineMaterial;
                // Color 0 is the normal outline color; the pulse switches to color 1 and back
                // again.
                m_Outline.OutlineColor = m_OutlineProperties.outlineColors[0].value;
            }
            m_Outline.enabled = false;

            // Adjust popout offset depending on the panel type.
            // Set the outline layer according to the gameobject's layer.
            if (gameObject.layer == LayerMask.NameToLayer("BackMask"))
            {
                m_ChildOutline.layer = LayerMask.NameToLayer("BackMask");
                // Back panels move +0.01 along local Z. Left panels use the negated offset and
                // right panels the positive one, both along local X. On any other layer, the child
                // keeps the layer and position it was created with.
                m_ChildOutline.transform.localPosition = new Vector3(0, 0, 0 + popoutOffset);
            }
            else if (gameObject.layer == LayerMask.NameToLayer("LeftMask"))
            {
                popoutOffset = -popoutOffset;
                m_ChildOutline.layer = LayerMask.NameToLayer("LeftMask");
                m_ChildOutline.transform.localPosition = new Vector3(0 + popoutOffset, 0, 0);
            }
            else if (gameObject.layer == LayerMask.NameToLayer("RightMask"))
            {
                m_ChildOutline.layer = LayerMask.NameToLayer("RightMask");
                m_ChildOutline.transform.localPosition = new Vector3(0 + popoutOffset, 0, 0);
            }
        }

        private void OnEnable()
        {
            // Paired with OnDisable, so disabled panels ignore flash and screenshot events.
            EventBridge.UX.onFlashOutlines += OnFlashOutlines;
            EventBridge.Server.onScreenShot += OnScreenShot;
        }

        private void OnDisable()
        {
            EventBridge.UX.onFlashOutlines -= OnFlashOutlines;
            EventBridge.Server.onScreenShot -= OnScreenShot;
        }

        /// <summary>
        /// Toggles selection. Both branches tween from 0 to outlineWidth over 0.25 s, and DOTween
        /// scales that range by the easing curve, so the visible growth or shrink comes from curve
        /// 0 on select and curve 1 on deselect. On deselect the outline stays enabled until the
        /// tween ends, and then takes isSelected as it stands at that moment, so a quick reselect
        /// keeps it shown.
        /// </summary>
        public void OnSelect()
        {
            isSelected = !isSelected;

            if (isSelected)
            {
                m_Outline.enabled = isSelected;

                DOTween.To(TweenSelect, 0, m_OutlineProperties.outlineWidth, 0.25f).SetEase(m_OutlineProperties.outlineAnims[0].value);
            }
            else
            {
                DOTween.To(TweenSelect, 0, m_OutlineProperties.outlineWidth, 0.25f).SetEase(m_OutlineProperties.outlineAnims[1].value).
                        OnComplete(() => { m_Outline.enabled = isSelected;  }
                );
            }
        }

        /// <summary>
        /// Works like the deselect branch of OnSelect but forces the flag to false instead of
        /// toggling it. Calling it on an unselected panel still plays curve 1 and leaves the
        /// outline disabled.
        /// </summary>
        public void OnClearSelection()
        {
            isSelected = false;
            DOTween.To(TweenSelect, 0, m_OutlineProperties.outlineWidth, 0.25f).SetEase(m_OutlineProperties.outlineAnims[1].value).
                OnComplete(() => { m_Outline.enabled = isSelected; }
            );
        }

        // Pulse animation ~ Used to alert the user of changes.
        public void OnChangeLayout()
        {
            // Clears selection first, so the final callback hides the outline unless the panel is
            // reselected during the 0.5 s pulse.
            isSelected = false;

            // Color 1 is optional; with only one color the pulse uses color 0. The closing
            // callback puts color 0 back in either case.
            if (m_OutlineProperties.outlineColors.Length > 1)
            {
                m_Outline.OutlineColor = m_OutlineProperties.outlineColors[1].value;
            }

            m_Outline.enabled = true;
            m_Outline.OutlineWidth = 0;

            // Two chained 0.25 s tweens over the same 0-to-outlineWidth range, eased by curve 0
            // and then curve 2.
            DOTween.To(TweenSelect, 0, m_OutlineProperties.outlineWidth, 0.25f).SetEase(m_OutlineProperties.outlineAnims[0].value).OnComplete(
                () =>
                {
                    DOTween.To(TweenSelect, 0, m_OutlineProperties.outlineWidth, 0.25f).SetEase(m_OutlineProperties.outlineAnims[2].value).OnComplete(
                        () =>
                        {
                            m_Outline.enabled = isSelected;
                            m_Outline.OutlineColor = m_OutlineProperties.outlineColors[0].value;
                        }
                    );
                }
            );
        }

        // Used for direct material assignment ~ Not used at the moment.
        public void OnAssignMaterial(Material material)
        {
            m_MeshRenderer.material = material;
        }

        /// <summary>
        /// Searches the menu's panelTextures for assets whose id equals the given id. Each match
        /// stores the id on this panel's MaterialID and sets the quote text to the asset's label;
        /// if several match, the last one's material is used. When nothing matches, matToAssign
        /// stays null and that null is assigned to the renderer. FindObjectOfType with true also
        /// finds an inactive CreateMenuItemsUI.
        /// </summary>
        public void OnAssignMaterialByID(string id)
        {
            CreateMenuItemsUI menu = FindObjectOfType<CreateMenuItemsUI>(true);
            Material matToAssign = null;
            MaterialID selfID = GetComponent<MaterialID>();

            if (m_QuoteText == null)
            {
                // Searched with inactive children included, so a hidden quote label is still
                // found.
                m_QuoteText = GetComponentInChildren<QuoteText>(true);
            }

            foreach (BaseClassUI_SO SO in menu.panelTextures)
            {
                if (id == SO.id)
                {
                    matToAssign = SO.material;
                    selfID.SetID(id);
                    m_QuoteText.SetQuoteText(SO.label_UI, true);
                }
            }
            m_MeshRenderer.material = matToAssign;
        }

        public bool GetIsSelected() { return isSelected; }
        /// <summary>
        /// Setter that every DOTween call here drives; each tweened value goes straight into
        /// OutlineWidth.
        /// </summary>
        private void TweenSelect(float width) { m_Outline.OutlineWidth = width; }
        private void OnFlashOutlines() { OnChangeLayout(); }
        /// <summary>
        /// Alternates on each screenshot event. The first call saves the material and outline
        /// width, applies the given material, hides the outline and shows the quote text. The next
        /// call restores them and hides the text again, so events must arrive in on/off pairs to
        /// keep the panel in sync.
        /// </summary>
        private void OnScreenShot(Material material)
        {
            screenshotSwitch = !screenshotSwitch;
            
            if (m_QuoteTMP == null)
            {
                // Unlike the QuoteText lookup, this search skips inactive child objects.
                m_QuoteTMP = GetComponentInChildren<TMPro.TMP_Text>();
            }

            if (screenshotSwitch)
            {
                tempMaterial = m_MeshRenderer.material;
                m_MeshRenderer.material = material;
                tempWidth = m_Outline.OutlineWidth;
                TweenSelect(0);
                m_Outline.enabled = false;
                m_QuoteTMP.enabled = true;
            }
            else
            {
                m_MeshRenderer.material = tempMaterial;
                TweenSelect(tempWidth);
                // The outline comes back at its saved width, but only if the panel is still
                // selected.
                m_Outline.enabled = isSelected;
                m_QuoteTMP.enabled = false;
            }
        }
    }
}
