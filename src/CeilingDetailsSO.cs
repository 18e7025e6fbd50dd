/*
 * Ceiling option asset whose file name is its UI label, the same rule the handrail asset uses.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "Ceiling_", menuName = "ScriptableObjects/CeilingDetailsSO", order = 6)]
    public class CeilingDetailsSO : BaseClassUI_SO
    {
        protected override string GetFileName()
        {
            return label_UI;
        }
    }
}
