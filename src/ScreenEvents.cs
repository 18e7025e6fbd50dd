using UnityEngine;

namespace Quamelio
{
    [AddComponentMenu("")] // Prevent unwanted addition to manually added GameObjects.
    public class ScreenEvents : QuamelioMonoBehaviour
    {
        public static ScreenEvents CreatePersistentInstance()
        {
            GameObject persistentScreenEvents = new GameObject(nameof(ScreenEvents));
            ScreenEvents screenEvents = persistentScreenEvents.AddComponent<ScreenEvents>();
            DontDestroyOnLoad(persistentScreenEvents);
            return screenEvents;
        }
    }
}
