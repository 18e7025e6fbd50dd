/*
 * Panel layout asset whose GetFileName returns its icon sprite's name, or null without an icon.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "Layout_", menuName = "ScriptableObjects/PanelLayoutSO", order = 1)]
    public class PanelLayoutSO : BaseClassUI_SO
    {
        protected override string GetFileName()
        {
            if (!icon) { return null; }
            return icon.name;
        }

        /// <summary>
        /// Returns true here, where the other asset types shown leave it alone.
        /// </summary>
        protected override bool GetSetLabelFromName => true;
    }
}
