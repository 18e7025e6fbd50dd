/*
 * Answers onTakeScreenShots. It fetches the camera anchor and the main Camera, renders each
 * ScreenShotPropertiesSO into its own Texture2D, appends that texture to the caller's list, and
 * afterwards restores the camera's pose and settings. Just before the first flat shot it raises
 * onScreenShot with flatMaterial, and it raises onScreenShot again once after the last shot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quamelio
{
    // Takes the eight pictures of a quote from the main Camera, in CreateQuote's order:
    // cover, front, back, flat back, flat left, flat right, flat ceiling, flat floor.
    public class ScreenShotManager : QuamelioMonoBehaviour
    {
        [QuamelioHeader]
        [SerializeField] private List<ScreenShotPropertiesSO> screenShotProperties = new List<ScreenShotPropertiesSO>();
        [Tooltip("The flat shots (from this index on) show each panel in this material with its quote text.")]
        [SerializeField] private Material flatMaterial;
        /// <summary>
        /// With the default of 3, entries 0 to 2 are ordinary shots and entries 3 and above are
        /// flat shots.
        /// </summary>
        [SerializeField] private int firstFlatShotIndex = 3;

        private void OnEnable()
        {
            EventBridge.Server.onTakeScreenShots += OnTakeScreenShots;
        }

        private void OnDisable()
        {
            EventBridge.Server.onTakeScreenShots -= OnTakeScreenShots;
        }

        /// <summary>
        /// One texture is added for each entry in screenShotProperties, in list order, even when
        /// there is no camera.
        /// </summary>
        private void OnTakeScreenShots(ref List<Texture2D> textures)
        {
            CameraReference cameraAnchor = null;
            Camera mainCamera = null;
            EventBridge.Scene.onFetchCamera?.Invoke(ref cameraAnchor, ref mainCamera);
            if (cameraAnchor == null || mainCamera == null)
            {
                QuamelioLog.LogError("No camera to take the screenshots with: the pictures stay blank.", this);
            }

            // What the shots change, put back afterwards.
            Vector3 anchorPosition = cameraAnchor != null ? cameraAnchor.transform.position : Vector3.zero;
            Quaternion anchorRotation = cameraAnchor != null ? cameraAnchor.transform.rotation : Quaternion.identity;
            bool orthographic = mainCamera != null && mainCamera.orthographic;
            float orthographicSize = mainCamera != null ? mainCamera.orthographicSize : 0f;
            int cullingMask = mainCamera != null ? mainCamera.cullingMask : 0;

            bool flatShown = false;
            for (int i = 0; i < screenShotProperties.Count; i++)
            {
                bool isFlat = i >= firstFlatShotIndex;
                // onScreenShot is raised only once, before the first flat shot, and not before
                // each flat shot.
                if (isFlat && !flatShown)
                {
                    EventBridge.Server.onScreenShot?.Invoke(flatMaterial);
                    flatShown = true;
                }

                textures.Add(TakeScreenShot(screenShotProperties[i], cameraAnchor, mainCamera));
            }
            // If no entry reaches firstFlatShotIndex, for example 3 entries with the index at 3,
            // neither onScreenShot call is made.
            if (flatShown)
            {
                EventBridge.Server.onScreenShot?.Invoke(flatMaterial);
            }

            if (cameraAnchor != null)
            {
                cameraAnchor.transform.position = anchorPosition;
                cameraAnchor.transform.rotation = anchorRotation;
            }
            if (mainCamera != null)
            {
                mainCamera.orthographic = orthographic;
                mainCamera.orthographicSize = orthographicSize;
                mainCamera.cullingMask = cullingMask;
            }
        }

        private Texture2D TakeScreenShot(ScreenShotPropertiesSO properties, CameraReference cameraAnchor, Camera mainCamera)
        {
            // A width or height of zero or less falls back to the current screen size.
            int width = properties.screenshotWidth > 0 ? properties.screenshotWidth : Screen.width;
            int height = properties.screenshotHeight > 0 ? properties.screenshotHeight : Screen.height;
            // The texture is created and named before the camera check, so a missing camera still
            // yields a blank, named texture.
            Texture2D texture = new Texture2D(width, height);
            texture.name = properties.filename;

            if (cameraAnchor == null || mainCamera == null)
            {
                return texture;
            }

            cameraAnchor.transform.position = properties.cameraAnchorPosition;
            cameraAnchor.transform.rotation = properties.cameraAnchorRotation;
            mainCamera.orthographic = properties.isOrthographic;
            mainCamera.orthographicSize = properties.orthographicSize;
            mainCamera.cullingMask = properties.cameraLayerMask.value;

            // A temporary target with a 24-bit depth buffer, released and destroyed after every
            // shot.
            RenderTexture renderTexture = new RenderTexture(width, height, 24);
            RenderTexture previousTarget = mainCamera.targetTexture;
            RenderTexture previousActive = RenderTexture.active;

            mainCamera.targetTexture = renderTexture;
            mainCamera.Render();
            // ReadPixels reads from RenderTexture.active, so the active texture must be set before
            // the read. Apply then uploads the pixels that were read.
            RenderTexture.active = renderTexture;
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture.Apply();

            // The previous active texture and the previous camera target are restored before the
            // temporary texture is freed.
            RenderTexture.active = previousActive;
            mainCamera.targetTexture = previousTarget;
            renderTexture.Release();
            Destroy(renderTexture);

            return texture;
        }
    }
}
