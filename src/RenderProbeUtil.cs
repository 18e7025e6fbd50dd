using UnityEngine;

namespace Quamelio
{
    // Keeps the render id of the reflection probe's last render.
    public class RenderProbeUtil : QuamelioMonoBehaviour
    {
        [SerializeField, ReadOnlyInInspector] private int m_ReflectionID;

        public void SetReflectionID(int renderId)
        {
            m_ReflectionID = renderId;
        }
    }
}
