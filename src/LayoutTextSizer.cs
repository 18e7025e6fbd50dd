/*
 * Sets the font size of one text component to a mobile or desktop value when
 * LayoutRepositionerMaster switches layouts.
 */
using TMPro;
using UnityEngine;

namespace Quamelio {

    public class LayoutTextSizer : QuamelioMonoBehaviour {

        /// <summary>
        /// Both sizes default to 0 if not set in the inspector.
        /// </summary>
        [SerializeField] private float textSize_Desktop;
        [SerializeField] private float textSize_Mobile;
        [AutoFindComponent] [ReadOnlyInInspector] [SerializeField] 
        private TMP_Text m_Text = null;
        //==============================================================

        public void SetDesktopTextSize() {
            m_Text.fontSize = textSize_Desktop;
        }

        public void SetMobileTextSize() {
            m_Text.fontSize = textSize_Mobile;
        }
    }
}
