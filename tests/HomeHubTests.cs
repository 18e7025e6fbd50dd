/*
 * Tests the home hub reached after logging in. Designs are written straight into the in-process
 * portal store, and `StartWith` empties the store, adds them, logs in as the admin and waits until
 * notifications, the saves list, the home rows and the spinner have settled. `Rows` returns active
 * UI rows in sibling order, which `Names` and `Row` read to check list order and build command
 * paths to a given row. Tests then drive tabs and row buttons with typed commands and check page
 * visibility, `show` output, console output captured by `Printed` and the portal store.
 */
using Quamelio;
using UnityEngine;
using UnityEngine.UI;
using Velvavan.Example;
using Velvavan.Portal;
using Xunit;
using static Velvavan.Tests.Harness;

namespace Velvavan.Tests
{
    // The home hub after log in: its tabs, the home page, My Designs, Client Designs, the user page, and the guest's view.
    public class HomeHubTests
    {
        /// <summary>
        /// Page paths used as command targets; the submit page nests inside the PDF page.
        /// </summary>
        const string Pages = "MenuManagerUI/HomeHubUI/Pages/", Pdf = Pages + "PdfUI/", Submit = Pdf + "SubmitSaveFileUI/";

        // A saved design put straight into the portal (a cover that is no image when brokenCover); stamps read the same as MM/dd or dd/MM.
        static PortalFile Design(string name, string stamp, bool brokenCover = false, string owner = AdminEmail)
        {
            // Three loose bytes are not an image; otherwise the cover is a valid 4×3 PNG, which is
            // why loaded icons read 4x3.
            var cover = new PortalImage { FileName = "cover.png", ContentType = "image/png",
                Bytes = brokenCover ? new byte[] { 1, 2, 3 } : new Texture2D(4, 3).EncodeToPNG() };
            // The data field is JSON holding the file name and the stamp the lists show and sort
            // by.
            var form = new Dictionary<string, string> { ["name"] = name, ["quoteData"] = "{}",
                ["data"] = $"{{\"fileName\":\"{name}\",\"timeStamp\":\"{stamp}\"}}" };
            // CreateFile returns its errors, so an empty result means the design was stored; every
            // image field gets the same cover.
            Assert.Empty(Store.CreateFile(Store.FindAccount(owner), form, PortalStore.ImageFields.ToDictionary(f => f, f => cover), out var file));
            return file;
        }

        // A fresh player and a portal holding only these designs, logged in as the elevated account (it sees every design).
        static void StartWith(params Action[] designs)
        {
            StartPlayer();
            // Designs from earlier tests in the process are removed so that counts and orders
            // depend only on this test.
            foreach (var f in Store.Files) Store.DeleteFile(f.Id);
            foreach (var d in designs) d();
            LogInAdmin();
            // The count is taken after login, once every seeded design is in the store.
            int count = Store.Files.Count; // the notifications come once the designs are in
            // Home shows at most two designs with text, so three designs wait for 2 home rows, one
            // design for 1, and none for 0.
            WaitFor(() => Rows<NotificationPrefab>().Count == Store.Notifications.Count && Find<PdfUI>().GetSavesList().Count == count
                && Rows<SaveFilePrefab_Alt>().Count(r => r.GetComponentInChildren<TMPro.TMP_Text>().text != "") == Math.Min(2, count)
                && !Find<SpinnerUI>().IsVisible(), what: "the designs");
        }

        /// <summary>
        /// Without the include-inactive flag only active rows are found; ordering by sibling index
        /// gives on-screen order for rows under one parent.
        /// </summary>
        static List<T> Rows<T>() where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>().OrderBy(r => r.transform.GetSiblingIndex()).ToList();

        static string Names() => string.Join(",", Rows<SaveFilePrefab>().Select(r => r.GetFileName()));

        /// <summary>
        /// Single fails on a missing or duplicate name; the trailing slash lets a child name be
        /// appended.
        /// </summary>
        static string Row(string name) => Player.PathOf(Rows<SaveFilePrefab>().Single(r => r.GetFileName() == name).transform) + "/";

        static void OpenMyDesigns()
        {
            Run("click FooterMenuUI/myPdfToggle_Desktop");
            // Waits until rows and the saves list match the store and the spinner is off, so list
            // checks do not read a half-built page.
            WaitFor(() => Rows<SaveFilePrefab>().Count == Store.Files.Count && Find<PdfUI>().GetSavesList().Count == Store.Files.Count
                && !Find<SpinnerUI>().IsVisible(), what: "My Designs");
        }

        static string Printed(string command)
        {
            // Console output is redirected only around the command and restored in finally, even
            // when Run fails the test.
            var before = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { Run(command); } finally { Console.SetOut(before); }
            return output.ToString();
        }

