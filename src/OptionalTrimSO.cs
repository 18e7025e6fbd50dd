/*
 * Optional trim asset type that adds no members to BaseClassUI_SO.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "OptionalTrimSO", menuName = "ScriptableObjects/OptionalTrimSO")]
    public class OptionalTrimSO : BaseClassUI_SO
    {
        
    }
}
