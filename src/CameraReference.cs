/*
 * Answers EventBridge.Scene.onFetchCamera while enabled by filling the caller's two ref arguments
 * with itself and its child Camera. When no enabled instance is subscribed, the arguments keep
 * what the caller passed.
 */
using UnityEngine;

namespace Quamelio
{
    // On the orbit pivot, parent of the main Camera: hands out both.
    public class CameraReference : QuamelioMonoBehaviour
    {
        [QuamelioHeader]
        [SerializeField, ReadOnlyInInspector, AutoFindComponent(AutoFindMode.Child)] private Camera m_MainCamera;

        private void OnEnable()
        {
            EventBridge.Scene.onFetchCamera += OnFetchCamera;
        }

        private void OnDisable()
        {
            EventBridge.Scene.onFetchCamera -= OnFetchCamera;
        }

        private void OnFetchCamera(ref CameraReference cameraController, ref Camera mainCamera)
        {
            cameraController = this;
            mainCamera = m_MainCamera;
        }
    }
}
