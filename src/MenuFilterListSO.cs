/*
 * Holds a list of UI assets plus a flag: when true, the menu shows only the listed assets; when
 * false, it shows everything except them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "MenuFilterListSO", menuName = "ScriptableObjects/MenuFilterListSO")]
    public class MenuFilterListSO : QuamelioScriptableObject
    {
        [field: SerializeField] public List<BaseClassUI_SO> filteredMenuSOList { get; private set; }
        [SerializeField, Tooltip("If True, menu displays ONLY what's set in filtered List.\nIf False, menu doesn't display what's in filtered List.")] public bool filterByAllowed;
    }
}
