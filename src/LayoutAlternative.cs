/*
 * Switches between two hand-picked sets of scene objects for a desktop or a mobile layout. Each
 * public method deactivates every object of the other set before activating its own set. Nothing
 * here decides which layout applies, so the caller must choose.
 */
using System.Collections.Generic;
using Quamelio;
using UnityEngine;

namespace Quamelio
{
    public class LayoutAlternative : QuamelioMonoBehaviour
    {
        [SerializeField] private List<GameObject> mobileObjects;
        [SerializeField] private List<GameObject> desktopObjects;
        
        public void SetToDesktopLayout()
        {
            // Empty lists skip their loop, so a layout with no objects on one side still switches
            // the other side.
            if (mobileObjects.Count > 0)
            {
                foreach (var mobileObj in mobileObjects)
                {
                    mobileObj.SetActive(false);
                }
            }

            if (desktopObjects.Count > 0)
            {
                foreach (var deskObject in desktopObjects)
                {
                    deskObject.SetActive(true);
                }
            }
        }

        public void SetToMobileLayout()
        {
            // This mirrors SetToDesktopLayout: the mobile set is enabled and the desktop set is
            // disabled.
            if (mobileObjects.Count > 0)
            {
                foreach (var mobileObj in mobileObjects)
                {
                    mobileObj.SetActive(true);
                }
            }

            if (desktopObjects.Count > 0)
            {
                foreach (var deskObject in desktopObjects)
                {
                    deskObject.SetActive(false);
                }
            }
        }
    }
}
