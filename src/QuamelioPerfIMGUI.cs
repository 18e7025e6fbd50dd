/*
 * Draws an overlay in the top-right corner of the screen's safe area. It shows the frame rate and,
 * while m_WatchGarbage is set, garbage-collector allocation figures. Update reads the profiler
 * recorder started in OnEnable and keeps the latest, largest and summed per-frame allocation in
 * fields. OnGUI scales the font to the screen height, formats those fields through
 * GetUnitsForMemorySize and stacks the labels downward, each with a dark drop shadow.
 * CreatePersistentInstance puts the component on its own GameObject that survives scene loads.
 */
using System.Text;
using Unity.Profiling;
using UnityEngine;

namespace Quamelio
{
    public class QuamelioPerfIMGUI : QuamelioMonoBehaviour
    {
        private bool m_IsVisible = true;
        private readonly StringBuilder m_StringBuilder = new StringBuilder();

        private const float s_CornerOffsetSize = 24f;
        private const int s_ReferenceFontSize = 72; // because the reference is defined in px of a 1920 x 1080 monitor.

        private static readonly Vector2 s_ReferenceScreenSize = new Vector2(1920f, 1080f);
        /// <summary>
        /// The white copy is drawn 4 px up and left of the black one, so the black text shows as a
        /// shadow to the lower right.
        /// </summary>
        private static readonly Vector2 s_TextLayeringOffset = -Vector2.one * 4f;
        
        private bool m_WatchGarbage;
        private GUIStyle m_TextStyleForeground;
        private GUIStyle m_TextStyleBackground;
        private GUIContent m_Framerate;
        private GUIContent m_Garbage;

        private ProfilerRecorder m_GarbageRecorder;
        /// <summary>
        /// Largest single-frame allocation seen, compared against each new sample in Update.
        /// </summary>
        private long m_GarbageRecorderMaxAlloc;
        private long m_GarbageRecorderCurrentAlloc;
        private long m_GarbageRecorderSampleCount;
        /// <summary>
        /// Running sum of every sampled frame's allocation; together with
        /// m_GarbageRecorderSampleCount it covers all frames since the fields were zero.
        /// </summary>
        private long m_GarbageRecorderAccumulator;

        public static void CreatePersistentInstance()
        {
           GameObject perfIMGUIObj = new GameObject(nameof(QuamelioPerfIMGUI));
           perfIMGUIObj.AddComponent<QuamelioPerfIMGUI>();
           DontDestroyOnLoad(perfIMGUIObj);
        }

        private void Awake()
        {
            m_TextStyleForeground = new GUIStyle();
            m_TextStyleForeground.alignment = TextAnchor.UpperRight;
            m_TextStyleForeground.normal.textColor = Color.white;
            m_TextStyleForeground.fontStyle = FontStyle.Bold;
            m_TextStyleForeground.fontSize = s_ReferenceFontSize;

            m_TextStyleBackground = new GUIStyle(m_TextStyleForeground);
            m_TextStyleBackground.normal.textColor = Color.black;

            m_Framerate = new GUIContent();
            m_Garbage = new GUIContent();
        }

        private void OnEnable()
        {
            // A capacity of 1 keeps only the newest sample, which is all Update needs through
            // LastValue.
            m_GarbageRecorder = ProfilerRecorder.StartNew(
                ProfilerCategory.Memory,
                "GC Allocated In Frame",
                capacity: 1,
                ProfilerRecorderOptions.Default);
        }

        private void OnDisable()
        {
            // The recorder is disposed here and a new one is started on the next OnEnable; the
            // max, sum and count fields are not reset by this.
            m_GarbageRecorder.Dispose();
        }

        private void Update()
        {
            // Valid guards against reading a recorder that failed to start or has already been
            // disposed.
            if (m_WatchGarbage && m_GarbageRecorder.Valid)
            {
                m_GarbageRecorderCurrentAlloc = m_GarbageRecorder.LastValue;
                if (m_GarbageRecorderCurrentAlloc > m_GarbageRecorderMaxAlloc)
                {
                    m_GarbageRecorderMaxAlloc = m_GarbageRecorderCurrentAlloc;
                }

                m_GarbageRecorderAccumulator += m_GarbageRecorderCurrentAlloc;
                ++m_GarbageRecorderSampleCount;
            }
        }

