/*
 * Wall asset type whose GetFileName override returns its label_UI.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "Wall_", menuName = "ScriptableObjects/WallsSO", order = 8)]
    public class WallsSO : BaseClassUI_SO
    {
        protected override string GetFileName()
        {
            return label_UI;
        }
    }
}
