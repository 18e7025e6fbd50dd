/*
 * Drives the handrail and bumper panel, each with a shape dropdown and side, back and bent
 * toggles. Dropdown options come from designSO option data. A chosen option becomes its shape
 * asset by finding its text in the full-budget option list, whose order the asset lists follow.
 * Shape choices raise onBaseSOItemEvent, toggles raise onSetBaseSOBasedOnBool with their position
 * asset, and each change rewrites the handrail and bumper fields of GlobalWebData.quoteData. While
 * enabled, it hands out its state through ref callbacks, restores saved state, and swaps to
 * low-budget options when the budget changes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quamelio
{
    public class HandrailDetailsUI : QuamelioUI
    {
        [Header("Scriptable Object References")]
        [SerializeField] private DesignDetailSettingsSO designSO;
        [SerializeField] private TMP_Text title;
        /// <summary>
        /// Filled pairwise from designSO's subtitles; extra labels or extra strings are left alone.
        /// </summary>
        [SerializeField] private List<TMP_Text> subTitles = new List<TMP_Text>();

        [QuamelioHeader("Handrail", 0, "cyan")]
        [SerializeField] private TMP_Dropdown railShapeDropdown;
        [SerializeField] private Toggle railSideToggle;
        [SerializeField] private Toggle railBackToggle;
        [SerializeField] private Toggle railBentToggle;

        [QuamelioHeader("Bumper", 0, "cyan")]
        [SerializeField] private TMP_Dropdown bumperShapeDropdown;
        [SerializeField] private Toggle bumperSideToggle;
        [SerializeField] private Toggle bumperBackToggle;
        [SerializeField] private Toggle bumperBentToggle;

        [QuamelioHeader("Options, in the order of the full-budget option data", 0, "orange")]
        [SerializeField] private List<HandrailDetailsSO> handrailShapes = new List<HandrailDetailsSO>();
        [SerializeField] private List<BumperDetailsSO> bumperShapes = new List<BumperDetailsSO>();
        [SerializeField] private RailPositionSO railSidePosition;
        [SerializeField] private RailPositionSO railBackPosition;
        [SerializeField] private RailPositionSO railBentPosition;
        [SerializeField] private RailPositionSO bumperSidePosition;
        [SerializeField] private RailPositionSO bumperBackPosition;
        [SerializeField] private RailPositionSO bumperBentPosition;
        [Tooltip("The shape option that means no rail: side and back can't be chosen with it.")]
        [SerializeField] private string noShapeOptionText = "None";

        protected override void Awake()
        {
            base.Awake();
            SetupFromScriptable();
        }

        void SetupFromScriptable()
        {
            title.text = designSO.handrailDetailsTitle;
            SetTexts(subTitles, designSO.handrailDetailsSubTitles);

            // Options are set before the listeners exist, and UpdateInteractable then locks or
            // unlocks side and back for the initial selection.
            SetOptions(railShapeDropdown, designSO.handrailShapeOptionData);
            SetOptions(bumperShapeDropdown, designSO.bumperShapeOptionData);
            UpdateInteractable();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            AddEvents();

            UIEventBridge.OnSetHandrailData += OnSetHandrailData;
            UIEventBridge.OnGetUIData += OnGetUIData;
            EventBridge.Server.onSetBudget += OnSetBudget;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveEvents();

            UIEventBridge.OnSetHandrailData -= OnSetHandrailData;
            UIEventBridge.OnGetUIData -= OnGetUIData;
            EventBridge.Server.onSetBudget -= OnSetBudget;
        }

        private void AddEvents()
        {
            railShapeDropdown.onValueChanged.AddListener(OnRailShapeSelected);
            railSideToggle.onValueChanged.AddListener(OnRailSide);
            railBackToggle.onValueChanged.AddListener(OnRailBack);
            railBentToggle.onValueChanged.AddListener(OnRailBent);
            bumperShapeDropdown.onValueChanged.AddListener(OnBumperShapeSelected);
            bumperSideToggle.onValueChanged.AddListener(OnBumperSide);
            bumperBackToggle.onValueChanged.AddListener(OnBumperBack);
            bumperBentToggle.onValueChanged.AddListener(OnBumperBent);
        }

        private void RemoveEvents()
        {
            railShapeDropdown.onValueChanged.RemoveListener(OnRailShapeSelected);
            railSideToggle.onValueChanged.RemoveListener(OnRailSide);
            railBackToggle.onValueChanged.RemoveListener(OnRailBack);
            railBentToggle.onValueChanged.RemoveListener(OnRailBent);
            bumperShapeDropdown.onValueChanged.RemoveListener(OnBumperShapeSelected);
            bumperSideToggle.onValueChanged.RemoveListener(OnBumperSide);
            bumperBackToggle.onValueChanged.RemoveListener(OnBumperBack);
            bumperBentToggle.onValueChanged.RemoveListener(OnBumperBent);
        }

        #region Widgets
        private void OnRailShapeSelected(int index)
        {
            // ShapeAt maps the option to an asset; if none is found no event is raised, but the
            // locks and the quote still update.
            HandrailDetailsSO shape = ShapeAt(handrailShapes, designSO.handrailShapeOptionData, railShapeDropdown, index);
            if (shape != null)
            {
                EventBridge.Cabinet.onBaseSOItemEvent?.Invoke(shape);
            }
            // Locking changes only interactable: a side or back toggle that is on stays on, and no
            // position event is raised for it.
            UpdateInteractable();
            WriteQuoteData();
        }

        private void OnBumperShapeSelected(int index)
        {
            BumperDetailsSO shape = ShapeAt(bumperShapes, designSO.bumperShapeOptionData, bumperShapeDropdown, index);
            if (shape != null)
            {
                EventBridge.Cabinet.onBaseSOItemEvent?.Invoke(shape);
            }
            UpdateInteractable();
            WriteQuoteData();
        }

        private void OnRailSide(bool isOn) { SetRailPosition(railSidePosition, isOn); }
        private void OnRailBack(bool isOn) { SetRailPosition(railBackPosition, isOn); }
        private void OnRailBent(bool isOn) { SetRailPosition(railBentPosition, isOn); }
        private void OnBumperSide(bool isOn) { SetRailPosition(bumperSidePosition, isOn); }
        private void OnBumperBack(bool isOn) { SetRailPosition(bumperBackPosition, isOn); }
        private void OnBumperBent(bool isOn) { SetRailPosition(bumperBentPosition, isOn); }

        /// <summary>
        /// Every toggle goes through here; a missing position asset skips the event, but the quote
        /// still records the toggle.
        /// </summary>
        private void SetRailPosition(RailPositionSO position, bool isOn)
        {
            if (position != null)
            {
                EventBridge.Cabinet.onSetBaseSOBasedOnBool?.Invoke(position, isOn);
            }
            WriteQuoteData();
        }

        // Side and back can be chosen only while a shape is chosen.
        private void UpdateInteractable()
        {
            // The bent toggles are not locked by the shape.
            bool hasRail = !IsNoShape(railShapeDropdown);
            railSideToggle.interactable = hasRail;
            railBackToggle.interactable = hasRail;

            bool hasBumper = !IsNoShape(bumperShapeDropdown);
            bumperSideToggle.interactable = hasBumper;
            bumperBackToggle.interactable = hasBumper;
        }

        private bool IsNoShape(TMP_Dropdown dropdown)
        {
            return string.Equals(SelectedText(dropdown), noShapeOptionText, System.StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region UI State
        private void OnSetHandrailData(ref int railShape, ref bool railSide, ref bool railSideInteractable, ref bool railBack, ref bool railBackInteractable,
            ref bool railBent, ref int bumperShape, ref bool bumperSide, ref bool bumperBack, ref bool bumperBent)
        {
            // Only the rail side and back interactable flags are handed out; the bumper's are
            // recomputed from the shape on restore.
            railShape = railShapeDropdown.value;
            railSide = railSideToggle.isOn;
            railSideInteractable = railSideToggle.interactable;
            railBack = railBackToggle.isOn;
            railBackInteractable = railBackToggle.interactable;
            railBent = railBentToggle.isOn;
            bumperShape = bumperShapeDropdown.value;
            bumperSide = bumperSideToggle.isOn;
            bumperBack = bumperBackToggle.isOn;
            bumperBent = bumperBentToggle.isOn;

            WriteQuoteData();
        }

        private void OnGetUIData(UIStateData data)
        {
            if (data == null)
            {
                return;
            }

            // Listeners are off, so setting the values raises no cabinet events and the quote is
            // rewritten only once at the end.
            RemoveEvents();

            railShapeDropdown.value = data.railShape;
            railSideToggle.SetIsOnWithoutNotify(data.railSide);
            railBackToggle.SetIsOnWithoutNotify(data.railBack);
            railBentToggle.SetIsOnWithoutNotify(data.railBent);
            bumperShapeDropdown.value = data.bumperShape;
            bumperSideToggle.SetIsOnWithoutNotify(data.bumperSide);
            bumperBackToggle.SetIsOnWithoutNotify(data.bumperBack);
            bumperBentToggle.SetIsOnWithoutNotify(data.bumperBent);
            // Computes the locks from the restored shapes first, then the saved flags override the
            // rail side and back; the bumper keeps the computed ones.
            UpdateInteractable();
            railSideToggle.interactable = data.railSideInteractable;
            railBackToggle.interactable = data.railBackInteractable;

            AddEvents();
            WriteQuoteData();
        }

        private void WriteQuoteData()
        {
            GlobalWebData.quoteData.handrailShape = SelectedText(railShapeDropdown);
            GlobalWebData.quoteData.handrailSides = YesNo(railSideToggle.isOn);
            GlobalWebData.quoteData.handrailBack = YesNo(railBackToggle.isOn);
            GlobalWebData.quoteData.handrailBend = YesNo(railBentToggle.isOn);
            GlobalWebData.quoteData.bumperShape = SelectedText(bumperShapeDropdown);
            GlobalWebData.quoteData.bumperSides = YesNo(bumperSideToggle.isOn);
            GlobalWebData.quoteData.bumperBack = YesNo(bumperBackToggle.isOn);
            GlobalWebData.quoteData.bumperBend = YesNo(bumperBentToggle.isOn);
        }
        #endregion

        #region Budget
        private void OnSetBudget(Budget budget)
        {
            bool low = budget == Budget.Low;
            // A low-budget list that is null or empty falls back to the full list inside
            // SwapOptions.
            SwapOptions(railShapeDropdown, low ? designSO.lowBudgetHandrailShapeOptionData : designSO.handrailShapeOptionData,
                designSO.handrailShapeOptionData, OnRailShapeSelected);
            SwapOptions(bumperShapeDropdown, low ? designSO.lowBudgetBumperShapeOptionData : designSO.bumperShapeOptionData,
                designSO.bumperShapeOptionData, OnBumperShapeSelected);
            UpdateInteractable();
            WriteQuoteData();
        }

        // Swaps the options and keeps the chosen one; when it is not offered any more, the first option is chosen for real.
        private void SwapOptions(TMP_Dropdown dropdown, TMP_Dropdown.OptionDataList optionData, TMP_Dropdown.OptionDataList fullOptionData, UnityAction<int> onSelected)
        {
            if (optionData == null || optionData.options == null || optionData.options.Count == 0)
            {
                optionData = fullOptionData;
            }

            // Taken before the options change, since afterwards dropdown.value may point at a
            // different option.
            string chosen = SelectedText(dropdown);
            // Only the given shape listener is removed, so moving the value raises no shape event
            // while the choice is kept.
            dropdown.onValueChanged.RemoveListener(onSelected);
            SetOptions(dropdown, optionData);
            // Matched by exact text; e.g. with "B" chosen and new options ["A", "C"], index is -1,
            // the value becomes 0, and "A" is selected for real below, raising its shape event.
            // Had "C" been chosen, it would stay at index 1 with no event.
            int index = dropdown.options.FindIndex(o => o.text == chosen);
            dropdown.value = Mathf.Max(index, 0);
            dropdown.onValueChanged.AddListener(onSelected);

            // The count check skips the selection when the dropdown has no options.
            if (index < 0 && dropdown.options.Count > 0)
            {
                onSelected(dropdown.value);
            }
        }
        #endregion

        #region Helpers
        // The asset of the chosen option: the options of a budget list are found by text in the full list, whose order the assets follow.
        private static T ShapeAt<T>(List<T> shapes, TMP_Dropdown.OptionDataList fullOptionData, TMP_Dropdown dropdown, int index) where T : BaseClassUI_SO
        {
            // Returns null for an index outside the shown options.
            if (index < 0 || index >= dropdown.options.Count)
            {
                return null;
            }

            string text = dropdown.options[index].text;
            // E.g. full options ["A", "B", "C"] and low options ["A", "C"]: index 1 is "C", found
            // at full index 2, so shapes[2] is returned. Text missing from the full list falls
            // back to the shown index.
            int fullIndex = fullOptionData != null && fullOptionData.options != null ? fullOptionData.options.FindIndex(o => o.text == text) : -1;
            int shapeIndex = fullIndex >= 0 ? fullIndex : index;
            // An index past the end of the asset list gives null rather than an exception.
            return shapeIndex < shapes.Count ? shapes[shapeIndex] : null;
        }

        private static void SetOptions(TMP_Dropdown dropdown, TMP_Dropdown.OptionDataList optionData)
        {
            // Null option data leaves the dropdown's current options in place.
            if (optionData == null || optionData.options == null)
            {
                return;
            }
            // The list is copied, so edits to the dropdown's list do not change the asset's; the
            // OptionData entries themselves are shared.
            dropdown.options = new List<TMP_Dropdown.OptionData>(optionData.options);
        }

        private static string SelectedText(TMP_Dropdown dropdown)
        {
            int index = dropdown.value;
            // Empty when nothing valid is selected, and that empty text also reaches the quote.
            return index >= 0 && index < dropdown.options.Count ? dropdown.options[index].text : "";
        }

        private static void SetTexts(List<TMP_Text> texts, List<string> values)
        {
            if (texts == null || values == null)
            {
                return;
            }
            for (int i = 0; i < texts.Count && i < values.Count; i++)
            {
                texts[i].text = values[i];
            }
        }

        private static string YesNo(bool value)
        {
            return value ? "Yes" : "No";
        }
        #endregion
    }
}
