/*
 * Wires one button so that each click broadcasts an item prefab and an Option value through the
 * cabinet's all-items event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    public class PopulateMenuFromButtons : QuamelioMonoBehaviour
    {
        [QuamelioHeader]
        [AutoFindComponent(AutoFindMode.Self, false)]
        [ReadOnlyInInspector]
        [SerializeField] Button button;
        [Space(10)]
        [SerializeField] ItemPrefabBaseClass itemTypeForUI;
        [SerializeField] Option optionType;

        private void OnEnable()
        {
            button.onClick.AddListener(OnSetItemType);
        }

        private void OnDisable()
        {
            button.onClick.RemoveListener(OnSetItemType);
        }

        void OnSetItemType()
        {
            // This is invoked without a null check, so at least one handler must be subscribed
            // when the button is clicked.
            EventBridge.Cabinet.onAllItemsEvent.Invoke(itemTypeForUI, optionType);
        }

    }
}
