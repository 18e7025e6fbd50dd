/*
 * Recolours one Graphic on the same object with one of two colours set in the Inspector, for
 * desktop or mobile.
 */
using Quamelio;
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    public class LayoutColor : QuamelioMonoBehaviour
    {
        [SerializeField] private Color desktopColor;
        [SerializeField] private Color mobileColor;
        
        
        /// <summary>
        /// Found on this object by the auto-find attribute; both setters assume it was found.
        /// </summary>
        [AutoFindComponent(AutoFindMode.Self, false)]
        [SerializeField, ReadOnlyInInspector] Graphic m_Graphic;

        public void SetDesktopColor()
        {
            m_Graphic.color = desktopColor;
        }

        public void SetMobileColor()
        {
            m_Graphic.color = mobileColor;
        }
    }
}
