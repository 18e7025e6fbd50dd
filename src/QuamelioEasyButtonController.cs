using UnityEngine;
using Object = UnityEngine.Object;
#if UNITY_EDITOR
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor;
using Quamelio;
#endif

namespace Quamelio
{
    public static class QuamelioEasyButtonController
    {
        #if UNITY_EDITOR
        // btnAndLabelWidth is the overall width for the button plus the label
        // we need to take into account this value when determining whether to draw the label over or left of the button
        private static readonly float btnAndLabelWidth = ((float) QuamelioEasyButtonSettings.defaultSettings.width +
            QuamelioEasyButtonSettings.defaultSettings.padding * 2.0f);

        private static readonly Dictionary<Type, Dictionary<string, QuamelioEasyButtonAttribute>> typeToAttribute =
            new Dictionary<Type, Dictionary<string, QuamelioEasyButtonAttribute>>();

        private static readonly Dictionary<QuamelioEasyButtonAttribute, string> attributeToLabel =
            new Dictionary<QuamelioEasyButtonAttribute, string>();

        /// <summary>
        /// Get all fields and methods that has EasyButtons on them.
        /// Uses a typeToAttribute dictionary to cache the attributes since reflection is expensive.
        /// </summary>
        private static Dictionary<string, QuamelioEasyButtonAttribute> GetTargetEasyButtonAttributes(Type targetType)
        {
            if (!typeToAttribute.TryGetValue(targetType, out Dictionary<string, QuamelioEasyButtonAttribute> output))
            {
                output = new Dictionary<string, QuamelioEasyButtonAttribute>();
                MemberInfo[] members = Array.FindAll(targetType.GetMembers(), member => member != null);
                foreach (MemberInfo info in members)
                {
                    object[] attributes =
                        Array.FindAll(info.GetCustomAttributes(true), attribute => attribute != null);
                    foreach (object attribute in attributes)
                    {
                        QuamelioEasyButtonAttribute buttonAttribute =
                            attribute as QuamelioEasyButtonAttribute;

                        if (buttonAttribute == null)
                        {
                            continue;
                        }

                        if (!output.ContainsKey(info.Name) && QuamelioEasyButtonRuleValidator.IsValidMethod(
                                info as MethodInfo,
                                attribute))
                        {
                            output.Add(info.Name, buttonAttribute);
                        }
                    }
                }

                typeToAttribute.Add(targetType, output);
            }

            return output;
        }

