// The start: does the Unity player's part. The Splash and Init scenes composed in code, and the hook for the Design scene.
using Quamelio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Video;
using static Velvavan.Example.Composer;

namespace Velvavan.Example
{
    static partial class Scenes
    {
        // Splash: a camera and the splash player (its video file is absent here, so the player reports an error).
        internal static void Splash()
        {
            Add<Camera>(Node("Main Camera"));
            var splash = Node("SplashScene");
            Add<VideoPlayer>(splash);
            Add<SplashScene>(splash);
        }

        // Init: what every scene relies on: the event system, the spinner, and the main camera rig.
        internal static void Init()
        {
            Add<EventSystem>(Node("EventSystem"));
            Page<SpinnerUI>();
            var rig = Node("CameraRig");
            Add<CameraReference>(rig);
            Add<Camera>(Node("Main Camera", rig)).transform.localPosition = new Vector3(0f, 0f, -4f); // between CabinetControls' zoom limits
        }

        // Design: composed by its own file (DesignScene.cs implements ComposeDesign).
        internal static void Design() => ComposeDesign();

        static partial void ComposeDesign();
    }
}
