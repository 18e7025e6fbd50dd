/*
 * xUnit tests that, after StartPlayer, either drive the account screens through text commands
 * given to Run (click, type, set, show) or call VelvavanWeb directly, then check the visible UI,
 * PlayerPrefs and the portal's Store records. Answer turns VelvavanWeb's success and error
 * callbacks into one blocking call that returns the error text, and SignIn builds on it to get a
 * User for the tests that skip the pages. Counts read from Store before acting let the assertions
 * compare against whatever earlier steps left there rather than fixed numbers.
 */
using Quamelio;
using UnityEngine;
using Velvavan.Example;
using Velvavan.Portal;
using Xunit;
using static Velvavan.Tests.Harness;

namespace Velvavan.Tests
{
    // The account jobs: log in, guest, remember me, reset password, and VelvavanWeb's calls with no page, against the portal.
    public class AccountTests
    {
        /// <summary>
        /// Both are prefixes joined to a child name, e.g. Login + "errorDisplayer" gives
        /// "MenuManagerUI/LoginUI/errorDisplayer", used in Run commands and in Text lookups.
        /// </summary>
        const string Login = "MenuManagerUI/LoginUI/", Reset = "MenuManagerUI/ResetPasswordUI/";

        static string Text(string path) => GameObject.Find(path).GetComponent<TMPro.TMP_Text>().text;
        /// <summary>
        /// Counts every instance of T that FindObjectsOfType returns, so the waits below compare
        /// the number of spawned notification and client prefabs against expected totals.
        /// </summary>
        static int Shown<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length;

        // Runs frames until a VelvavanWeb call answers; returns the last error it reported (null: success).
        static string Answer(System.Action<System.Action, QuamelioWeb.OnJsonRequestError> call)
        {
            string error = null;
            var done = false;
            // The error callback keeps only the message and ignores request, json and data; both
            // callbacks set done, so WaitFor ends on success or failure alike.
            call(() => done = true, (request, e, json, data) => { error = e; done = true; });
            WaitFor(() => done, what: "the portal's answer");
            return error;
        }

        static User SignIn(string email, string password)
        {
            User user = default;
            // The success callback stores the user before calling ok, so user is set once Answer
            // returns; a refused login fails the test here through Assert.Null.
            Assert.Null(Answer((ok, err) => VelvavanWeb.LogIn(email, password, false, u => { user = u; ok(); }, err)));
            return user;
        }

        [Fact]
        public void ElevatedLogInShowsTheHubWithNotificationsDesignsAndUsers()
        {
            StartPlayer();
            // Cleared first so the NotNull check below proves this login filled userQuotes again.
            GlobalWebData.userQuotes = null;
            LogIn(AdminEmail, AdminPassword);
            // Checked right after LogIn and before any wait, so the spinner must already show
            // while the portal's answer is pending.
            Assert.True(Find<SpinnerUI>().IsVisible());
            // Waits until the spinner hides, two notifications are shown and one client prefab
            // exists per Store account.
            WaitFor(() => !Find<SpinnerUI>().IsVisible() && Shown<NotificationPrefab>() == 2 && Shown<UserClient_Prefab>() == Store.Accounts.Count);
            Assert.True(Find<HomeHubUI>().IsVisible() && Find<FooterMenuUI>().IsVisible());
            Assert.False(Find<LoginUI>().IsVisible());
            Assert.NotNull(GlobalWebData.userQuotes);
            // The second show runs after clientPdfToggle_Desktop is switched on; the assertions
            // search the text Run returns.
            var shown = Run("show", "set FooterMenuUI/clientPdfToggle_Desktop on", "show");
            Assert.Contains("Welcome to Velvavan", shown);
            Assert.Contains("nameText = \"Avery Stone\"", shown);
            Assert.Contains("nameText = \"Jordan Lee\"", shown);
            Assert.DoesNotContain("resumeButton", shown); // no design exists yet
            Assert.Empty(Errors);
        }

