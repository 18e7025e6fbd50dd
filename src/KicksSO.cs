/*
 * Kick asset type whose GetFileName override returns its label_UI.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "Kick_", menuName = "ScriptableObjects/KicksSO", order = 8)]
    public class KicksSO : BaseClassUI_SO
    {
        protected override string GetFileName()
        {
            return label_UI;
        }
    }
}
