// Stand-in for Unity's video player (UnityEngine.Video.VideoPlayer). Plain: nothing is decoded or shown. Prepare() looks at the
// file behind `url` (a path or a file:// URL); a few frames later it raises errorReceived if the file is missing (or the URL is
// not a local file), else prepareCompleted. Play() on a prepared clip raises loopPointReached a few frames later (the empty clip ends).
using System;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        /// <summary>
        /// Both preparation and playback end this many frames after the call, whatever the file's
        /// size or length, whereas Unity's timing depends on the media.
        /// </summary>
        private const int k_DelayFrames = 3;

        [SerializeField] private VideoSource m_Source = VideoSource.VideoClip;
        [SerializeField] private string m_Url = "";

        private enum Pending { None, Prepare, End }
        private Pending m_Pending;
        private int m_DueFrame;
        private bool m_IsPrepared;
        private bool m_IsPlaying;
        private bool m_PlayWhenPrepared;

        public event ErrorEventHandler errorReceived;
        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public string url { get => m_Url; set { m_Url = value ?? ""; m_Source = VideoSource.Url; m_IsPrepared = false; } }
        public bool isPrepared => m_IsPrepared;

        public void Prepare()
        {
            if (m_IsPrepared || m_Pending == Pending.Prepare) return;
            Schedule(Pending.Prepare);
        }

        public void Play()
        {
            if (!m_IsPrepared) { m_PlayWhenPrepared = true; Prepare(); return; }
            m_IsPlaying = true;
            Schedule(Pending.End);
        }

        public void Stop()
        {
            m_IsPlaying = false;
            m_IsPrepared = false;
            m_PlayWhenPrepared = false;
            m_Pending = Pending.None;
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
                m_IsPlaying = false;
                loopPointReached?.Invoke(this);
            }
        }

        private void FinishPrepare()
        {
            string path = LocalPath();
            if (path == null || !File.Exists(path))
            {
                m_PlayWhenPrepared = false;
                string shown = m_Source == VideoSource.Url ? m_Url : "";
                errorReceived?.Invoke(this, "VideoPlayer cannot play url : " + shown);
                return;
            }
            m_IsPrepared = true;
            prepareCompleted?.Invoke(this);
            if (m_PlayWhenPrepared && !m_IsPlaying) { m_PlayWhenPrepared = false; Play(); }
        }

        private string LocalPath()
        {
            string u = m_Source == VideoSource.Url ? m_Url : null;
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