        /// <summary>
        /// Three refusals: a wrong password, an account the player denies access to, and empty
        /// fields, reached by clicking login without typing.
        /// </summary>
        [Theory]
        [InlineData(AdminEmail, "wrong-password", "These credentials do not match our records.")]
        [InlineData(UserEmail, UserPassword, "Your account does not have access. Please contact admin.")]
        [InlineData(null, null, "The email field is required.")]
        public void RefusedLogInShowsWhyAndStaysOnTheLoginPage(string email, string password, string why)
        {
            StartPlayer();
            var tokens = Store.Tokens.Count;
            if (email != null) LogIn(email, password);
            else Run($"click {Login}loginButton");
            // Waits for the message and for the spinner to hide, so the page checks below see the
            // settled state.
            WaitFor(() => Text(Login + "errorDisplayer").Contains(why) && !Find<SpinnerUI>().IsVisible(), what: why);
            Assert.True(Find<LoginUI>().IsVisible());
            Assert.False(Find<HomeHubUI>().IsVisible() || Find<FooterMenuUI>().IsVisible());
            // Only the UserEmail case, whose password is correct, is expected to add a token to
            // Store; e.g. with 3 tokens before, that case expects 4 and the other two expect 3.
            Assert.Equal(email == UserEmail ? tokens + 1 : tokens, Store.Tokens.Count);
        }

        [Fact]
        public void GuestLogsInWithoutThePortal()
        {
            StartPlayer();
            var tokens = Store.Tokens.Count;
            LogIn("guest", "guest");
            WaitFor(() => Find<HomeHubUI>().IsVisible() && Shown<NotificationPrefab>() == 2, what: "the guest's hub");
            var shown = Run("show");
            Assert.Contains("\"Guest account logged in.\"", shown);
            Assert.Contains("\"No new notifications.\"", shown);
            // An unchanged token count shows the guest login got no token from the portal.
            Assert.Equal(tokens, Store.Tokens.Count);
            Assert.Empty(Errors);
        }

        [Fact]
        public void RememberMeLogsInAtTheNextStartUntilThePortalForgetsTheToken()
        {
            StartPlayer();
            LogIn(AdminEmail, AdminPassword, remember: true);
            WaitFor(() => Find<HomeHubUI>().IsVisible(), what: "the home hub");
            // With remember on, the Token saved in PlayerPrefs must be one that Store issued.
            Assert.Contains(Store.Tokens, t => t.Token == PlayerPrefs.GetString("Token"));

            // keepPrefs keeps the saved Token, so this start must reach the hub with no
            // credentials typed.
            StartPlayer(keepPrefs: true);
            WaitFor(() => Shown<NotificationPrefab>() == 2, what: "the notifications");
            Assert.True(Find<HomeHubUI>().IsVisible());
            Assert.False(Find<LoginUI>().IsVisible());

            Player.Stop(); // a new portal: the kept token is unknown to it
            StartPlayer(keepPrefs: true);
            Assert.False(Find<HomeHubUI>().IsVisible());
            Assert.Equal("Your log in has expired, please sign in again.", Text(Login + "errorDisplayer"));

            LogInAdmin(); // the toggle off
            // Logging in without remember removes the Token kept by the earlier login.
            Assert.False(PlayerPrefs.HasKey("Token"));
        }

        [Fact]
        public void ResetPasswordRecordsTheRequestOrShowsThePortalsError()
        {
            StartPlayer();
            var resets = Store.PasswordResets.Count;
            Run($"click {Login}forgetPWButton");
            Assert.True(Find<ResetPasswordUI>().IsVisible());
            Run($"type {Reset}emailInput {UserEmail}", $"click {Reset}sendButton");
            WaitFor(() => Text(Reset + "messageText").Contains(UserEmail), what: "the confirmation");
            // PasswordResets[resets] is the first record added during this test, since resets was
            // counted before any request.
            Assert.Equal(UserEmail, Store.PasswordResets[resets].Email);

            Run($"type {Reset}emailInput nobody@portal.example", $"click {Reset}sendButton");
            WaitFor(() => Text(Reset + "messageText") == "We can't find a user with that email address.", what: "the error");
            // Still one more than before after two requests, so the unknown address left no
            // record.
            Assert.Equal(resets + 1, Store.PasswordResets.Count);
            Run($"click {Reset}closeButton");
            Assert.False(Find<ResetPasswordUI>().IsVisible());
        }