        private void DrawLabelWithDropshadow(Rect rect, GUIContent content)
        {
            GUI.Label(rect, content, m_TextStyleBackground);
            rect.position += s_TextLayeringOffset;
            GUI.Label(rect, content, m_TextStyleForeground);
        }

        /// <summary>
        /// Divides by 1024 at most three times, truncating each time, and returns the unit reached.
        /// For example, 5,000,000 bytes gives 4882 KB, then 4 MB, and stops because 4 / 1024 is 0.
        /// Values from 1024 GB upward stay in GB.
        /// </summary>
        private string GetUnitsForMemorySize(ref long bytes)
        {
            string units = "B";
            if (bytes / 1024 >= 1)
            {
                bytes = bytes / 1024;
                units = "KB";
                if (bytes / 1024 >= 1)
                {
                    bytes = bytes / 1024;
                    units = "MB";
                    if (bytes / 1024 >= 1)
                    {
                        bytes = bytes / 1024;
                        units = "GB";
                    }
                }
            }
            
            return units;
        }

        private void OnGUI()
        {
            if (!m_IsVisible)
            {
                return;
            }
            
            // Scales the 1080p reference font to the current height: on a 720 px screen, 72 ×
            // 0.667 gives 48.
            float ratio = Screen.height / s_ReferenceScreenSize.y;
            m_TextStyleForeground.fontSize = Mathf.RoundToInt(s_ReferenceFontSize * ratio);
            m_TextStyleBackground.fontSize = m_TextStyleForeground.fontSize;
            
            // Screen.safeArea keeps the text clear of notches and rounded corners, and 24 px more
            // is kept from the top and right edges.
            Rect rect = Screen.safeArea;
            Rect drawRect = new Rect(rect.xMin, rect.yMin, rect.width, rect.height);
            drawRect.xMax -= s_CornerOffsetSize;
            drawRect.yMin += s_CornerOffsetSize;
            // The displayed value is the instantaneous rate of the last frame: a deltaTime of 0.02
            // s shows 50.
            m_StringBuilder.Clear().Append(Mathf.RoundToInt(1f / Time.deltaTime));
            m_Framerate.text = m_StringBuilder.ToString();
            Vector2 preferredSize = m_TextStyleBackground.CalcSize(m_Framerate);
            // Sizing the rect from the right edge keeps the text right-aligned, whatever its
            // width.
            drawRect.xMin = drawRect.xMax - preferredSize.x;
            drawRect.yMax = drawRect.yMin + preferredSize.y;
            DrawLabelWithDropshadow(drawRect, m_Framerate);
            // Moving y by the label's height places the next label directly below this one.
            drawRect.y += drawRect.height;

            if (m_WatchGarbage)
            {
                // Current frame
                long gcCurrentAlloc = m_GarbageRecorderCurrentAlloc;
                // Local copies are passed by ref, so scaling to units leaves the stored byte
                // counts untouched for later frames.
                string gcCurrentUnits = GetUnitsForMemorySize(ref gcCurrentAlloc);
                
                // Accumulated
                long gcAccumulator = m_GarbageRecorderAccumulator;
                string gcAccumulatorUnits = GetUnitsForMemorySize(ref gcAccumulator);
                
                // Max
                long gcMaxAlloc = m_GarbageRecorderMaxAlloc;
                string gcMaxUnits = GetUnitsForMemorySize(ref gcMaxAlloc);
                
                m_StringBuilder.Clear().Append("GC alloc: ")
                    .Append(gcCurrentAlloc).Append(' ').Append(gcCurrentUnits).Append('\n')
                    .Append("GC max: ")
                    .Append(gcMaxAlloc).Append(' ').Append(gcMaxUnits).Append('\n')
                    .Append("GC accum: ")
                    .Append(gcAccumulator).Append(' ').Append(gcAccumulatorUnits);
                m_Garbage.text = m_StringBuilder.ToString();
                preferredSize = m_TextStyleBackground.CalcSize(m_Garbage);
                drawRect.xMin = drawRect.xMax - preferredSize.x;
                drawRect.yMax = drawRect.yMin + preferredSize.y;
                DrawLabelWithDropshadow(drawRect, m_Garbage);
                drawRect.y += drawRect.height;
            }
        }
    }
}
