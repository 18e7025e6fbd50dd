/*
 * Asset holding a cabinet title and a button label, both serialized through auto-property backing
 * fields and settable only within the class.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "CabinetDetailsSO", menuName = "ScriptableObjects/CabinetDetailsSO")]
    public class CabinetDetailsSO : QuamelioScriptableObject
    {
        [field: SerializeField]
        public string title { get; private set; }

        [field: SerializeField]
        public string buttonLabel { get; private set; }
    }
}
