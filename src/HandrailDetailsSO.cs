/*
 * Handrail details asset type whose GetFileName override returns its label_UI.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "Handrail_", menuName = "ScriptableObjects/HandrailDetailsSO", order = 5)]
    public class HandrailDetailsSO : BaseClassUI_SO
    {
        protected override string GetFileName()
        {
            return label_UI;
        }
    }
}
