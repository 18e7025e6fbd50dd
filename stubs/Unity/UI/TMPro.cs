// Stand-in for TextMesh Pro (TMPro: TMP_Text, TextMeshProUGUI, TMP_InputField, TMP_Dropdown). Not the real TMP: nothing is rendered or typed;
// text is data, the input field keeps text and focus (onEndEdit when focus ends), the dropdown keeps options
// and a clamped value (onValueChanged on change).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text { get => m_text; set => m_text = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable, ISubmitHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [NonSerialized] private bool m_AllowInput;

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        // Setting text never raises onEndEdit, as in TMP.
        public string text { get => m_Text; set => m_Text = value ?? ""; }

        // Focuses the field (and makes it the selected object); typing is then "in progress" until DeactivateInputField.
        public void ActivateInputField()
        {
            if (m_AllowInput || !IsActive() || !IsInteractable()) return;
            m_AllowInput = true;
            var es = EventSystem.current;
            if (es != null && !es.alreadySelecting && es.currentSelectedGameObject != gameObject) es.SetSelectedGameObject(gameObject);
        }

        // Ends editing of a focused field: raises onEndEdit with the text.
        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }

        // Submit (Enter) on a focused field ends editing; on an unfocused one it focuses it.
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!m_AllowInput) { ActivateInputField(); return; }
            DeactivateInputField();
        }

        protected override void OnDisable() { DeactivateInputField(); base.OnDisable(); }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }

            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] private List<OptionData> m_Options;
            public OptionDataList() { m_Options = new List<OptionData>(); }
            public List<OptionData> options { get => m_Options; set => m_Options = value; }
        }

        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public List<OptionData> options
        {
            get => (m_Options ??= new OptionDataList()).options ??= new List<OptionData>();
            set => (m_Options ??= new OptionDataList()).options = value;
        }

        // Clamped to the options (no change while there are none); onValueChanged only when the value changes.
        public int value { get => m_Value; set => SetValue(value); }

        private void SetValue(int input)
        {
            int count = options.Count;
            if (count == 0) return;
            int v = Math.Clamp(input, 0, count - 1);
            if (v == m_Value) return;
            m_Value = v;
            m_OnValueChanged.Invoke(m_Value);
        }
    }
}
