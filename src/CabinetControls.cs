/*
 * Drives a camera rig around a cabinet from touch and non-touch input, orbiting with one finger,
 * pinch-zooming with two and zooming with a scroll-style axis. Start gets the orbit pivot and
 * camera through the event bridge, and OnEnable hooks the input callbacks. Primary touch start
 * launches the orbit coroutine, secondary touch start launches pinch detection, and primary
 * release raycasts for a selection tap before stopping the orbit. isDragging and isZooming are
 * shared across these callbacks so a drag or pinch does not also count as a tap. Every zoom path
 * ends in Zoom, which moves the camera along local z and sets its field of view from
 * zoomLensCurve.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Quamelio
{
    public class CabinetControls : QuamelioMonoBehaviour
    {
        [QuamelioHeader]
        [AutoFindComponent(AutoFindMode.Scene, true)]
        [SerializeField, ReadOnlyInInspector]
        private DesignMenuManagerUI designMenu = null;
        [SerializeField, ReadOnlyInInspector]
        private Camera mainCamera = null;
        [SerializeField, ReadOnlyInInspector]
        private CameraReference cameraController = null;
        [SerializeField, Space(10f)]
        private float cameraSpeed = 10f;
        [SerializeField]
        private float xSpeed = 120f;
        [SerializeField]
        private float ySpeed = 120f;
        [SerializeField]
        private float orbitClampDegree = 89f;
        [SerializeField]
        private float minZoomZ = -7.5f;
        [SerializeField]
        private float maxZoomZ = -1.2f;
        /// <summary>
        /// Evaluated with the camera's local z as input, so its keys should span minZoomZ to
        /// maxZoomZ.
        /// </summary>
        [SerializeField, Header("Set curve to match Min/Max Zoom")]
        private AnimationCurve zoomLensCurve = null;

        /// <summary>
        /// Set only by the onCabMoveable event; when false, orbiting, tap selection and scroll zoom
        /// do nothing, though pinch zoom still runs.
        /// </summary>
        private bool isOverCab = false;
        private Transform cameraTransform;
        private Transform cameraOrbitTransform;

        private TouchControls controls;

        private Coroutine zoomCoroutine;
        private Coroutine orbitCoroutine;

        /// <summary>
        /// Diagonal of the screen in pixels, used to scale pinch distances into zoom steps.
        /// </summary>
        private float screenSize;
        private bool isDragging = false;
        private bool isZooming = false;

        void Awake()
        {
            controls = new TouchControls();
        }

        private void OnDestroy()
        {

        }

        private void Start()
        {
            // Both fields are passed by ref, and the transforms cached below are read from them
            // right after this call.
            EventBridge.Scene.onFetchCamera.Invoke(ref cameraController, ref mainCamera);

            cameraOrbitTransform = this.cameraController.transform;
            cameraTransform = this.mainCamera.transform;

            var usableScreen = new Vector2(Screen.width, Screen.height);

            screenSize = usableScreen.magnitude;
        }

        void OnEnable()
        {
            EventBridge.Cabinet.onCabMoveable += OnIsCabMoveable;
            controls.Enable();
            controls.Touch.SecondaryTouchContact.started += ZoomStartTouch;
            controls.Touch.SecondaryTouchContact.canceled += ZoomEndTouch;
            controls.Touch.PrimaryFingerContact.started += TapOrbit;
            controls.Touch.PrimaryFingerContact.canceled += TapOrbitEnd;
            controls.NonTouch.Zoom.performed += ZoomStartNonTouch;
        }

        void OnDisable()
        {
            EventBridge.Cabinet.onCabMoveable -= OnIsCabMoveable;
            controls.Disable();
            controls.Touch.SecondaryTouchContact.started -= ZoomStartTouch;
            controls.Touch.SecondaryTouchContact.canceled -= ZoomEndTouch;
            controls.Touch.PrimaryFingerContact.started -= TapOrbit;
            controls.Touch.PrimaryFingerContact.canceled -= TapOrbitEnd;
            controls.NonTouch.Zoom.performed -= ZoomStartNonTouch;
        }

        private void OnIsCabMoveable(bool moveable)
        {
            isOverCab = moveable;
        }

        private void TapOrbit(InputAction.CallbackContext context)
        {
            // Only the latest handle is kept; TapOrbitEnd stops that one.
            orbitCoroutine = StartCoroutine(Orbit(context));
        }

        private void RayCastPointer()
        {
            if (!isOverCab)
                return;

            var tap = controls.Touch.PrimaryFingerPosition.ReadValue<Vector2>();
            var ray = mainCamera.ScreenPointToRay(tap);
            RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction);
            if (hits.Length != 0)
            {
                foreach (var item in hits)
                {
                    var iSelectable = item.transform.GetComponent<ISelectable>();
                    var iDoor = item.transform.GetComponent<DoorSelectable>();
                    // A hit counts as a tap only when the press neither dragged nor overlapped a
                    // pinch; components are still fetched for every hit.
                    if (!isDragging && !isZooming)
                    {
                        // ISelectable takes priority; the door event fires only for hits without
                        // one.
                        if (iSelectable != null)
                        {
                            iSelectable.OnSelect();
                        }
                        else if (iDoor != null)
                        {
                            EventBridge.UX.onAnimateDoor?.Invoke(item.collider);
                        }
                    }
                }
            }

            // Reset here because the orbit loop sets it last from the previous frame's comparison.
            isDragging = false;
        }

        private IEnumerator<float> Orbit(InputAction.CallbackContext context)
        {
            yield return float.NegativeInfinity; // Start coroutine after frame
            if (!isOverCab)
                yield break;

            EventBridge.Menu.onClosePopUpMenu?.Invoke(PopUpEnum.MainFooter);

            var tapPos = controls.Touch.PrimaryFingerPosition.ReadValue<Vector2>();
            tapPos = mainCamera.ScreenToViewportPoint(tapPos);
            var tapPosStart = tapPos;

            // DeltaAngle maps 0..360 into -180..180, so a pitch stored as 350 becomes -10 and the
            // ±orbitClampDegree clamp works on it.
            var cameraEuler = new Vector2(Mathf.DeltaAngle(0, cameraOrbitTransform.localEulerAngles.x), Mathf.DeltaAngle(0, cameraOrbitTransform.localEulerAngles.y));

            var startX = tapPos.x;
            var startY = tapPos.y;
            var YRotation = 0f;
            var XRotation = 0f;
            var deltaYCurrent = 0f;
            var deltaXCurrent = 0f;

            while (true)
            {
                // tapPosStart never changes, so once the finger has left its first viewport point
                // the press stays a drag even if it returns there before release.
                if (tapPos == tapPosStart)
                {
                    isDragging = false;
                }
                else
                {
                    isDragging = true;
                }

                cameraEuler = new Vector2(Mathf.DeltaAngle(0, cameraOrbitTransform.localEulerAngles.x), Mathf.DeltaAngle(0, cameraOrbitTransform.localEulerAngles.y));
                tapPos = controls.Touch.PrimaryFingerPosition.ReadValue<Vector2>();
                tapPos = mainCamera.ScreenToViewportPoint(tapPos);
                deltaXCurrent = tapPos.x - startX;
                deltaYCurrent = tapPos.y - startY;

                // Deltas are viewport fractions, so a move of 0.1 screen widths with xSpeed 120
                // yaws 12 degrees; vertical movement drives pitch.
                YRotation = xSpeed * deltaXCurrent;
                XRotation = ySpeed * deltaYCurrent;

                // A second finger ends orbiting so the pinch coroutine owns the gesture.
                if (controls.Touch.SecondaryTouchContact.IsPressed())
                {
                    yield break;
                }

                // Pitch is negated so dragging up tilts the pivot down; yaw is left unclamped.
                cameraOrbitTransform.localRotation = Quaternion.Euler(Mathf.Clamp(cameraEuler.x + -XRotation, -orbitClampDegree, orbitClampDegree), cameraEuler.y + YRotation, 0f);

                // The start point moves each frame, so rotation follows per-frame movement rather
                // than total distance from the first touch.
                startX = tapPos.x;
                startY = tapPos.y;
                deltaYCurrent = 0f;
                deltaXCurrent = 0f;
                yield return float.NegativeInfinity;
            }
        }

        private void TapOrbitEnd(InputAction.CallbackContext context)
        {
            // Runs before the coroutine is stopped so it still sees the isDragging value the orbit
            // left.
            RayCastPointer();
            if (orbitCoroutine != null)
                StopCoroutine(orbitCoroutine);

            // Pinch state is cleared on primary release, not when the second finger lifts.
            isZooming = false;
        }

        private void ZoomStartTouch(InputAction.CallbackContext context)
        {
            isZooming = true;
            zoomCoroutine = StartCoroutine(ZoomDetection(context));
        }

        private void ZoomEndTouch(InputAction.CallbackContext context)
        {
            if (zoomCoroutine != null)
                StopCoroutine(zoomCoroutine);
        }

        private IEnumerator ZoomDetection(InputAction.CallbackContext context)
        {
            // Seeded with the finger spacing at pinch start so the first frame compares against
            // it.
            float previousDistance = Vector2.Distance(controls.Touch.PrimaryFingerPosition.ReadValue<Vector2>(), controls.Touch.SecondaryFingerPosition.ReadValue<Vector2>()), distance = 0f;

            while (true)
            {
                distance = Vector2.Distance(controls.Touch.PrimaryFingerPosition.ReadValue<Vector2>(), controls.Touch.SecondaryFingerPosition.ReadValue<Vector2>());

                if (distance > previousDistance)
                {
                    if (cameraTransform.localPosition.z > maxZoomZ)
                        break;

                    // Step scales with the current spacing, not the change: with a 2203-pixel
                    // diagonal and fingers 500 pixels apart, the target moves about 1.13 units in,
                    // and about 1.82 units out for a pinch closing to that spacing.
                    Zoom(distance / screenSize * 5f);
                }
                else if (distance < previousDistance)
                {
                    if (cameraTransform.localPosition.z < minZoomZ)
                        break;

                    Zoom(-(distance / screenSize * 8f));
                }

                // Equal distances leave the camera unchanged for that frame.
                previousDistance = distance;
                yield return null;
            }
        }

        private void ZoomStartNonTouch(InputAction.CallbackContext context)
        {
            if (!isOverCab)
                return;

            var amount = context.ReadValue<float>();

            // Values between -1 and 1 are ignored; an amount of 120 sets a target 12 units away.
            if (amount >= 1.0f)
            {
                if (cameraTransform.localPosition.z > maxZoomZ)
                    return;

                Zoom(amount / 10f);
            }
            else if (amount <= -1.0f)
            {
                if (cameraTransform.localPosition.z < minZoomZ)
                    return;

                Zoom(amount / 10f);
            }
        }

        private void Zoom(float zoomSpeed)
        {
            // x and y of the target are zero, so each call also eases the camera's local x and y
            // toward the pivot axis.
            Vector3 zoomTarget = new Vector3(0, 0, cameraTransform.localPosition.z);

            zoomTarget.z += 1f * zoomSpeed;

            // Only a fraction of the step is applied per call: from z -5 with step 1, deltaTime
            // 0.016 and cameraSpeed 10 give a factor of 0.16, so z becomes -4.84.
            cameraTransform.localPosition = Vector3.Lerp(cameraTransform.localPosition, zoomTarget, Time.deltaTime * cameraSpeed);

            // Hard clamp to [minZoomZ, maxZoomZ], since the callers' limit checks happen before
            // the move.
            if (cameraTransform.localPosition.z > maxZoomZ)
                cameraTransform.localPosition = new Vector3(cameraTransform.localPosition.x, cameraTransform.localPosition.y, maxZoomZ);

            if (cameraTransform.localPosition.z < minZoomZ)
                cameraTransform.localPosition = new Vector3(cameraTransform.localPosition.x, cameraTransform.localPosition.y, minZoomZ);

            // Field of view is taken from the clamped z, so lens and distance stay matched through
            // zoomLensCurve.
            var camFOV = zoomLensCurve.Evaluate(cameraTransform.localPosition.z);
            CameraFOV(camFOV);
        }

        private void CameraFOV(float camFOV)
        {
            mainCamera.fieldOfView = camFOV;
        }
    }
}
