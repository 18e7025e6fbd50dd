/*
 * Fills the panel title from a design-settings ScriptableObject once, in Awake. Later edits to the
 * asset do not reach the text.
 */
using UnityEngine;
using TMPro;

namespace Quamelio
{
    public class PanelDetailsUI : QuamelioUI
    {

        [Header("Scriptable Object References")]
        [SerializeField] DesignDetailSettingsSO designSO;
        [SerializeField] TMP_Text title;

        protected override void Awake()
        {
            base.Awake();
            SetupFromScriptable();
        }

        void SetupFromScriptable()
        {
            title.text = designSO.panelDetailsTitle;
        }

    }
}
