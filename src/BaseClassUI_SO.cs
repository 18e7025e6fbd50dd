/*
 * Base asset for a selectable menu option, holding a label, material, icon, option type, budget to
 * exclude and an id, all serialized through auto-property backing fields. Subclasses override
 * GetFileName to choose which of these supplies a name, and PublicGetFileName exposes that choice
 * to other code. The base version returns null.
 */
using UnityEngine;

namespace Quamelio
{
    public class BaseClassUI_SO : QuamelioScriptableObject
    {
        [field: SerializeField]
        [field: Delayed]
        [field: QuamelioHeader(null, 0, null, true)]
        public string label_UI { get; set; }

        [field: SerializeField]
        public Material material { get; private set; }

        [field: SerializeField]
        public Sprite icon { get; private set; }

        [field: SerializeField]
        public Option optionType { get; set; }

        [field: SerializeField]
        public Budget budgetToExclude { get; set; }

        /// <summary>
        /// Read-only in the Inspector but publicly settable. SelectEachPanel.OnAssignMaterialByID
        /// compares requested ids against this value to find a panel's material and label.
        /// </summary>
        [field: Space(10)]
        [field: SerializeField]
        [field: ReadOnlyInInspector]
        public string id { get; set; }

        [SerializeField]
        [Space(10)]
        bool autoName = true;

        protected virtual bool GetSetLabelFromName { get { return false; } }

        protected virtual string GetFileName() { return null; }
        public string PublicGetFileName() { return GetFileName(); }
    }
}
