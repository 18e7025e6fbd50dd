/*
 * Switches one horizontal or vertical layout group between a mobile and a desktop set of settings.
 * Each set is stored in a LayoutGroupAssetSO. LayoutRepositionerMaster calls the two public
 * methods on every instance when the layout changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio {

    public class LayoutGroupAlternative : QuamelioMonoBehaviour {

        [SerializeField] private LayoutGroupAssetSO layoutGroupAsset_Mobile = null;
        [SerializeField] private LayoutGroupAssetSO layoutGroupAsset_Desktop = null;

        [AutoFindComponent] [ReadOnlyInInspector] [SerializeField]
        private HorizontalOrVerticalLayoutGroup m_LayoutGroup = null;
        //==========================================================

        public void SetLayoutGroupParameters_Mobile() {
            SetLayoutGroupParameters(layoutGroupAsset_Mobile);
        }

        public void SetLayoutGroupParameters_Desktop() {
            SetLayoutGroupParameters(layoutGroupAsset_Desktop);
        }

        /// <summary>
        /// Copies all ten spacing, alignment, child-size, child-scale and force-expand settings
        /// from the asset onto the layout group found by AutoFind. Settings not listed here stay as
        /// they were on the group.
        /// </summary>
        private void SetLayoutGroupParameters(LayoutGroupAssetSO layoutGroupAsset) {
            m_LayoutGroup.padding                = layoutGroupAsset.padding;
            m_LayoutGroup.spacing                = layoutGroupAsset.spacing;
            m_LayoutGroup.childAlignment         = layoutGroupAsset.childAlignment;
            m_LayoutGroup.reverseArrangement     = layoutGroupAsset.reverseArrangment;
            m_LayoutGroup.childControlWidth      = layoutGroupAsset.controlChildSizeWidth;
            m_LayoutGroup.childControlHeight     = layoutGroupAsset.controlChildSizeHeight;
            m_LayoutGroup.childScaleWidth        = layoutGroupAsset.useChildScaleWidth;
            m_LayoutGroup.childScaleHeight       = layoutGroupAsset.useChildScaleHeight;
            m_LayoutGroup.childForceExpandWidth  = layoutGroupAsset.childForceExpandWidth;
            m_LayoutGroup.childForceExpandHeight = layoutGroupAsset.childForceExpandHeight;
        }
    }
}