        [Fact]
        public void EachTabShowsItsPageAndHidesTheOthers()
        {
            StartWith();
            var pages = new QuamelioUI[] { Find<HomeUI>(), Find<PdfUI>(), Find<UsersListUI>(), Find<UserUI>(), Find<SettingsUI>() };
            var tabs = new[] { "myPdfToggle", "clientPdfToggle", "userToggle", "settingsToggle", "homeToggle" };
            // Each tab is paired with the index of the page it should show: my designs 1, clients
            // 2, user 3, settings 4, home 0.
            foreach (var (tab, shown) in tabs.Zip(new[] { 1, 2, 3, 4, 0 }))
            {
                Run($"click FooterMenuUI/{tab}_Desktop");
                // Exactly one page is visible per tab: the expected sequence is true only at that
                // index.
                Assert.Equal(pages.Select((p, i) => i == shown), pages.Select(p => p.IsVisible()));
            }
            // The home page's PDF button opens My Designs and also turns its footer tab on and
            // sets the label.
            Run("click MenuManagerUI/HomeHubUI/pdfButton_Desktop");
            Assert.Equal(new[] { false, true, false, false, false }, pages.Select(p => p.IsVisible()));
            Assert.Contains("FooterMenuUI/myPdfToggle_Desktop = on", Run("show"));
            Assert.Contains("pdfLabel = \"My Designs\"", Run("show"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void HomeShowsTheTwoNewestDesignsWithTheirCoversAndStartCustomizingLeavesTheMenu()
        {
            StartWith(() => Design("Oldest Cab", "01/01/24 09:00:00"), () => Design("Middle Cab", "02/02/24 09:00:00"),
                () => Design("Newest Cab", "03/03/24 09:00:00"));
            var rows = Rows<SaveFilePrefab_Alt>();
            // Rows run newest stamp first and stop at two, so the oldest design is left out.
            Assert.Equal(new[] { "Newest Cab", "Middle Cab" }, rows.Select(r => r.GetComponentInChildren<TMPro.TMP_Text>().text));
            Assert.All(rows, r => Assert.Equal(new Rect(0, 0, 4, 3), r.GetComponentInChildren<Image>().sprite.rect));
            Assert.Contains("HomeUI/contentObject/SaveFilePrefab_Alt(Clone)#1/icon = 4x3", Run("show"));

            int started = 0;
            // Counts start events through a handler removed in finally, so it cannot outlive this
            // test.
            EventBridge.Scene.StartNewCustomization count = () => started++;
            EventBridge.Scene.onStartNewCustomization += count;
            try { Run($"click {Pages}HomeUI/startCustomizingButton_Desktop"); }
            finally { EventBridge.Scene.onStartNewCustomization -= count; }
            Assert.Equal(1, started);
            Assert.False(Find<MenuManagerUI>().IsVisible());
            Assert.Empty(Errors);
        }

        [Fact]
        public void MyDesignsListsEachDesignAndViewsRenamesAndDeletesIt()
        {
            PortalFile keep = null, gone = null;
            // Completed is set on the stored file before login, so the list must read it as
            // submitted.
            StartWith(() => { keep = Design("Lobby Cab", "01/01/24 09:00:00"); keep.Completed = true; }, () => gone = Design("Freight Cab", "02/02/24 10:30:00"));
            OpenMyDesigns();
            var shown = Run("show");
            Assert.Contains(Row("Lobby Cab") + "submitted = \"Submitted\"", shown);
            Assert.Contains(Row("Freight Cab") + "timeStampText = \"02/02/24 10:30:00\"", shown);
            Assert.Contains(Row("Freight Cab") + "notSubmitted = \"Not submitted\"", shown);
            Assert.Contains(Row("Freight Cab") + "icon = 4x3", shown);

            // The view button prints the PDF address it opens; the address is checked and then
            // fetched.
            var url = Printed($"click {Row("Lobby Cab")}viewButton").Trim();
            Assert.Equal($"OpenURL: {Player.Portal.Origin}/files/{keep.Id}/pdf", url);
            using (var http = new HttpClient())
            using (var pdf = new StreamReader(http.Send(new HttpRequestMessage(HttpMethod.Get, url.Substring("OpenURL: ".Length))).Content.ReadAsStream()))
                Assert.StartsWith("%PDF", pdf.ReadToEnd());

            var row = Row("Lobby Cab");
            Run($"click {row}renameButton", $"type {row}renameInput \"Lobby Cab East\"");
            // Waits for both the store and the visible list, as the rename reaches the portal
            // before the list redraws.
            WaitFor(() => Store.FindFile(keep.Id).Name == "Lobby Cab East" && Names().Contains("Lobby Cab East"), what: "the rename");
            // Renaming keeps the submitted state.
            Assert.True(Store.FindFile(keep.Id).Completed);

            Run($"click {Row("Freight Cab")}deleteButton");
            // Deleting removes the file from the store and leaves one row and one saved entry.
            WaitFor(() => Store.FindFile(gone.Id) == null && Names() == "Lobby Cab East", what: "the delete");
            Assert.Single(Find<PdfUI>().GetSavesList());
            Assert.Empty(Errors);
        }

        [Theory]
        [InlineData(0, "Alpha,Bravo,Charlie")]
        [InlineData(1, "Charlie,Bravo,Alpha")]
        [InlineData(2, "Bravo,Alpha,Charlie")]
        [InlineData(3, "Charlie,Alpha,Bravo")]
        public void TheSortDropdownOrdersTheDesigns(int sortBy, string order)
        {
            // Stamps give newest to oldest as Bravo, Alpha, Charlie; names give Alpha, Bravo,
            // Charlie.
            StartWith(() => Design("Alpha", "02/02/24 09:00:00"), () => Design("Charlie", "01/01/24 09:00:00"), () => Design("Bravo", "03/03/24 09:00:00"));
            OpenMyDesigns();
            Assert.Equal("Bravo,Alpha,Charlie", Names()); // as the dropdown starts: newest first
            // Sets another value first so the final set is a change; the cases are name ascending,
            // name descending, newest first and oldest first.
            Run($"set {Pdf}m_SortBy {(sortBy + 1) % 4}", $"set {Pdf}m_SortBy {sortBy}");
            Assert.Equal(order, Names());
        }

        [Fact]
        public void SubmitFromTheListMarksTheDesignCompletedAndRemembersTheBuildingDetailsUnlessTurnedOff()
        {
            PortalFile first = null, second = null;
            StartWith(() => first = Design("First Cab", "01/01/24 09:00:00"), () => second = Design("Second Cab", "02/02/24 09:00:00"));
            OpenMyDesigns();
            Run($"click {Row("First Cab")}submitButton");
            Assert.True(Find<SubmitSaveFileUI>().IsVisible());
            // With no details remembered yet, the submit form starts empty.
            Assert.Equal("", Find<SubmitSaveFileUI>().businessNameInput.text);
            Run($"type {Submit}m_BusinessNameInput \"Harbour Point\"", $"type {Submit}m_BusinessAddressInput \"1 Bay St\"",
                $"type {Submit}m_BusinessOwnerInput \"K. Ng\"", $"type {Submit}m_NumberOfElevatorsInput 3", $"click {Submit}m_SubmitFileButton");
            WaitFor(() => Find<SuccessfulSubmissionUI>().IsVisible() && Find<PdfUI>().GetSavesList().Count == 2 && !Find<SpinnerUI>().IsVisible(), what: "the submission");
            Assert.True(Store.FindFile(first.Id).Completed);
            Assert.False(Find<SubmitSaveFileUI>().IsVisible());
            Assert.Contains(Row("First Cab") + "submitted = \"Submitted\"", Run("show"));
            // Submitting with remember on (as the page starts) stores the building details in
            // preferences.
            Assert.Equal("Harbour Point", PlayerPrefsUtil.GetBuildingDetails().buildingName);

            Run($"click {Pdf}SuccessfulSubmissionUI/m_BackButton", $"click {Row("Second Cab")}submitButton");
            var page = Find<SubmitSaveFileUI>();
            // The second submission form is filled from the remembered details.
            Assert.Equal(("Harbour Point", "1 Bay St", "K. Ng", "3"), (page.businessNameInput.text, page.businessAddressInput.text,
                page.businessOwnerInput.text, page.numberOfElevatorsInput.text));
            // With remember off, submitting deletes the stored details, as the next two checks
            // show.
            Run($"set {Submit}m_RememberForFutureDesigns off", $"click {Submit}m_SubmitFileButton");
            WaitFor(() => Store.FindFile(second.Id).Completed && Find<SuccessfulSubmissionUI>().IsVisible(), what: "the second submission");
            Assert.False(PlayerPrefs.HasKey("BuildingName"));
            Assert.Equal("", PlayerPrefsUtil.GetBuildingDetails().buildingName);
            Assert.Empty(Errors);
        }

        [Fact]
        public void ClientDesignsListsTheClientsByFirstNameAndOpensAClientsDesigns()
        {
            // An extra client whose first name sorts first is added once; the store keeps accounts
            // between tests, so it is not added twice.
            if (Store.FindAccount("aaron@portal.example") == null)
                Store.AddAccount("aaron@portal.example", "aaron-password", false, new PortalProfile { FirstName = "Aaron", LastName = "Zed" });
            StartWith(() => Design("Admin Cab", "01/01/24 09:00:00"), () => Design("Client Cab", "02/02/24 09:00:00", owner: UserEmail));
            Run("click FooterMenuUI/clientPdfToggle_Desktop");
            // One client row per account in the store.
            WaitFor(() => Rows<UserClient_Prefab>().Count == Store.Accounts.Count, what: "the clients");
            var clients = Rows<UserClient_Prefab>().Select(r => r.GetProfile().firstName).ToList();
            // Rows are sorted by first name with ordinal comparison.
            Assert.Equal(clients.OrderBy(n => n, StringComparer.Ordinal), clients);
            Assert.Equal("Aaron", clients[0]);

            // Opening a client's row shows only that client's designs on the PDF page and hides
            // the client list.
            Run("click " + Player.PathOf(Rows<UserClient_Prefab>().Single(r => r.GetProfile().firstName == "Jordan").transform));
            WaitFor(() => Find<PdfUI>().IsVisible() && Names() == "Client Cab" && !Find<SpinnerUI>().IsVisible(), what: "the client's designs");
            Assert.False(Find<UsersListUI>().IsVisible());
            // Back returns from a client's designs to the client list.
            Run($"click {Pdf}backButton");
            Assert.True(Find<UsersListUI>().IsVisible());
            Assert.False(Find<PdfUI>().IsVisible());
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheUserTabShowsTheProfileAndARowsClientButtonComesBackToMyDesigns()
        {
            StartWith(() => Design("Lobby Cab", "01/01/24 09:00:00"));
            Run("click FooterMenuUI/userToggle_Desktop");
            var shown = Run("show");
            Assert.Contains("UserUI/nameText = \"Avery Stone\"", shown);
            Assert.Contains("UserUI/emailText = \"admin@portal.example\"", shown);
            Assert.Contains("UserUI/addressText = \"12 King Street West, Toronto, Ontario, M5H 1A1\"", shown);
            // Opened from the tab, the user page has no back button.
            Assert.DoesNotContain("UserUI/backButton", shown);

            OpenMyDesigns();
            // A row's client button opens the user page with a back button that returns to My
            // Designs.
            Run($"click {Row("Lobby Cab")}viewClientInfoButton");
            Assert.True(Find<UserUI>().IsVisible());
            Assert.False(Find<PdfUI>().IsVisible());
            Run($"click {Pages}UserUI/backButton");
            Assert.True(Find<PdfUI>().IsVisible());
            Assert.False(Find<UserUI>().IsVisible());
            Assert.Empty(Errors);
        }

        [Fact]
        public void AGuestSeesTheGuestNoticeAndNoDesigns()
        {
            // Clears the static list of quotes, which a restart in this process would otherwise
            // keep from an earlier login.
            GlobalWebData.userQuotes = new List<UserQuote>(); // as a fresh program starts: no designs of an earlier log in
            StartPlayer();
            // A design is in the store, yet the guest must not see it.
            Design("Lobby Cab", "01/01/24 09:00:00");
            LogIn("guest", "guest");
            WaitFor(() => Find<HomeHubUI>().IsVisible(), what: "the home hub");
            // A fixed wait, as a guest has no list to wait for.
            Run("click FooterMenuUI/myPdfToggle_Desktop", "wait 0.5");
            Assert.Contains("PdfUI/guestModeSaveData = \"Guest mode", Run("show"));
            Assert.Empty(Rows<SaveFilePrefab>());
            Assert.Empty(Rows<SaveFilePrefab_Alt>());
            Assert.Empty(Errors);
        }

        [Fact]
        public void WithNoDesignsBothListsStayEmptyAndTheSpinnerGoesOff()
        {
            StartWith();
            OpenMyDesigns();
            Assert.Empty(Rows<SaveFilePrefab>());
            Assert.Empty(Rows<SaveFilePrefab_Alt>());
            Assert.False(Find<SpinnerUI>().IsVisible());
            Assert.DoesNotContain("guestModeSaveData", Run("show"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void ADesignWhoseCoverFailsStillShowsWithoutOne()
        {
            StartWith(() => Design("Good Cab", "01/01/24 09:00:00"), () => Design("Broken Cab", "02/02/24 09:00:00", brokenCover: true));
            // Home rows run newest first, so the broken design is first and has no sprite while
            // the good one has its cover.
            var home = Rows<SaveFilePrefab_Alt>();
            Assert.Equal(2, home.Count);
            Assert.Null(home[0].GetComponentInChildren<Image>().sprite);
            Assert.NotNull(home[1].GetComponentInChildren<Image>().sprite);
            OpenMyDesigns();
            var shown = Run("show");
            Assert.Contains(Row("Broken Cab") + "timeStampText = \"02/02/24 09:00:00\"", shown);
            // A row without a cover prints no icon line, yet its stamp is still shown.
            Assert.DoesNotContain(Row("Broken Cab") + "icon", shown);
            Assert.Contains(Row("Good Cab") + "icon = 4x3", shown);
            Assert.False(Find<SpinnerUI>().IsVisible());
            Assert.Empty(Errors);
        }
    }
}
