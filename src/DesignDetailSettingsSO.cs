/*
 * Holds the text and dropdown options for the design detail screens: footer labels and sprites,
 * plus titles, subtitles and option lists for handrails, bumpers, ceilings, lighting, panels and
 * flooring. Handrail, bumper and ceiling options come in full-budget and low-budget pairs. Every
 * setter is private, so values come from Inspector serialization, not from code.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Quamelio
{
    /// <summary>
    /// order sets where this entry sits in the Create asset menu relative to the others.
    /// </summary>
    [CreateAssetMenu(fileName = "DesignDetailSettingsSO", menuName = "ScriptableObjects/DesignDetailSettingsSO", order = 24)]
    public class DesignDetailSettingsSO : QuamelioScriptableObject
    {
        /// <summary>
        /// footerLabels and footerSprites are separate lists, and nothing here keeps their lengths
        /// equal.
        /// </summary>
        [field: Header("Footer Menu Data"), SerializeField, TextArea(1, 2)] public List<string> footerLabels { get; private set; }
        [field: SerializeField] public List<Sprite> footerSprites { get; private set; }

        [field: Header("Handrail Data"), SerializeField, TextArea(1, 2)] public string handrailDetailsTitle { get; private set; }
        [field: SerializeField] public List<string> handrailDetailsSubTitles { get; private set; }
        /// <summary>
        /// Plain string lists, kept alongside the TMP_Dropdown option lists below.
        /// </summary>
        [field: SerializeField] public List<string> handrailOptions { get; private set; }
        [field: SerializeField] public List<string> bumperOptions { get; private set; }

        /// <summary>
        /// TMP_Dropdown.OptionDataList wraps a list of dropdown entries, each with text and an
        /// optional image.
        /// </summary>
        [field: QuamelioHeader("Handrail Option Data - Full Budget", 0, "cyan", true), SerializeField] public TMP_Dropdown.OptionDataList handrailShapeOptionData { get; private set; }
        [field: QuamelioHeader("Handrail Option Data - Low Budget", 0, "cyan", true), SerializeField] public TMP_Dropdown.OptionDataList lowBudgetHandrailShapeOptionData { get; private set; }
        [field: QuamelioHeader("Bumper Option Data - Full Budget", 0, "cyan", true), SerializeField] public TMP_Dropdown.OptionDataList bumperShapeOptionData { get; private set; }
        [field: QuamelioHeader("Bumper Option Data - Low Budget", 0, "cyan", true), SerializeField] public TMP_Dropdown.OptionDataList lowBudgetBumperShapeOptionData { get; private set; }

        [field: Header("Ceiling Data"), SerializeField, TextArea(1, 2)] public string ceilingDetailsTitle { get; private set; }
        [field: SerializeField] public List<string> ceilingSubTitles { get; private set; }
        [field: QuamelioHeader("CeilingType Option Data - Full Budget", 0, "olive", true), SerializeField] public TMP_Dropdown.OptionDataList ceilingOptionData { get; private set; }
        [field: QuamelioHeader("CeilingType Option Data - Low Budget", 0, "olive", true), SerializeField] public TMP_Dropdown.OptionDataList lowBudgetCeilingOptionData { get; private set; }


        /// <summary>
        /// Lighting has only one option list, with no low-budget variant.
        /// </summary>
        [field: Header("Lighting Option Data"), SerializeField] public TMP_Dropdown.OptionDataList lightingOptionData { get; private set; }

        [field: Header("Panel Data"), SerializeField, TextArea(1, 2)] public string panelDetailsTitle { get; private set; }

        [field: Header("Flooring Data"), SerializeField, TextArea(1, 2)] public string flooringDetailsTitle { get; private set; }
        [field: SerializeField] public string flooringSubTitle { get; private set; }
        /// <summary>
        /// Flooring uses a single subtitle and option label rather than lists.
        /// </summary>
        [field: SerializeField] public string flooringOptionLabel { get; private set; }
    }
}