        private static void DrawButtons(Dictionary<string, QuamelioEasyButtonAttribute> attributes,
            Object target, Rect containerRect)
        {
            GUI.enabled = GUI.enabled && !Application.isPlaying;
            foreach (KeyValuePair<string, QuamelioEasyButtonAttribute> pair in attributes)
            {
                QuamelioEasyButtonAttribute buttonAttribute = pair.Value;
                // Align the label with the buttons
                if (!attributeToLabel.ContainsKey(buttonAttribute))
                {
                    attributeToLabel[buttonAttribute] = buttonAttribute.label;
                    if (string.IsNullOrEmpty(attributeToLabel[buttonAttribute]))
                    {
                        attributeToLabel[buttonAttribute] = buttonAttribute.style == null
                            ? ObjectNames.NicifyVariableName(pair.Key)
                            : pair.Key;
                    }
                }

                Rect labelRect = new Rect(containerRect);
                labelRect.height = buttonAttribute.height == 0
                    ? QuamelioEasyButtonSettings.defaultSettings.height
                    : buttonAttribute.height;
                labelRect.width = containerRect.width - btnAndLabelWidth;
                float width = buttonAttribute.width == 0
                    ? QuamelioEasyButtonSettings.defaultSettings.width
                    : buttonAttribute.width;
                float halfWidth = Mathf.RoundToInt(width * 0.5f);
                float halfContainerWidth = Mathf.RoundToInt(containerRect.width * 0.5f);

                Rect buttonContainerRect = new Rect(containerRect);
                buttonContainerRect.height = labelRect.height;
                buttonContainerRect.width = width + QuamelioEasyButtonSettings.defaultSettings.padding * 2.0f;
                buttonContainerRect.x = containerRect.x + labelRect.width +
                                        QuamelioEasyButtonSettings.defaultSettings.padding;

                Rect buttonRect = new Rect(buttonContainerRect);
                buttonRect.height = labelRect.height;
                buttonRect.width = width;
                buttonRect.x += QuamelioEasyButtonSettings.defaultSettings.padding;

                if (containerRect.width < btnAndLabelWidth + QuamelioEasyButtonSettings.defaultSettings.padding * 4.0f)
                {
                    // Assume it is the inspector view width
                    labelRect.height *= 2.0f;
                    labelRect.width = containerRect.width;
                    buttonRect.height *= 2.0f;
                    buttonRect.width = containerRect.width;
                    buttonRect.x = containerRect.x + QuamelioEasyButtonSettings.defaultSettings.padding * 2.0f;
                    buttonContainerRect.height = buttonRect.height + QuamelioEasyButtonSettings.defaultSettings.padding * 3.0f;
                    buttonContainerRect.width = containerRect.width -
                                                QuamelioEasyButtonSettings.defaultSettings.padding * 2.0f;
                    buttonContainerRect.y = buttonContainerRect.y +
                                            (labelRect.height + QuamelioEasyButtonSettings.defaultSettings.padding);
                }
                else
                {
                    switch (buttonAttribute.alignment)
                    {
                        case Align.Left:
                            buttonContainerRect.x = containerRect.x;
                            buttonRect.x = buttonContainerRect.x + QuamelioEasyButtonSettings.defaultSettings.padding;
                            labelRect.x = buttonContainerRect.x + buttonContainerRect.width;
                            break;
                        case Align.Center:
                            buttonContainerRect.x = containerRect.x + halfContainerWidth - halfWidth;
                            buttonRect.x = buttonContainerRect.x + QuamelioEasyButtonSettings.defaultSettings.padding;
                            labelRect.x = containerRect.x;
                            break;
                        case Align.Right:
                            buttonContainerRect.x = containerRect.x + containerRect.width -
                                                    (labelRect.width + width +
                                                     QuamelioEasyButtonSettings.defaultSettings.padding);
                            buttonRect.x = buttonContainerRect.x + QuamelioEasyButtonSettings.defaultSettings.padding;
                            labelRect.x = containerRect.x;
                            break;
                    }
                }

                // Draw buttonAttribute with a label
                if (attributeToLabel[buttonAttribute] != null && attributeToLabel[buttonAttribute].Length > 0)
                {
                    EditorGUI.LabelField(labelRect, attributeToLabel[buttonAttribute], EditorStyles.boldLabel);
                }

                Color32 rgb = new Color(QuamelioEasyButtonSettings.defaultSettings.red,
                    QuamelioEasyButtonSettings.defaultSettings.green,
                    QuamelioEasyButtonSettings.defaultSettings.blue);
                Color32 rgba = new Color(QuamelioEasyButtonSettings.defaultSettings.red,
                    QuamelioEasyButtonSettings.defaultSettings.green,
                    QuamelioEasyButtonSettings.defaultSettings.blue,
                    QuamelioEasyButtonSettings.defaultSettings.alpha);
                if (!rgba.Equals(rgb) && EditorGUIUtility.isProSkin)
                {
                    EditorGUI.DrawRect(buttonContainerRect, QuamelioEasyButtonSettings.defaultSettings.color);
                }

                // Draw buttonAttribute and perform correct actions when pressed
                if (GUI.Button(buttonRect, attributeToLabel[buttonAttribute], buttonAttribute.style ?? GUI.skin.button))
                {
                    // Invoke
                    MethodInfo buttonMethod = target.GetType().GetMethod(pair.Key);
                    bool hasDefaultValues =
                        Array.TrueForAll(buttonMethod.GetParameters(), param => param.IsOptional);

                    if (buttonMethod.GetParameters().Length <= 0 || hasDefaultValues)
                    {
                        object[] args;
                        if (hasDefaultValues)
                        {
                            args = Array.ConvertAll(buttonMethod.GetParameters(),
                                param => param.DefaultValue);
                        }
                        else
                        {
                            args = null;
                        }

                        if (target is MonoBehaviour behaviour)
                        {
                            if (args != null && args.Length > 0)
                            {
                                behaviour.GetType().GetMethod(buttonMethod.Name).Invoke(behaviour, args);
                            }
                            else
                            {
                                if (behaviour.enabled)
                                {
                                    behaviour.GetType().GetMethod(buttonMethod.Name)
                                        .Invoke(behaviour, new object[] { });
                                }
                            }

                            EditorUtility.SetDirty(behaviour);
                        }
                        else if (target is ScriptableObject scriptableObject)
                        {
                            if (args != null && args.Length > 0)
                            {
                                scriptableObject.GetType().GetMethod(buttonMethod.Name)
                                    .Invoke(scriptableObject, args);
                            }
                            else
                            {
                                scriptableObject.GetType().GetMethod(buttonMethod.Name)
                                    .Invoke(scriptableObject, new object[] { });
                            }

                            EditorUtility.SetDirty(scriptableObject);
                        }
                    }
                    else
                    {
                        if (target is MonoBehaviour behaviour)
                        {
                            QuamelioParameterWindow.ShowParameterWindow(behaviour, pair.Key, buttonAttribute);
                            EditorUtility.SetDirty(behaviour);
                        }
                        else if (target is ScriptableObject scriptableObject)
                        {
                            QuamelioParameterWindow.ShowParameterWindow(scriptableObject, pair.Key, buttonAttribute);
                            EditorUtility.SetDirty(scriptableObject);
                        }
                    }
                }
            }

            GUI.enabled = true;
        }
        #endif

        public static void DoButtonCreation(Object target, Object[] targets)
        {
            #if UNITY_EDITOR
            Dictionary<string, QuamelioEasyButtonAttribute> attributes = GetTargetEasyButtonAttributes(target.GetType());

            if (typeToAttribute.Count <= 0 || attributes == null || attributes.Count <= 0)
            {
                return;
            }

            QuamelioDefaultInspectorWrapper editorWrapper =
                new QuamelioDefaultInspectorWrapper(target, targets);
            QuamelioAnimSectionFoldout normalMethodsFoldout = new QuamelioAnimSectionFoldout("Click the Buttons",
                QuamelioSettingsManager.GetSettings<QuamelioEasyButtonSettings>().suffStyle);

            // Adding properties to existing default inspector.
            editorWrapper.fooldoutManager.SetAnimDuration(QuamelioSettingsManager
                .GetSettings<QuamelioEasyButtonSettings>()
                .methodParamContainerAnimSpeed);
            editorWrapper.fooldoutManager.AddSection(normalMethodsFoldout);

            normalMethodsFoldout.onDisplayGUI += normalRect =>
            {
                normalRect.width -= QuamelioEasyButtonSettings.defaultSettings.extraPropWidth;
                DrawButtons(attributes, target, normalRect);
            };

            // Since the original editor of this object is no longer being used, we need to draw its proerties again
            editorWrapper.onInspectorGUI += () =>
            {
                editorWrapper.originalEditor.OnInspectorGUI();
            };

            editorWrapper.onDestroy += () =>
            {
                Editor.DestroyImmediate(editorWrapper.originalEditor);
            };
            #endif
        }
    }
}
