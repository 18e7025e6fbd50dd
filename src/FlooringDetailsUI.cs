/*
 * Drives the flooring panel, which has a baseboards dropdown and a vents toggle. The dropdown is
 * filled from a list of KickChoices, each mapped to a KicksSO by its enum value, and
 * m_ShownChoices stays index for index with the options. Widget changes raise cabinet events with
 * the matching assets, then write the current labels into GlobalWebData.quoteData. While enabled,
 * it also hands out its state through ref callbacks, restores saved state, and swaps to a
 * low-budget choice list when the budget changes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    public class FlooringDetailsUI : QuamelioUI
    {
        [Header("Scriptable Object References")]
        [SerializeField] private DesignDetailSettingsSO designSO;
        [SerializeField] private TMP_Text title;
        [SerializeField] private TMP_Text subTitle;

        [QuamelioHeader("Flooring", 0, "#69BE28FF")]
        [SerializeField] private TMP_Dropdown baseboardsDropdown;
        [SerializeField] private Toggle ventsToggle;

        [QuamelioHeader("Options", 0, "orange")]
        [SerializeField] private List<KickChoices> kickChoices = new List<KickChoices> { KickChoices.FourInch, KickChoices.SixInch, KickChoices.All, KickChoices.None };
        /// <summary>
        /// When this is empty, the low budget falls back to kickChoices.
        /// </summary>
        [SerializeField] private List<KickChoices> lowBudgetKickChoices = new List<KickChoices>();
        [Tooltip("The kicks of each choice, in the order of KickChoices; an option shows its kicks' label.")]
        [SerializeField] private List<KicksSO> kicksOfChoice = new List<KicksSO>();
        [SerializeField] private KicksSO vents;

        // The choices the baseboards dropdown offers, index for index.
        private List<KickChoices> m_ShownChoices = new List<KickChoices>();

        protected override void Awake()
        {
            base.Awake();
            SetupFromScriptable();
            // Awake runs before OnEnable adds the listeners, so filling the initial choices raises
            // no cabinet event.
            ShowChoices(kickChoices);
        }

        void SetupFromScriptable()
        {
            title.text = designSO.flooringDetailsTitle;
            subTitle.text = designSO.flooringSubTitle;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            AddEvents();

            UIEventBridge.OnSetFlooringData += OnSetFlooringData;
            UIEventBridge.OnGetUIData += OnGetUIData;
            EventBridge.Server.onSetBudget += OnSetBudget;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveEvents();

            UIEventBridge.OnSetFlooringData -= OnSetFlooringData;
            UIEventBridge.OnGetUIData -= OnGetUIData;
            EventBridge.Server.onSetBudget -= OnSetBudget;
        }

        private void AddEvents()
        {
            baseboardsDropdown.onValueChanged.AddListener(OnBaseboardsSelected);
            ventsToggle.onValueChanged.AddListener(OnVents);
        }

        private void RemoveEvents()
        {
            baseboardsDropdown.onValueChanged.RemoveListener(OnBaseboardsSelected);
            ventsToggle.onValueChanged.RemoveListener(OnVents);
        }

        #region Widgets
        private void OnBaseboardsSelected(int index)
        {
            // The dropdown index is used only while it points into m_ShownChoices; otherwise no
            // event is raised, but the quote is still rewritten.
            if (index >= 0 && index < m_ShownChoices.Count)
            {
                KicksSO kicks = KicksOf(m_ShownChoices[index]);
                if (kicks != null)
                {
                    EventBridge.Cabinet.onBaseSOItemEvent?.Invoke(kicks);
                }

                // Choosing the kicks hides every other kicks object, the vents too: show them again when they are on.
                if (ventsToggle.isOn && vents != null)
                {
                    EventBridge.Cabinet.onSetBaseSOBasedOnBool?.Invoke(vents, true);
                }
            }
            WriteQuoteData();
        }

        private void OnVents(bool isOn)
        {
            if (vents != null)
            {
                EventBridge.Cabinet.onSetBaseSOBasedOnBool?.Invoke(vents, isOn);
            }
            WriteQuoteData();
        }
        #endregion

        #region UI State
        private void OnSetFlooringData(ref int baseboards, ref bool ventsOn, ref List<KickChoices> shownChoices)
        {
            baseboards = baseboardsDropdown.value;
            ventsOn = ventsToggle.isOn;
            // A copy, so the caller and this panel do not share one list.
            shownChoices = new List<KickChoices>(m_ShownChoices);

            WriteQuoteData();
        }

        private void OnGetUIData(UIStateData data)
        {
            if (data == null)
            {
                return;
            }

            // Listeners are off while values are set, so restoring does not re-raise cabinet
            // events for the baseboards or vents.
            RemoveEvents();
            // A saved choice list that is null or empty keeps the choices shown now;
            // data.baseboards is then an index into whichever list is shown.
            if (data.kickChoices != null && data.kickChoices.Count > 0)
            {
                ShowChoices(data.kickChoices);
            }
            baseboardsDropdown.value = data.baseboards;
            ventsToggle.SetIsOnWithoutNotify(data.vents);
            AddEvents();

            WriteQuoteData();
        }

        private void WriteQuoteData()
        {
            int index = baseboardsDropdown.value;
            // kickSize is the shown label, not the enum, and is empty when the dropdown has no
            // valid selection.
            GlobalWebData.quoteData.kickSize = index >= 0 && index < baseboardsDropdown.options.Count ? baseboardsDropdown.options[index].text : "";
            GlobalWebData.quoteData.kickVents = ventsToggle.isOn ? "Yes" : "No";
        }
        #endregion

        #region Budget
        // Swaps the choices and keeps the chosen one; when it is not offered any more, the first choice is chosen for real.
        private void OnSetBudget(Budget budget)
        {
            List<KickChoices> choices = budget == Budget.Low && lowBudgetKickChoices != null && lowBudgetKickChoices.Count > 0
                ? lowBudgetKickChoices
                : kickChoices;

            int current = baseboardsDropdown.value;
            bool hadChoice = current >= 0 && current < m_ShownChoices.Count;
            KickChoices chosen = hadChoice ? m_ShownChoices[current] : default;

            // Taken off so that setting the value below raises no kicks event when the chosen
            // choice is kept.
            baseboardsDropdown.onValueChanged.RemoveListener(OnBaseboardsSelected);
            ShowChoices(choices);
            // E.g. shown [FourInch, SixInch, All, None] with SixInch chosen, then the low list
            // [FourInch, None]: IndexOf gives -1, the value becomes 0, and FourInch is selected
            // for real below. Had FourInch been chosen, index 0 would be kept and no event would
            // fire.
            int index = hadChoice ? m_ShownChoices.IndexOf(chosen) : -1;
            // Mathf.Max keeps the value at 0 when the choice is gone or there was none.
            baseboardsDropdown.value = Mathf.Max(index, 0);
            baseboardsDropdown.onValueChanged.AddListener(OnBaseboardsSelected);

            // The count check skips the selection when the new list is empty.
            if (index < 0 && m_ShownChoices.Count > 0)
            {
                OnBaseboardsSelected(baseboardsDropdown.value);
            }
            WriteQuoteData();
        }
        #endregion

        #region Helpers
        // Fills the dropdown with these choices (no notification).
        private void ShowChoices(List<KickChoices> choices)
        {
            // The dropdown options are rebuilt from this copy, so they stay index for index with
            // it.
            m_ShownChoices = new List<KickChoices>(choices);

            List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
            foreach (KickChoices choice in m_ShownChoices)
            {
                KicksSO kicks = KicksOf(choice);
                TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData();
                // The label comes from the kicks asset when it has one, otherwise from the enum
                // name.
                option.text = kicks != null && !string.IsNullOrEmpty(kicks.label_UI) ? kicks.label_UI : choice.ToString();
                options.Add(option);
            }
            baseboardsDropdown.options = options;
        }

        private KicksSO KicksOf(KickChoices choice)
        {
            int index = (int)choice;
            return kicksOfChoice != null && index < kicksOfChoice.Count ? kicksOfChoice[index] : null;
        }
        #endregion
    }
}
