using System;

namespace Quamelio
{
    // One cabinet object's saved state: where it is under its CabinetManager, whether it is shown, and its MaterialID.
    [Serializable]
    public class MaterialObjectState
    {
        public string path;
        public bool isActive;
        public string materialID;
    }
}
