/*
 * Door asset type whose GetFileName override returns its label_UI.
 */
using UnityEngine;

namespace Quamelio
{
    [CreateAssetMenu(fileName = "Door_", menuName = "ScriptableObjects/DoorsSO", order = 7)]
    public class DoorsSO : BaseClassUI_SO
    {
        protected override string GetFileName()
        {
            return label_UI;
        }
    }
}
