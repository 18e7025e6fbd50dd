// Stand-in for Unity's camera (UnityEngine.Camera) and screen (UnityEngine.Screen). Plain: no engine behind them, nothing is drawn;
// the camera keeps its settings as data and projects points with plain pinhole maths; the screen is a fixed 1920x1080.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private RenderTexture m_TargetTexture;
        [SerializeField] private float m_Aspect = -1f;

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public int pixelWidth => m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
        public int pixelHeight => m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
        public float aspect { get => m_Aspect > 0f ? m_Aspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; set => m_Aspect = value; }

        // Nothing renders here.
        public void Render() { }

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);

        public Ray ViewportPointToRay(Vector3 pos)
        {
            float nx = pos.x * 2f - 1f, ny = pos.y * 2f - 1f;
            Quaternion rot = transform.rotation;
            Vector3 camPos = transform.position;
            if (m_Orthographic)
            {
                float h = m_OrthographicSize;
                return new Ray(camPos + rot * new Vector3(nx * h * aspect, ny * h, 0f), rot * Vector3.forward);
            }
            float t = (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            // The ray starts at the camera's position, while Unity starts it on the near clip
            // plane, which is not modelled here.
            return new Ray(camPos, rot * new Vector3(nx * t * aspect, ny * t, 1f));
        }
        public Ray ScreenPointToRay(Vector3 pos) => ViewportPointToRay(ScreenToViewportPoint(pos));
    }

    public sealed class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
    }
}
