/*
 * Ties a layout toggle button to the footer UI through UIEventBridge static events, using the
 * button's sibling index under its parent as the layout number. When toggled on, it writes that
 * index into the footer buttons value. When UI data arrives, it switches itself on only if its
 * index equals data.buttons and off otherwise, without firing toggle notifications.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using DG.Tweening;

namespace Quamelio
{
    public class ButtonLayoutPrefab : ItemPrefabBaseClass
    {
        protected override void Instantiation()
        {
            base.Instantiation();
            // With label "A", for example, the object is named "Button_Layout A".
            name = "Button_Layout " + GetLabelUI();
        }

        private void Awake()
        {
            // Subscribed in Awake and removed in OnDestroy, so this handler still answers while
            // the object is disabled.
            UIEventBridge.OnSetFooterUI_ButtonsData += OnSetFooterUI_ButtonsData;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Incoming UI data is applied only while the button is enabled.
            UIEventBridge.OnGetUIData += OnGetGUIData;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            UIEventBridge.OnGetUIData -= OnGetGUIData;
        }

        private void OnDestroy()
        {
            UIEventBridge.OnSetFooterUI_ButtonsData -= OnSetFooterUI_ButtonsData;
            // The prefab type handler is also removed here in case the button was still on when
            // destroyed.
            UIEventBridge.OnSetFooterPrefabType -= OnSetFooterPrefabType;
        }

        protected override void OnEventTriggered(bool isOn)
        {
            base.OnEventTriggered(isOn);
            // Removing before adding keeps repeated "on" events from stacking duplicate handlers.
            UIEventBridge.OnSetFooterPrefabType -= OnSetFooterPrefabType;
            if (isOn) UIEventBridge.OnSetFooterPrefabType += OnSetFooterPrefabType;
        }

        private void OnSetFooterUI_ButtonsData(ref int buttons)
        {
            if (GetToggle().isOn)
            {
                // Only a toggled-on button writes; if none is on, the caller's value is left
                // unchanged.
                buttons = transform.GetSiblingIndex();
            }
        }

        private void OnSetFooterPrefabType(ref string itemType)
        {
            itemType = GetID();
            // One-shot: after answering once, the handler unsubscribes itself.
            UIEventBridge.OnSetFooterPrefabType -= OnSetFooterPrefabType;
        }

        private void OnGetGUIData(UIStateData data)
        {
            // Unity's overloaded == reports a destroyed object as null.
            if (this == null) { return; }

            if (transform.GetSiblingIndex() == data.buttons)
            {
                // If already on, the method returns here, so the scroll step below is skipped.
                if (GetToggle().isOn) { return; }
                GetToggle().SetIsOnWithoutNotify(true);
                GetSelectableUIBase().SetIsOnWithoutNotify(true);
                SetScrollViewTarget();
            }
            else
            {
                GetToggle().SetIsOnWithoutNotify(false);
                GetSelectableUIBase().SetIsOnWithoutNotify(false);
            }
        }
    }
}
