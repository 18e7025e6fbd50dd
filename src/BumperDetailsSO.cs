/*
 * Handrail option asset, created from the HandrailDetailsSO menu entry, that takes its file name
 * from its UI label.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "Handrail_", menuName = "ScriptableObjects/HandrailDetailsSO", order = 12)]
    public class BumperDetailsSO : BaseClassUI_SO
    {
        protected override string GetFileName()
        {
            return label_UI;
        }
    }
}
