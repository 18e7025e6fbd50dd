/*
 * Wires the design footer's undo, redo and clear buttons. Awake fills labels and sprites from a
 * shared settings asset and disables undo and redo; their interactable state then follows the two
 * EventBridge.UX events subscribed in OnEnable. Undo and redo clicks go straight to the static
 * UndoRedo, while clear walks the scene and deselects whatever reports being selected.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace Quamelio
{
    public class DesignFooterMenuUI : QuamelioUI
    {
        [QuamelioHeader]
        [SerializeField] Button undoButton;
        [SerializeField] Button redoButton;
        [SerializeField] Button clearButton;

        [Header("CrossPlatform Data")]
        [SerializeField] DesignDetailSettingsSO designSO;

        [SerializeField] List<TMP_Text> labels;
        [SerializeField] List<Image> sprites;

        protected override void Awake()
        {
            base.Awake();

            SetupFromScriptable();

            OnSetUndoState(false);
            OnSetRedoState(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            undoButton.onClick.AddListener(OnUndo);
            redoButton.onClick.AddListener(OnRedo);
            clearButton.onClick.AddListener(OnClearSelection);

            EventBridge.UX.onSetUndoButtonState += OnSetUndoState;
            EventBridge.UX.onSetRedoButtonState += OnSetRedoState;
        }


        protected override void OnDisable()
        {
            base.OnDisable();

            undoButton.onClick.RemoveListener(OnUndo);
            redoButton.onClick.RemoveListener(OnRedo);
            clearButton.onClick.RemoveListener(OnClearSelection);


            EventBridge.UX.onSetUndoButtonState -= OnSetUndoState;
            EventBridge.UX.onSetRedoButtonState -= OnSetRedoState;
        }

        /// <summary>
        /// Pairs the lists by index with designSO.footerLabels and footerSprites, so each asset
        /// array needs at least as many entries as its matching list; an empty list changes
        /// nothing.
        /// </summary>
        private void SetupFromScriptable()
        {

            for (int i = 0; i < labels.Count; i++)
            {
                labels[i].text = designSO.footerLabels[i];
            }

            for (int i = 0; i < sprites.Count; i++)
            {
                sprites[i].sprite = designSO.footerSprites[i];
            }
        }

        void OnUndo()
        {
            UndoRedo.DoUndo();
        }

        void OnRedo()
        {
            UndoRedo.DoRedo();
        }

        /// <summary>
        /// FindObjectsOfType returns only active objects, so inactive selectables keep their
        /// selection; on each object only the first ISelectable found by GetComponent is checked.
        /// </summary>
        void OnClearSelection()
        {
            var objectSelectables = FindObjectsOfType<Transform>();

            foreach (var obj in objectSelectables)
            {
                var selectableObj = obj.GetComponent<ISelectable>();

                if (selectableObj != null)
                {
                    if (selectableObj.GetIsSelected())
                    {
                        selectableObj.OnClearSelection();
                    }
                }
            }
        }

        void OnSetUndoState(bool undoActive)
        {
            undoButton.interactable = undoActive;
        }

        void OnSetRedoState(bool redoActive)
        {
            redoButton.interactable = redoActive;
        }
    }
}
