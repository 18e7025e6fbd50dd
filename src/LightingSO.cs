/*
 * Lighting asset type whose GetFileName override returns its label_UI.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "Lighting_", menuName = "ScriptableObjects/LightingSO", order = 9)]
    public class LightingSO : BaseClassUI_SO
    {
        protected override string GetFileName()
        {
            return label_UI;
        }
    }
}
