/*
 * Runs start-up: a splash scene plays a streamed video, then Main loads Init as the single scene
 * if needed, followed by Menu and then Design, both additively, and makes Design the active scene.
 * The splash moves on when the video ends or errors, when setup throws, or when the video is still
 * unprepared two seconds after Start. A guard flag makes each splash start scene loading at most
 * once. Main also picks a mobile or desktop layout first, and creates a persistent global state
 * machine after Design loads if none exists.
 */
using UnityEngine;
using UnityEngine.Video;
using MEC;
using System.IO;

using UnityEngine.SceneManagement;

namespace Quamelio
{
    public static class Main
    {
        /// <summary>
        /// Scene names passed to SceneManager; they have to match the scene names in the build.
        /// </summary>
        public const string splash = "Splash";
        public const string design = "Design";
        public const string menu = "Menu";
        public const string init = "Init";
        /// <summary>
        /// Set by DeterminePlatformLayout each time SceneStart runs.
        /// </summary>
        public static Layout layout;

        #region setup
        /// <summary>
        /// SubsystemRegistration is the earliest of the three load hooks here, so the screen-events
        /// instance exists before the BeforeSceneLoad and AfterSceneLoad hooks run.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Init()
        {
            // Create the global persistent instance so we can check which screen we are on.
            ScreenEvents.CreatePersistentInstance();
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void WebInit()
        {
        }


        /// <summary>
        /// Called by the AfterSceneLoad hook and by SplashScene.LoadScenes. If Init is not loaded,
        /// it is loaded in Single mode, which replaces every open scene, and Menu follows once that
        /// load completes; otherwise Menu loads immediately.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        public static void SceneStart()
        {
            DeterminePlatformLayout();

            Scene initScene = SceneManager.GetSceneByName(init);
            Scene designScene = SceneManager.GetSceneByName(design);
            Scene menuScene = SceneManager.GetSceneByName(menu);

            if (!initScene.isLoaded)
            {
                SceneManager.LoadSceneAsync(init, LoadSceneMode.Single).completed += (_) =>
                {
                    LoadMenuScene();
                };
            }
            else
            {
                LoadMenuScene();
            }
        }

        public static void DeterminePlatformLayout()
        {
            if (QuamelioUnityUtility.IsTargetPlatformMobile())
            {
                layout = Layout.Mobile;
            }
            else
            {
                layout = Layout.Desktop;
            }
        }

        static void LoadMenuScene()
        {
            // Design is requested only after Menu finishes, so the loads happen one after another.
            SceneManager.LoadSceneAsync(menu, LoadSceneMode.Additive).completed += (_) => { LoadDesignScene(); };
        }

        public static AsyncOperation LoadDesignScene()
        {
            AsyncOperation ao = SceneManager.LoadSceneAsync(design, LoadSceneMode.Additive);
            ao.completed += (_) =>
            {
                // The state machine is created and checked only when none exists, so reloading
                // Design does not create a second one.
                if (UnityEngine.Object.FindObjectOfType<QuamelioGlobalStateMachine>() == null) QuamelioGlobalStateMachine.CreatePersistentInstance().CheckNow();
                // Making Design the active scene sends objects created afterwards into it.
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(design));
            };

            return ao;
        }
        #endregion
    }

    public class SplashScene : QuamelioMonoBehaviour
    {
        [AutoFindComponent(AutoFindMode.Scene)]
        [SerializeField]
        [ReadOnlyInInspector]
        private Camera m_Camera;

        [AutoFindComponent(AutoFindMode.Self)]
        [SerializeField]
        [ReadOnlyInInspector]
        private VideoPlayer m_VideoPlayer;

        /// <summary>
        /// File name looked up inside StreamingAssets.
        /// </summary>
        private const string filename = "QuamelioSplash_Portrait.mp4";
        /// <summary>
        /// Set by the first LoadScenes call so that the end, error and timeout paths cannot start
        /// loading a second time.
        /// </summary>
        private bool m_ScenesLoading;

        void Start()
        {
            try
            {
                string videoPath = Path.Combine(Application.streamingAssetsPath, filename);

                if (Application.platform != RuntimePlatform.WebGLPlayer && Application.platform != RuntimePlatform.Android)
                {
                    videoPath = "file://" + videoPath;
                }
                
                m_VideoPlayer.url = videoPath;
                m_VideoPlayer.Prepare();

                // Fallback: if the player still is not prepared after two seconds, it is disabled
                // and scene loading starts anyway. A prepared video plays through and triggers
                // loading when it ends.
                Timing.CallDelayed(2f, () =>
                {
                    if (m_VideoPlayer != null && !m_VideoPlayer.isPrepared)
                    {
                        m_VideoPlayer.enabled = false;
                        LoadScenes();
                    }
                });
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                LoadScenes();
            }
        }

        private void LoadScenes()
        {
            if (m_ScenesLoading) return;
            m_ScenesLoading = true;
            Main.SceneStart();
        }

        private void OnEnable()
        {
            // OnEnable runs before Start, so these handlers are already attached when Start calls
            // Prepare.
            m_VideoPlayer.errorReceived += VideoErrored;
            m_VideoPlayer.prepareCompleted += VideoPrepared;
            m_VideoPlayer.loopPointReached += VideoEndReached;
        }

        private void OnDisable()
        {
            m_VideoPlayer.errorReceived -= VideoErrored;
            m_VideoPlayer.prepareCompleted -= VideoPrepared;
            m_VideoPlayer.loopPointReached -= VideoEndReached;

        }

        void VideoEndReached(VideoPlayer video)
        {
            LoadScenes();
        }

        private void VideoPrepared(VideoPlayer vp)
        {
            // Playback starts as soon as preparation completes.
            vp.Play();
        }

        void VideoErrored(VideoPlayer vp, string e)
        {
            // Stops the player and moves on, so a failed video does not leave the splash stuck.
            vp.Stop();
            LoadScenes();
        }
    }
}
