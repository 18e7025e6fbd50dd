// The start: does the Unity player's part. The Menu scene composed in code: the menu manager and its pages,
// the home hub's footer, notifications, and the prefabs as templates.
using System.Collections.Generic;
using Quamelio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Velvavan.Example.Composer;

namespace Velvavan.Example
{
    static partial class Scenes
    {
        internal static void Menu()
        {
            // Prefab templates: under an inactive holder, so that nothing of them runs and their clones come out active.
            var prefabs = Node("Prefabs", active: false, rect: true);
            var saveFile = Add<SaveFilePrefab>(Node("SaveFilePrefab", prefabs));
            Widget<TMP_InputField>(saveFile, "renameInput").gameObject.SetActive(false); // shown by its rename button
            Label(saveFile, "submitted", "Submitted");
            Label(saveFile, "notSubmitted", "Not submitted");
            var saveFileAlt = Add<SaveFilePrefab_Alt>(Node("SaveFilePrefab_Alt", prefabs));
            var notification = Add<NotificationPrefab>(Node("NotificationPrefab", prefabs));
            var userClient = Add<UserClient_Prefab>(Node("UserClient_Prefab", prefabs));
            Add<Button>(userClient.gameObject); // found by its validators: the row's own Button and a child text
            AddComponent(Node("nameText", userClient), typeof(TMP_Text));

            // The menu manager (shown) and its pages (hidden until the code shows them).
            var manager = Page<MenuManagerUI>(visible: true);
            Page<LoginUI>(manager);
            Page<WelcomeUI>(manager);
            Page<ResetPasswordUI>(manager);
            var hub = Page<HomeHubUI>(manager);
            var pages = Node("Pages", hub).transform; // the hub's top child: its pages are the children of it
            var home = Page<HomeUI>(pages);
            Set(home, "savePrefab", saveFileAlt.gameObject);
            Set(Add<NotificationsController>(Node("NotificationsController", home)), "notificationPrefab", notification.gameObject);
            var pdf = Page<PdfUI>(pages);
            Set(pdf, "savePrefab", saveFile.gameObject);
            var submit = Page<SubmitSaveFileUI>(pdf);
            Set(pdf, "submitSaveFileUI", submit);
            Widget<Toggle>(submit, "m_RememberForFutureDesigns").isOn = true; // on, as PdfUI starts: details remembered
            Label(pdf, "guestModeSaveData", "Guest mode: log in to save designs and see them here.");
            Set(pdf, "successfulSubmissionUI", Page<SuccessfulSubmissionUI>(pdf));
            Widget<TMP_Dropdown>(pdf, "m_SortBy").options = new List<TMP_Dropdown.OptionData> {
                new() { text = "Name A-Z" }, new() { text = "Name Z-A" }, new() { text = "Newest" }, new() { text = "Oldest" } };
            var users = Page<UsersListUI>(pages);
            Set(Add<ClientListController>(Node("ClientListController", users)), "userPrefab", userClient.gameObject);
            Page<UserUI>(pages);
            Page<SettingsUI>(pages);
            // The resume buttons sit in a holder: the hub shows or hides the button's parent.
            Set(hub, "resumeButton_Desktop", Add<Button>(Node("resumeButton_Desktop", Node("Resume_Desktop", hub, active: false))));
            Set(hub, "resumeButton_Mobile", Add<Button>(Node("resumeButton_Mobile", Node("Resume_Mobile", hub, active: false))));

            // The footer: the hub's tab toggles under a ToggleGroup.
            var footer = Page<FooterMenuUI>();
            Add<ToggleGroup>(footer.gameObject);
            foreach (var tab in new[] { "homeToggle_Desktop", "myPdfToggle_Desktop", "clientPdfToggle_Desktop", "userToggle_Desktop", "settingsToggle_Desktop" })
                Set(hub, tab, Add<Toggle>(Node(tab, footer)));
        }

        // An object the code shows or hides (a GameObject field), with its label.
        static void Label(Component owner, string field, string text)
        {
            var label = (TMP_Text)AddComponent(Node(field, owner), typeof(TMP_Text));
            label.text = text;
            Set(owner, field, label.gameObject);
        }
    }
}
