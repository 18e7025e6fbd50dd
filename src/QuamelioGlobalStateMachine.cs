using UnityEngine;
using UnityEngine.SceneManagement;

namespace Quamelio
{
    /// <summary>
    /// Components of this type are only meant to be created through CreatePersistentInstance, which
    /// also marks them DontDestroyOnLoad.
    /// </summary>
    [AddComponentMenu("")] // Prevent unwated addition to manually added GameObjects.
    public class QuamelioGlobalStateMachine : QuamelioMonoBehaviour
    {
        public const bool LogStateChanges = true;
        private readonly StateMachine m_StateMachine = new StateMachine(nameof(QuamelioGlobalStateMachine), logStateChanges: LogStateChanges);
        private Scene m_ActiveScene;
        private IState m_StateToPushAfterStart;

        private static readonly string s_Tag = QuamelioLog.MakeTag(Color.yellow);

        #region MonoBehaviours
        private void OnEnable()
        {
            // Handlers are added on enable and removed on disable in matching pairs, so a disabled
            // instance reacts to no scene events.
            QuamelioSceneManager.sceneLoaded += FindFirstStateOnSceneLoad;
            QuamelioSceneManager.sceneUnloading += ClearStateMachineOnSceneUnload;
        }

        private void OnDisable()
        {
            QuamelioSceneManager.sceneLoaded -= FindFirstStateOnSceneLoad;
            QuamelioSceneManager.sceneUnloading -= ClearStateMachineOnSceneUnload;
        }

        private void Update()
        {
            // The state found on scene load is not pushed inside the load callback. It waits for
            // the next Update and is pushed before that frame's Unity_Update event is sent.
            if (m_StateToPushAfterStart != null)
            {
                m_StateMachine.PushState(m_StateToPushAfterStart);
                m_StateToPushAfterStart = null;
            }

            m_StateMachine.SendEvent(StateEvent.Unity_Update);
        }

        private void FixedUpdate()
        {
            m_StateMachine.SendEvent(StateEvent.Unity_FixedUpdate);
        }

        private void LateUpdate()
        {
            m_StateMachine.SendEvent(StateEvent.Unity_LateUpdate);
        }

        private void OnApplicationQuit()
        {
            // Remove all references so that the states can clean up as much as possible before the application quits
            m_StateMachine.Purge();
        }

        #endregion

        #region Helpers

        public static QuamelioGlobalStateMachine CreatePersistentInstance()
        {
            GameObject persistentStateMachine = new GameObject(nameof(QuamelioGlobalStateMachine));
            QuamelioGlobalStateMachine stateMachineBehaviour =
                persistentStateMachine.AddComponent<QuamelioGlobalStateMachine>();
            DontDestroyOnLoad(persistentStateMachine);
            return stateMachineBehaviour;
        }

        /// <summary>
        /// Usually not necessary. Scene load callbacks will init the stack when we need it.
        /// But in edge cases when an existing scene with a state and a persistent object with a state
        /// are active in the same scene and both persist the scene load event, we can call this to
        /// restart the existing state and push the persistent state onto it to ensure the one that got
        /// destroyed by Unity gets re-initialized.
        /// </summary>
        public void CheckNow()
        {
            // default(LoadSceneMode) is Single, so this always takes the full-scene-load path.
            FindFirstStateOnSceneLoad(default, default);
        }

        #endregion

        private void FindFirstStateOnSceneLoad(Scene scene, LoadSceneMode loadMode)
        {
            if (loadMode != LoadSceneMode.Additive)
            {
                // Going by the message, a full scene load expects an empty stack, since the unload
                // handler purges it first.
                if (!m_StateMachine.IsActiveState(null))
                {
                    QuamelioLog.LogError(
                        "State machine not empty after full scene change!",
                        tag: s_Tag);
                }

                // A null result is still stored and logged; Update then pushes nothing.
                m_StateToPushAfterStart = QuamelioUnityUtility.FindInterface<IState>(false);
                if (m_StateToPushAfterStart == null)
                {
                    QuamelioLog.LogError($"Couldn't find IState in scene {scene.name}", this, s_Tag);
                }

                m_ActiveScene = scene;
            }
            // Do nothing when loading a new scene additively, because we don't know yet whether it will
            // become the new active scene, or whether it will be discarded with no state change at all.
        }

        private void ClearStateMachineOnSceneUnload(Scene unloadedScene)
        {
            // Check whether the unloaded scene has an active IState.
            if (m_ActiveScene.buildIndex == unloadedScene.buildIndex)
            {
                // Flush the state stack when the root scene was unloaded.
                m_StateMachine.Purge();
            }
        }
    }
}
