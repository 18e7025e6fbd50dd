/*
 * Keeps the ceiling type dropdown, the lighting dropdown and the perimeter toggle in step with the
 * cabinet and the quote. Awake fills the titles and the option lists from the design settings
 * asset. While the component is enabled, user changes raise cabinet events for the chosen ceiling
 * asset and for two lighting sets, and each path ends by writing the selected texts into
 * GlobalWebData.quoteData. Saved state goes out through OnSetCeilingData and comes back through
 * OnGetUIData, which restores the widgets with their listeners detached. A budget change swaps the
 * ceiling options and keeps the chosen text when it is still offered.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    public class CeilingDetailsUI : QuamelioUI
    {
        [Header("Scriptable Object References")]
        [SerializeField] private DesignDetailSettingsSO designSO;
        [SerializeField] private TMP_Text title;
        /// <summary>
        /// Paired by index with designSO.ceilingSubTitles. Extras on either side are left
        /// untouched.
        /// </summary>
        [SerializeField] private List<TMP_Text> subTitles = new List<TMP_Text>();

        [QuamelioHeader("Ceiling", 0, "olive")]
        [SerializeField] private TMP_Dropdown ceilingTypeDropdown;
        [SerializeField] private TMP_Dropdown lightingDropdown;
        [SerializeField] private Toggle perimeterToggle;

        [QuamelioHeader("Options, in the order of the full-budget option data", 0, "orange")]
        [SerializeField] private List<CeilingDetailsSO> ceilingTypes = new List<CeilingDetailsSO>();
        [SerializeField] private LightingSO spotLights;
        [SerializeField] private LightingSO perimeterLights;

        /// <summary>
        /// Runs once. After this the option lists change only in OnSetBudget.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            SetupFromScriptable();
        }

        void SetupFromScriptable()
        {
            title.text = designSO.ceilingDetailsTitle;
            // The loop stops at the shorter of the two lists.
            if (subTitles != null && designSO.ceilingSubTitles != null)
            {
                for (int i = 0; i < subTitles.Count && i < designSO.ceilingSubTitles.Count; i++)
                {
                    subTitles[i].text = designSO.ceilingSubTitles[i];
                }
            }

            SetOptions(ceilingTypeDropdown, designSO.ceilingOptionData);
            SetOptions(lightingDropdown, designSO.lightingOptionData);
        }

        /// <summary>
        /// The subscriptions pair with those in OnDisable. A disabled panel neither reacts to its
        /// widgets nor answers the bridge events.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            AddEvents();

            UIEventBridge.OnSetCeilingData += OnSetCeilingData;
            UIEventBridge.OnGetUIData += OnGetUIData;
            EventBridge.Server.onSetBudget += OnSetBudget;
            EventBridge.UX.onSetStartingCeilingDesktop += OnSetStartingCeilingDesktop;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveEvents();

            UIEventBridge.OnSetCeilingData -= OnSetCeilingData;
            UIEventBridge.OnGetUIData -= OnGetUIData;
            EventBridge.Server.onSetBudget -= OnSetBudget;
            EventBridge.UX.onSetStartingCeilingDesktop -= OnSetStartingCeilingDesktop;
        }

        /// <summary>
        /// AddEvents and RemoveEvents must stay paired. Code that sets widget values silently wraps
        /// the assignment between them.
        /// </summary>
        private void AddEvents()
        {
            ceilingTypeDropdown.onValueChanged.AddListener(OnCeilingTypeSelected);
            lightingDropdown.onValueChanged.AddListener(OnLightingSelected);
            perimeterToggle.onValueChanged.AddListener(OnPerimeter);
        }

        private void RemoveEvents()
        {
            ceilingTypeDropdown.onValueChanged.RemoveListener(OnCeilingTypeSelected);
            lightingDropdown.onValueChanged.RemoveListener(OnLightingSelected);
            perimeterToggle.onValueChanged.RemoveListener(OnPerimeter);
        }

        #region Widgets
        // A new customization stores its first undo step through the current ceiling type.
        private void OnSetStartingCeilingDesktop()
        {
            // Replays the current value as if it were chosen, so the cabinet gets the current
            // ceiling asset.
            OnCeilingTypeSelected(ceilingTypeDropdown.value);
        }

        private void OnCeilingTypeSelected(int index)
        {
            // Null when the index is out of range or no asset lines up. In that case only the
            // quote data is written.
            CeilingDetailsSO ceiling = CeilingTypeAt(index);
            if (ceiling != null)
            {
                EventBridge.Cabinet.onBaseSOItemEvent?.Invoke(ceiling);
            }
            WriteQuoteData();
        }

        private void OnLightingSelected(int index)
        {
            // The toggle shows on for every option except SpotOnly. It is set without notify so
            // that OnPerimeter does not run again.
            perimeterToggle.SetIsOnWithoutNotify(GetLighting() != LightingOption.SpotOnly);
            ApplyLighting();
            WriteQuoteData();
        }

        // Perimeter lights on: spot lights keep shining beside them. Off: spot lights only.
        private void OnPerimeter(bool isOn)
        {
            // SpotOnly plus on gives SpotAndPerimeter. PerimeterOnly plus on stays PerimeterOnly.
            // Off gives SpotOnly from any option.
            LightingOption lighting = GetLighting();
            LightingOption newLighting = isOn
                ? (lighting == LightingOption.SpotOnly ? LightingOption.SpotAndPerimeter : lighting)
                : LightingOption.SpotOnly;

            if (newLighting != lighting)
            {
                // The listener is detached while the value changes, so OnLightingSelected does not
                // run as well. The lighting is then applied once, below.
                lightingDropdown.onValueChanged.RemoveListener(OnLightingSelected);
                lightingDropdown.value = (int)newLighting;
                lightingDropdown.onValueChanged.AddListener(OnLightingSelected);
            }
            ApplyLighting();
            WriteQuoteData();
        }

        // Spot lights and perimeter lights are two sets of lights, each switched on or off.
        private void ApplyLighting()
        {
            // Spot lights are on unless PerimeterOnly, and perimeter lights are on unless
            // SpotOnly, so SpotAndPerimeter switches both on. A missing asset is skipped.
            LightingOption lighting = GetLighting();
            if (spotLights != null)
            {
                EventBridge.Cabinet.onSetBaseSOBasedOnBool?.Invoke(spotLights, lighting != LightingOption.PerimeterOnly);
            }
            if (perimeterLights != null)
            {
                EventBridge.Cabinet.onSetBaseSOBasedOnBool?.Invoke(perimeterLights, lighting != LightingOption.SpotOnly);
            }
        }

        private LightingOption GetLighting()
        {
            // The dropdown index is cast to LightingOption and back, so lightingOptionData must
            // list the options in the enum's order. A value outside that range maps to the nearest
            // end.
            return (LightingOption)Mathf.Clamp(lightingDropdown.value, (int)LightingOption.SpotOnly, (int)LightingOption.PerimeterOnly);
        }
        #endregion

        #region UI State
        private void OnSetCeilingData(ref int ceilingType, ref int lighting, ref bool perimeter)
        {
            // Reports the raw widget values through the ref arguments and refreshes the quote data
            // as well.
            ceilingType = ceilingTypeDropdown.value;
            lighting = lightingDropdown.value;
            perimeter = perimeterToggle.isOn;

            WriteQuoteData();
        }

        private void OnGetUIData(UIStateData data)
        {
            if (data == null)
            {
                return;
            }

            RemoveEvents();
            // The stored values are applied as they are. The toggle takes the saved perimeter
            // flag, not one derived from lighting.
            ceilingTypeDropdown.value = data.ceilingType;
            lightingDropdown.value = data.lighting;
            perimeterToggle.SetIsOnWithoutNotify(data.perimeter);
            AddEvents();

            WriteQuoteData();
        }

        private void WriteQuoteData()
        {
            // A dropdown whose value is out of range writes an empty text.
            GlobalWebData.quoteData.ceilingStyle = SelectedText(ceilingTypeDropdown);
            GlobalWebData.quoteData.lightingStyle = SelectedText(lightingDropdown);
            GlobalWebData.quoteData.perimeterLighting = perimeterToggle.isOn ? "Yes" : "No";
        }
        #endregion

        #region Budget
        // Swaps the ceiling types and keeps the chosen one; when it is not offered any more, the first type is chosen for real.
        private void OnSetBudget(Budget budget)
        {
            // Only Low with a non-empty low-budget list swaps lists. Every other budget gets the
            // full list.
            TMP_Dropdown.OptionDataList optionData = designSO.ceilingOptionData;
            if (budget == Budget.Low && designSO.lowBudgetCeilingOptionData != null &&
                designSO.lowBudgetCeilingOptionData.options != null && designSO.lowBudgetCeilingOptionData.options.Count > 0)
            {
                optionData = designSO.lowBudgetCeilingOptionData;
            }

            string chosen = SelectedText(ceilingTypeDropdown);
            ceilingTypeDropdown.onValueChanged.RemoveListener(OnCeilingTypeSelected);
            SetOptions(ceilingTypeDropdown, optionData);
            // The example catalog shows both cases. With Valance chosen, Low offers Flat and
            // Coffered, so the index is -1, the value becomes 0, and Flat is sent to the cabinet.
            // With Coffered chosen, the index is 1 and no cabinet event is raised.
            int index = ceilingTypeDropdown.options.FindIndex(o => o.text == chosen);
            ceilingTypeDropdown.value = Mathf.Max(index, 0);
            ceilingTypeDropdown.onValueChanged.AddListener(OnCeilingTypeSelected);

            if (index < 0 && ceilingTypeDropdown.options.Count > 0)
            {
                OnCeilingTypeSelected(ceilingTypeDropdown.value);
            }
            WriteQuoteData();
        }
        #endregion

        #region Helpers
        // The options of a budget list are found by text in the full list, whose order the assets follow.
        private CeilingDetailsSO CeilingTypeAt(int index)
        {
            // An index outside the current options gives null.
            if (index < 0 || index >= ceilingTypeDropdown.options.Count)
            {
                return null;
            }

            string text = ceilingTypeDropdown.options[index].text;
            List<TMP_Dropdown.OptionData> fullOptions = designSO.ceilingOptionData != null ? designSO.ceilingOptionData.options : null;
            // The low list Flat, Coffered at index 1 gives "Coffered", which is at full index 1,
            // so ceilingTypes[1]. A text missing from the full list falls back to the given index.
            // An index past the asset count gives null.
            int fullIndex = fullOptions != null ? fullOptions.FindIndex(o => o.text == text) : -1;
            int typeIndex = fullIndex >= 0 ? fullIndex : index;
            return typeIndex < ceilingTypes.Count ? ceilingTypes[typeIndex] : null;
        }

        /// <summary>
        /// Null data keeps the current options. Copying into a new list means later changes to the
        /// dropdown's option list leave the asset's list unchanged.
        /// </summary>
        private static void SetOptions(TMP_Dropdown dropdown, TMP_Dropdown.OptionDataList optionData)
        {
            if (optionData == null || optionData.options == null)
            {
                return;
            }
            dropdown.options = new List<TMP_Dropdown.OptionData>(optionData.options);
        }

        private static string SelectedText(TMP_Dropdown dropdown)
        {
            int index = dropdown.value;
            // Returns "" for an out-of-range value, such as value 0 with no options.
            return index >= 0 && index < dropdown.options.Count ? dropdown.options[index].text : "";
        }
        #endregion
    }
}
