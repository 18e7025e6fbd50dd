/*
 * Applies the mobile or desktop arrangement across every layout helper in the open scenes. This
 * covers repositioners, layout alternatives, colours, layout-group settings and text sizes. Each
 * switch method gathers all instances, including inactive ones, and calls their matching
 * per-layout method. Awake applies the layout chosen by Main.layout. The SetAllToCurrent methods
 * go the other way: they record each repositioner's current position as that layout's stored
 * value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quamelio {

    public class LayoutRepositionerMaster : QuamelioMonoBehaviour {

        private void Awake() {
            // A layout that is neither Desktop nor Mobile leaves everything as it is.
            if (Main.layout == Layout.Desktop) { SwitchToDesktop(); }
            else if (Main.layout == Layout.Mobile) { SwitchToMobile(); }
        }

        public void SwitchToDesktop() {
            // Passing true includes inactive objects, so hidden panels are arranged too and look
            // right once shown. Every call rescans the scene.
            List<LayoutRepositioner> repList = new List<LayoutRepositioner>(FindObjectsOfType<LayoutRepositioner>(true));
            List<LayoutAlternative> altList = new List<LayoutAlternative>(FindObjectsOfType<LayoutAlternative>(true));
            List<LayoutColor> colList = new List<LayoutColor>(FindObjectsOfType<LayoutColor>(true));
            List<LayoutGroupAlternative> lgaList = new List<LayoutGroupAlternative>(FindObjectsOfType<LayoutGroupAlternative>(true));
            List<LayoutTextSizer> ltsList = new List<LayoutTextSizer>(FindObjectsOfType<LayoutTextSizer>(true));

            if (repList.Count > 0) {
                foreach (LayoutRepositioner rep in repList) {
                    // Moves the element to its stored desktop position, not its current one.
                    rep.SetAnchoredPosition(rep.GetPosition_Desktop());
                }
            }
            if (altList.Count > 0) {
                foreach (LayoutAlternative alt in altList) {
                    alt.SetToDesktopLayout();
                }
            }
            if (colList.Count > 0) {
                foreach (LayoutColor color in colList) {
                    color.SetDesktopColor();
                }
            }
            if (lgaList.Count > 0) {
                foreach (LayoutGroupAlternative lga in lgaList) {
                    lga.SetLayoutGroupParameters_Desktop();
                }
            }
            if (ltsList.Count > 0) {
                foreach (LayoutTextSizer lts in ltsList) {
                    lts.SetDesktopTextSize();
                }
            }
        }

        public void SwitchToMobile() {
            List<LayoutRepositioner> repList = new List<LayoutRepositioner>(FindObjectsOfType<LayoutRepositioner>(true));
            List<LayoutAlternative> altList = new List<LayoutAlternative>(FindObjectsOfType<LayoutAlternative>(true));
            List<LayoutColor> colList = new List<LayoutColor>(FindObjectsOfType<LayoutColor>(true));
            List<LayoutGroupAlternative> lgaList = new List<LayoutGroupAlternative>(FindObjectsOfType<LayoutGroupAlternative>(true));
            List<LayoutTextSizer> ltsList = new List<LayoutTextSizer>(FindObjectsOfType<LayoutTextSizer>(true));

            if (repList.Count > 0) {
                foreach (LayoutRepositioner rep in repList) {
                    // Moves the element to its stored mobile position.
                    rep.SetAnchoredPosition(rep.GetPosition_Mobile());
                }
            }
            if (altList.Count > 0) {
                foreach (LayoutAlternative alt in altList) {
                    alt.SetToMobileLayout();
                }
            }
            if (colList.Count > 0) {
                foreach (LayoutColor color in colList) {
                    color.SetMobileColor();
                }
            }
            if (lgaList.Count > 0) {
                foreach (LayoutGroupAlternative lga in lgaList) {
                    lga.SetLayoutGroupParameters_Mobile();
                }
            }
            if (ltsList.Count > 0) {
                foreach (LayoutTextSizer lts in ltsList) {
                    lts.SetMobileTextSize();
                }
            }
        }
        //=========================================================================

        public void SetAllToCurrent_Desktop() {
            List<LayoutRepositioner> repList = new List<LayoutRepositioner>(FindObjectsOfType<LayoutRepositioner>(true));

            if (repList.Count > 0) {
                foreach (LayoutRepositioner rep in repList) {
                    // Example: an element sitting at (120, -40) gets desktopPosition (120, -40),
                    // and a later SwitchToDesktop returns it there.
                    rep.SetToCurrent_Desktop();
                }
            }
        }

        public void SetAllToCurrent_Mobile() {
            List<LayoutRepositioner> repList = new List<LayoutRepositioner>(FindObjectsOfType<LayoutRepositioner>(true));

            if (repList.Count > 0) {
                foreach (LayoutRepositioner rep in repList) {
                    // Records the current position as the mobile value, including for inactive
                    // elements.
                    rep.SetToCurrent_Mobile();
                }
            }
        }
    }
}
