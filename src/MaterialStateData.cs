using System.Collections.Generic;

namespace Quamelio
{
    // The material ids (BaseClassUI_SO.id) applied to the panels (one per renderer), the ceiling, the rails and the floor.
    public class MaterialStateData
    {
        public List<string> materialList = new List<string>();
        public string floorMaterial;
        public string ceilingMaterial;
        public string railMaterial;
    }
}
