using UnityEngine;

namespace Quamelio
{
    // The id of the material asset on this object, so that the state can be saved and restored.
    public class MaterialID : QuamelioMonoBehaviour
    {
        [SerializeField, ReadOnlyInInspector] private string m_ID;

        public void SetID(string id)
        {
            m_ID = id;
        }

        public string GetID()
        {
            return m_ID;
        }
    }
}
