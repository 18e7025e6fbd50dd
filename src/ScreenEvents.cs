/*
 * CreatePersistentInstance builds a new GameObject carrying ScreenEvents that survives scene
 * loads. Each call creates another one.
 */
using UnityEngine;

namespace Quamelio
{
    [AddComponentMenu("")] // Prevent unwanted addition to manually added GameObjects.
    public class ScreenEvents : QuamelioMonoBehaviour
    {
        public static void CreatePersistentInstance()
        {
            GameObject persistentScreenEvents = new GameObject(nameof(ScreenEvents));
            persistentScreenEvents.AddComponent<ScreenEvents>();
            DontDestroyOnLoad(persistentScreenEvents);
        }
    }
}