        [Fact]
        public void SignUpThenTheNewAccountLogsInAndUpdatesItsProfile()
        {
            StartPlayer();
            var email = $"sam{Store.Accounts.Count}@portal.example";
            Assert.Null(Answer((ok, err) => VelvavanWeb.SignUp("Sam", "Rivera", email, "1 Bay St", "Halifax", "Nova Scotia", "B3H 1A1",
                "sam-password", "sam-password", true, ok, err)));
            var user = SignIn(email, "sam-password");
            Assert.Equal(Store.FindAccount(email).Id, user.id);

            var profile = new UserProfile { email = email, firstName = "Samantha", city = "Dartmouth" };
            // The profile sets only email, firstName and city; the read-back below expects
            // lastName still "Rivera", so unset fields must not overwrite stored ones.
            Assert.Null(Answer((ok, err) => VelvavanWeb.UpdateProfile(user, profile, null, null, p => ok(), err)));
            Assert.Equal("Samantha", Store.FindAccount(email).Profile.FirstName);
            UserProfile got = default;
            Assert.Null(Answer((ok, err) => VelvavanWeb.GetUserProfile(user.apiToken, false, p => { got = p; ok(); }, err)));
            Assert.Equal(("Samantha", "Rivera", "Dartmouth", false), (got.firstName, got.lastName, got.city, got.isElevated));
        }

        [Fact]
        public void NotificationsUsersAndDeleteFileAnswerFromThePortal()
        {
            StartPlayer();
            var plain = SignIn(UserEmail, UserPassword);
            List<Notification> notes = null;
            Assert.Null(Answer((ok, err) => VelvavanWeb.GetNotificationsAll(plain, false, n => { notes = n; ok(); }, err)));
            // Compared as sequences, so the notifications must arrive in Store's order.
            Assert.Equal(Store.Notifications.Select(n => n.Heading), notes.Select(n => n.heading));

            var admin = SignIn(AdminEmail, AdminPassword);
            List<UserProfile> users = null;
            Assert.Null(Answer((ok, err) => VelvavanWeb.GetUsersList(admin, u => { users = u; ok(); }, err)));
            Assert.Equal(Store.Accounts.Select(a => a.Email), users.Select(u => u.email));
            // A non-elevated user is refused; the error text is the HTTP status line itself.
            Assert.Equal("HTTP/1.1 403 Forbidden", Answer((ok, err) => VelvavanWeb.GetUsersList(plain, u => ok(), err)));

            // Builds one one-byte PNG for each field in PortalStore.ImageFields; CreateFile's
            // returned collection must be empty and gives the file through out.
            var images = PortalStore.ImageFields.ToDictionary(f => f, f => new PortalImage { ContentType = "image/png", Bytes = new byte[] { 1 } });
            Assert.Empty(Store.CreateFile(Store.FindAccount(UserEmail), new Dictionary<string, string> {
                { "name", "Lobby" }, { "data", "{}" }, { "quoteData", "{}" } }, images, out var file));
            Assert.Null(Answer((ok, err) => VelvavanWeb.DeleteFile(plain, file.Id.ToString(), ok, err)));
            // After the delete answers without error, Store no longer finds the file.
            Assert.Null(Store.FindFile(file.Id));
        }

        // The portal's answers that VelvavanWeb's parsing rests on: an error map, and refusals by HTTP status.
        [Fact]
        public void SignUpErrorMapListsEachFieldsMessage()
        {
            StartPlayer();
            var accounts = Store.Accounts.Count;
            // One call with several bad fields returns a single error text that must contain each
            // field's message.
            var error = Answer((ok, err) => VelvavanWeb.SignUp("Sam", "", "not-an-email", "1 Bay St", "Halifax", "Nova Scotia", "B3H 1A1",
                "short", "other", false, ok, err));
            foreach (var message in new[] { "The last name field is required.", "The email must be a valid email address.",
                "The password must be at least 8 characters.", "The confirm password and password must match.", "The terms and conditions must be accepted." })
                Assert.Contains(message, error);
            Assert.Equal("The email has already been taken.", Answer((ok, err) => VelvavanWeb.SignUp("Sam", "Lee", UserEmail, "1 Bay St",
                "Halifax", "Nova Scotia", "B3H 1A1", "sam-password", "sam-password", true, ok, err)));
            // Neither the invalid nor the duplicate sign-up may create an account.
            Assert.Equal(accounts, Store.Accounts.Count);
        }

        [Fact]
        public void AMissingTokenAndAnUnknownFileAreRefusedByHttpStatus()
        {
            StartPlayer();
            var admin = SignIn(AdminEmail, AdminPassword);
            // An empty apiToken gets 401, and an unknown file id gets 404, each reported as the
            // status line.
            Assert.Equal("HTTP/1.1 401 Unauthorized", Answer((ok, err) => VelvavanWeb.GetNotificationsAll(new User { apiToken = "" }, false, n => ok(), err)));
            Assert.Equal("HTTP/1.1 404 Not Found", Answer((ok, err) => VelvavanWeb.DeleteFile(admin, "999999", ok, err)));
        }
    }
}
