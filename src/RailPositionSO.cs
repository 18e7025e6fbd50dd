/*
 * Rail position asset type whose GetFileName override returns its label_UI.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "RailPosition_", menuName = "ScriptableObjects/RailPositionSO", order = 11)]
    public class RailPositionSO : BaseClassUI_SO
    {
        protected override string GetFileName()
        {
            return label_UI;
        }
    }
}
