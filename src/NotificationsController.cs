/*
 * Rebuilds the shown notifications whenever onPostNotifications fires. It stores the received
 * list, then replaces the displayed entries with one new NotificationPrefab per notification under
 * contentObject.
 */
using System.Collections.Generic;
using UnityEngine;
using Quamelio;

namespace Quamelio
{
public class NotificationsController : QuamelioMonoBehaviour
{
    [SerializeField] GameObject notificationPrefab;
    [SerializeField] Transform contentObject;
    private List<Notification> notifications;

    private void OnEnable()
    {
        EventBridge.Server.onPostNotifications += OnGetNotifications;
    }

    private void OnDisable()
    {
        EventBridge.Server.onPostNotifications -= OnGetNotifications;
    }

    private void OnGetNotifications(List<Notification> notificationsList)
    {
        notifications = notificationsList;
        NotifyOnHome();
    }

    private void NotifyOnHome()
    {
        // Removes each NotificationPrefab found in the scene, not only those under contentObject,
        // before the new entries are added.
        foreach (NotificationPrefab go in FindObjectsOfType<NotificationPrefab>())
        {
            Destroy(go.gameObject);
        }

        foreach (Notification note in notifications)
        {
            NotificationPrefab notePrefab = Instantiate(notificationPrefab, contentObject).GetComponent<NotificationPrefab>();
            notePrefab.SetHeadingText(note.heading);
            notePrefab.SetBodyText(note.body);
        }

    }

}
}
