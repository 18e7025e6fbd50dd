// Stand-in for Unity's video player (UnityEngine.Video.VideoPlayer). Plain: nothing is decoded or shown. Prepare() looks at the
// file behind `url` (a path or a file:// URL); a few frames later it raises errorReceived if the file is missing (or the URL is
// not a local file), else prepareCompleted. Play() on a prepared clip raises loopPointReached a few frames later (the empty clip ends).
using System;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }

    public class VideoClip : Object
    {
        [SerializeField] private string m_OriginalPath = "";
        public string originalPath => m_OriginalPath;
        public double length => 0.0;
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        private const int k_DelayFrames = 3;

        [SerializeField] private VideoSource m_Source = VideoSource.VideoClip;
        [SerializeField] private string m_Url = "";
        [SerializeField] private VideoClip m_Clip;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_IsLooping;
        [SerializeField] private VideoRenderMode m_RenderMode = VideoRenderMode.CameraFarPlane;
        [SerializeField] private RenderTexture m_TargetTexture;
        [SerializeField] private Camera m_TargetCamera;

        private enum Pending { None, Prepare, End }
        private Pending m_Pending;
        private int m_DueFrame;
        private bool m_IsPrepared;
        private bool m_IsPlaying;
        private bool m_PlayWhenPrepared;

        public event ErrorEventHandler errorReceived;
        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event EventHandler started;

        public VideoSource source { get => m_Source; set => m_Source = value; }
        public string url { get => m_Url; set { m_Url = value ?? ""; m_Source = VideoSource.Url; m_IsPrepared = false; } }
        public VideoClip clip { get => m_Clip; set { m_Clip = value; m_Source = VideoSource.VideoClip; m_IsPrepared = false; } }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool isLooping { get => m_IsLooping; set => m_IsLooping = value; }
        public VideoRenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public Camera targetCamera { get => m_TargetCamera; set => m_TargetCamera = value; }
        public bool isPrepared => m_IsPrepared;
        public bool isPlaying => m_IsPlaying;
        public double time { get; set; }
        public double length => 0.0;

        public void Prepare()
        {
            if (m_IsPrepared || m_Pending == Pending.Prepare) return;
            Schedule(Pending.Prepare);
        }

        public void Play()
        {
            if (!m_IsPrepared) { m_PlayWhenPrepared = true; Prepare(); return; }
            m_IsPlaying = true;
            time = 0.0;
            started?.Invoke(this);
            Schedule(Pending.End);
        }

        public void Pause() { m_IsPlaying = false; if (m_Pending == Pending.End) m_Pending = Pending.None; }

        public void Stop()
        {
            m_IsPlaying = false;
            m_IsPrepared = false;
            m_PlayWhenPrepared = false;
            m_Pending = Pending.None;
            time = 0.0;
        }

        private void Schedule(Pending what) { m_Pending = what; m_DueFrame = PlayerLoop.frameCount + k_DelayFrames; }

        private void Update()
        {
            if (m_Pending == Pending.None || PlayerLoop.frameCount < m_DueFrame) return;
            Pending what = m_Pending;
            m_Pending = Pending.None;
            if (what == Pending.Prepare) FinishPrepare();
            else if (what == Pending.End && m_IsPlaying)
            {
                if (!m_IsLooping) m_IsPlaying = false; else Schedule(Pending.End);
                loopPointReached?.Invoke(this);
            }
        }

        private void FinishPrepare()
        {
            string path = LocalPath();
            if (path == null || !File.Exists(path))
            {
                m_PlayWhenPrepared = false;
                string shown = m_Source == VideoSource.Url ? m_Url : m_Clip != null ? m_Clip.originalPath : "";
                errorReceived?.Invoke(this, "VideoPlayer cannot play url : " + shown);
                return;
            }
            m_IsPrepared = true;
            prepareCompleted?.Invoke(this);
            if (m_PlayWhenPrepared && !m_IsPlaying) { m_PlayWhenPrepared = false; Play(); }
        }

        private string LocalPath()
        {
            string u = m_Source == VideoSource.Url ? m_Url : m_Clip != null ? m_Clip.originalPath : null;
            if (string.IsNullOrEmpty(u)) return null;
            if (u.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                u = Uri.UnescapeDataString(u.Substring(7));
                if (u.Length >= 3 && u[0] == '/' && u[2] == ':') u = u.Substring(1);
                return u;
            }
            return u.Contains("://") ? null : u;
        }
    }
}
