// Stand-in for QuickOutline (the outline renderer effect, namespace QuickOutline). Not the real plug-in: plain data, nothing is
// drawn here; the component keeps its mode, colour and width (and Behaviour.enabled) for the code that sets and reads them.
using UnityEngine;

namespace QuickOutline
{
    public class Outline : MonoBehaviour
    {
        public enum Mode { OutlineAll, OutlineVisible }

        [SerializeField] private Mode outlineMode;
        [SerializeField] private Color outlineColor = Color.white;
        [SerializeField] private float outlineWidth = 2f;

        public Mode OutlineMode { get => outlineMode; set => outlineMode = value; }
        public Color OutlineColor { get => outlineColor; set => outlineColor = value; }
        public float OutlineWidth { get => outlineWidth; set => outlineWidth = value; }
    }
}
