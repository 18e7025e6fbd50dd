/*
 * Paints a Selectable and its optional child label from a shared colour-block asset. The pressed
 * colour marks the on state and the normal colour marks the off state. When the Selectable is a
 * Toggle, its value changes drive the colours, and subclasses can extend this through the virtual
 * hooks. Other code can recolour without firing events through SetIsOnWithoutNotify. That method
 * only updates the colours and leaves the toggle's value as it is.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Quamelio
{
    public class SelectableUIBase : QuamelioMonoBehaviour
    {
        [QuamelioHeader]
        [AutoFindComponent(AutoFindMode.Self, true)]
        [ReadOnlyInInspector]
        [SerializeField] Selectable selectable;
        [AutoFindComponent(AutoFindMode.Child, true)]
        [ReadOnlyInInspector]
        [SerializeField] TMP_Text label;
        [Space(10)]
        [SerializeField] ColorBlockVariableSO colorBlockSO;

        Graphic normalGraphic;
        protected virtual void OnEnable()
        {
            // The asset's colour block replaces the Selectable's own colours each time the
            // component is enabled.
            selectable.colors = colorBlockSO.colorBlock;

            // The Toggle branch returns early, so an object that also has a Button gets only the
            // toggle wiring.
            if (selectable.transform.GetComponent<Toggle>())
            {
                Toggle temp = selectable.transform.GetComponent<Toggle>();
                temp.onValueChanged.AddListener(OnToggleChanged);
                // The current state is painted immediately, so the colours are correct before the
                // first change event.
                OnToggleChanged(temp.isOn);
                return;
            }

            if (selectable.transform.GetComponent<Button>())
            {
                selectable.transform.GetComponent<Button>().onClick.AddListener(OnButtonClicked);
            }
        }

        protected virtual void OnDisable()
        {
            if (selectable.transform.GetComponent<Toggle>())
            {
                Toggle temp = selectable.transform.GetComponent<Toggle>();
                temp.onValueChanged.RemoveListener(OnToggleChanged);
                // The colours are repainted for the current state as the component is disabled.
                OnToggleChanged(temp.isOn);
                return;
            }

            if (selectable.transform.GetComponent<Button>())
            {
                selectable.transform.GetComponent<Button>().onClick.RemoveListener(OnButtonClicked);
            }
        }

        /// <summary>
        /// This only recolours. The underlying Toggle's isOn value is not changed.
        /// </summary>
        public void SetIsOnWithoutNotify(bool value)
        {
            DoSetIsOnWithoutNotify(value);
        }

        protected virtual void DoSetIsOnWithoutNotify(bool value)
        {
            ChangeColors(value);
        }

        void OnButtonClicked()
        {

        }

        protected virtual void OnToggleChanged(bool value)
        {
            ChangeColors(value);
        }

        /// <summary>
        /// The target graphic and the label are assigned colours directly from the block:
        /// pressedColor when on, normalColor when off.
        /// </summary>
        void ChangeColors(bool value)
        {
            if (value)
            {
                selectable.targetGraphic.color = colorBlockSO.colorBlock.pressedColor;
                if (label != null)
                {
                    label.color = colorBlockSO.colorBlock.pressedColor;
                }
            }
            else
            {
                selectable.targetGraphic.color = colorBlockSO.colorBlock.normalColor;
                if (label != null)
                {
                    label.color = colorBlockSO.colorBlock.normalColor;
                }
            }
        }

        public ColorBlockVariableSO GetColorBlock()
        {
            return colorBlockSO;
        }

        public void SetTargetGraphic(Graphic newTargetGraphic)
        {
            selectable.targetGraphic = newTargetGraphic;
        }

        public TMP_Text GetLabel()
        {
            return label;
        }
    }

}
