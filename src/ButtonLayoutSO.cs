/*
 * Button layout option asset named after its icon sprite. It returns null when no icon is set or
 * the sprite has been destroyed, which Unity's overloaded bool test reports as false.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "ButtonLayout_", menuName = "ScriptableObjects/ButtonLayoutSO", order = 13)]
    public class ButtonLayoutSO : BaseClassUI_SO
    {
        protected override string GetFileName()
        {
            if (!icon)
            {
                return null;
            }

            return icon.name;
        }
    }
}
