/*
 * Loads and stores the entry's m_Value in PlayerPrefs. A bool or int goes into an int slot, a
 * float into a float slot, and a string into a string slot; any other ValueType throws
 * NotSupportedException. An empty or null m_PlayerPrefsKey turns persistence off: loading yields
 * the default and saving does nothing.
 */
using System;
using UnityEngine;

namespace Quamelio
{
    public partial class QuamelioPlayerPrefsEntry<ValueType>
    {
        public void FromPrefs(ValueType defaultValue)
        {
            // When no key is set or nothing is stored yet, the caller's defaultValue is used
            // without touching PlayerPrefs.
            if (string.IsNullOrEmpty(m_PlayerPrefsKey) || !PlayerPrefs.HasKey(m_PlayerPrefsKey))
            {
                m_Value = defaultValue;
                return;
            }

            Type type = typeof(ValueType);
            object stored;
            if (type == typeof(bool))
                stored = PlayerPrefs.GetInt(m_PlayerPrefsKey) != 0;
            else if (type == typeof(int))
                stored = PlayerPrefs.GetInt(m_PlayerPrefsKey);
            else if (type == typeof(float))
                stored = PlayerPrefs.GetFloat(m_PlayerPrefsKey);
            else if (type == typeof(string))
                stored = PlayerPrefs.GetString(m_PlayerPrefsKey);
            else
                throw new NotSupportedException($"{nameof(QuamelioPlayerPrefsEntry<ValueType>)} can't store {type.Name}");

            // Each branch boxes a value of exactly ValueType's type, so this unboxing cast
            // succeeds.
            m_Value = (ValueType)stored;
        }

        private void ToPrefs()
        {
            if (string.IsNullOrEmpty(m_PlayerPrefsKey))
                return;

            // The switch tests the runtime value. A null string matches none of the type patterns,
            // which is why it needs its own case.
            switch (m_Value)
            {
                case bool b:
                    PlayerPrefs.SetInt(m_PlayerPrefsKey, b ? 1 : 0);
                    break;
                case int i:
                    PlayerPrefs.SetInt(m_PlayerPrefsKey, i);
                    break;
                case float f:
                    PlayerPrefs.SetFloat(m_PlayerPrefsKey, f);
                    break;
                case string s:
                    PlayerPrefs.SetString(m_PlayerPrefsKey, s);
                    break;
                case null when typeof(ValueType) == typeof(string):
                    // A null string is saved as "", so FromPrefs returns "" and not null.
                    PlayerPrefs.SetString(m_PlayerPrefsKey, "");
                    break;
                default:
                    // A null value of a type other than string also reaches this case.
                    throw new NotSupportedException($"{nameof(QuamelioPlayerPrefsEntry<ValueType>)} can't store {typeof(ValueType).Name}");
            }
        }
    }
}
