/*
 * Holds a snapshot of ten optional cabin items as serialized booleans, shown read-only in the
 * Inspector and reached through plain get/set properties. UpdateToggles fills every flag from
 * GlobalWebData.optionalItems. The asset therefore mirrors the shared web data only as of the last
 * call, and later changes to that data stay unseen until it is called again. Nothing here writes
 * back to the web data.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "AdditionalCabinDetailsSO", menuName = "ScriptableObjects/AdditionalCabinDetailsSO")]
    public class AdditionalCabinDetailsSO : QuamelioScriptableObject
    {
        [SerializeField]
        [ReadOnlyInInspector]
        private bool m_CladDoor;
        public bool cladDoor { get => m_CladDoor; set => m_CladDoor = value; }

        [SerializeField]
        [ReadOnlyInInspector]
        private bool m_CladFrontReturn;
        public bool cladFrontReturn { get => m_CladFrontReturn; set => m_CladFrontReturn = value; }

        [SerializeField]
        [ReadOnlyInInspector]
        private bool m_CladTransom;
        public bool cladTransom { get => m_CladTransom; set => m_CladTransom = value; }

        [SerializeField]
        [ReadOnlyInInspector]
        private bool m_CladDoorPosts;
        public bool cladDoorPosts { get => m_CladDoorPosts; set => m_CladDoorPosts = value; }

        [SerializeField]
        [ReadOnlyInInspector]
        private bool m_IncludePadPins;
        public bool includePadPins { get => m_IncludePadPins; set => m_IncludePadPins = value; }

        [SerializeField]
        [ReadOnlyInInspector]
        private bool m_IncludeProtectivePads;
        public bool includeProtectivePads { get => m_IncludeProtectivePads; set => m_IncludeProtectivePads = value; }

        [SerializeField]
        [ReadOnlyInInspector]
        private bool m_Floor;
        public bool floor { get => m_Floor; set => m_Floor = value; }

        /// <summary>
        /// Kept separately from floor: nothing in this class ties the two together, so they hold
        /// whatever pair of values was last copied in. The same holds for supplyOnly and
        /// supplyInstall.
        /// </summary>
        [SerializeField]
        [ReadOnlyInInspector]
        private bool m_NoFloor;
        public bool noFloor { get => m_NoFloor; set => m_NoFloor = value; }

        [SerializeField]
        [ReadOnlyInInspector]
        private bool m_SupplyOnly;
        public bool supplyOnly { get => m_SupplyOnly; set => m_SupplyOnly = value; }

        [SerializeField]
        [ReadOnlyInInspector]
        private bool m_SupplyInstall;
        public bool supplyInstall { get => m_SupplyInstall; set => m_SupplyInstall = value; }

        /// <summary>
        /// Overwrites each flag with the same-named value from GlobalWebData.optionalItems through
        /// the pass-through properties. Callers must run this before reading the flags if they need
        /// current values.
        /// </summary>
        public void UpdateToggles()
        {
            cladDoor = GlobalWebData.optionalItems.cladDoor;
            cladFrontReturn = GlobalWebData.optionalItems.cladFrontReturn;
            cladTransom = GlobalWebData.optionalItems.cladTransom;
            cladDoorPosts = GlobalWebData.optionalItems.cladDoorPosts;
            includePadPins = GlobalWebData.optionalItems.includePadPins;
            includeProtectivePads = GlobalWebData.optionalItems.includeProtectivePads;
            floor = GlobalWebData.optionalItems.floor;
            noFloor = GlobalWebData.optionalItems.noFloor;
            supplyOnly = GlobalWebData.optionalItems.supplyOnly;
            supplyInstall = GlobalWebData.optionalItems.supplyInstall;
        }
    }
}
