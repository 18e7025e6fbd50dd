/*
 * A selectable variant that can paint an alternate graphic and gives the label a separate off
 * colour from a second colour block. When on, the label keeps the base block's pressed colour.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Quamelio
{
    public class SelectableUI_AltText : SelectableUIBase
    {
        [QuamelioHeader]
        [SerializeField] ColorBlockVariableSO altColorBlockSO;
        [SerializeField] Graphic altSelectableGraphic;

        protected override void OnEnable()
        {
            // The target graphic is swapped before base.OnEnable, so the base's initial colour
            // paint lands on the alternate graphic.
            if (altSelectableGraphic != null)
            {
                SetTargetGraphic(altSelectableGraphic);
            }

            base.OnEnable();
        }

        protected override void OnToggleChanged(bool value)
        {
            base.OnToggleChanged(value);

            if (GetLabel() != null)
            {
                // The label is overwritten after the base has set it, so off uses the alternate
                // block's normal colour.
                if (!value)
                {
                    GetLabel().color = altColorBlockSO.colorBlock.normalColor;
                }
            }
        }

        protected override void DoSetIsOnWithoutNotify(bool value)
        {
            base.DoSetIsOnWithoutNotify(value);

            // This repeats the toggle override for silent state changes, so restored states get
            // the same label colour.
            if (GetLabel() != null)
            {
                if (!value)
                {
                    GetLabel().color = altColorBlockSO.colorBlock.normalColor;
                }
            }
        }
    }
}
