/*
 * Stores a mobile and a desktop anchored position for one RectTransform. LayoutRepositionerMaster
 * can capture the current position into either slot or move the element to a stored one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio {

    public class LayoutRepositioner : QuamelioMonoBehaviour {

        [SerializeField] private Vector2 mobilePosition;
        [SerializeField] private Vector2 desktopPosition;
        [AutoFindComponent] [ReadOnlyInInspector] [SerializeField] 
        private RectTransform m_RectTransform = null;
        //===================================================

        public void SetToCurrent_Desktop() {
            // Overwrites the stored desktop slot with wherever the element sits now.
            desktopPosition = m_RectTransform.anchoredPosition;
        }

        public void SetToCurrent_Mobile() {
            mobilePosition = m_RectTransform.anchoredPosition;
        }

        public Vector2 GetPosition_Mobile() {
            return mobilePosition;
        }

        public Vector2 GetPosition_Desktop() {
            return desktopPosition;
        }

        public RectTransform GetRectTransform() {
            return m_RectTransform;
        }

        public void SetAnchoredPosition(Vector2 newPos) {
            m_RectTransform.anchoredPosition = newPos;
        }
    }
}
