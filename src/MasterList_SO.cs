/*
 * Holds a serialized list of BaseClassUI_SO assets and a list of string IDs, both public and
 * marked ReadOnlyInInspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "SO_MasterList", menuName = "ScriptableObjects/MasterList", order = 20)]
    public class MasterList_SO : QuamelioScriptableObject
    {
        [SerializeField, ReadOnlyInInspector]
        public List<BaseClassUI_SO> baseSOList = new List<BaseClassUI_SO>();

        [SerializeField, ReadOnlyInInspector]
        public List<string> idList = new List<string>();
    }
}
