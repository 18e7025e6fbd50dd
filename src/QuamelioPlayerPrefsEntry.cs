/*
 * Serializable generic pair of a value and a PlayerPrefs key. Assigning value stores it, calls
 * ToPrefs, then raises onValueChanged, even when the value is unchanged.
 */
using System;
using UnityEngine;

namespace Quamelio
{
    [Serializable]
    public partial class QuamelioPlayerPrefsEntry<ValueType>
    {
        [SerializeField] private ValueType m_Value;
        [SerializeField] private string m_PlayerPrefsKey;
        
        public event Action<ValueType> onValueChanged;

        public ValueType value
        {
            get => m_Value;
            set
            {
                m_Value = value;
                ToPrefs();
                onValueChanged?.Invoke(m_Value);
            }
        }
    }
}
