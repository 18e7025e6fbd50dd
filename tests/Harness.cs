// Shared setup of the tests: a data folder of their own, the portal replacement in-process, and the player
// started through the example's own code (its scenes and typed commands).
using UnityEngine;
using Velvavan.Example;
using Velvavan.Portal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velvavan.Tests
{
    /// <summary>
    /// Everything here is static and shared by every test. Parallel runs are off for the assembly
    /// so that one test's Errors, prefs and player never overlap another's.
    /// </summary>
    public static class Harness
    {
        public const string AdminEmail = "admin@portal.example", AdminPassword = "admin-password";
        public const string UserEmail = "user@portal.example", UserPassword = "user-password";
        public static readonly List<string> Errors = new List<string>();

        static Harness()
        {
            // There is one data folder per test process, set before any test starts the player, so
            // the player's saved data never mixes with another process's.
            var data = Path.Combine(Path.GetTempPath(), "velvavan-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", data);
            Application.logMessageReceived += (message, stack, type) =>
            {
                // Only errors, exceptions and failed asserts are kept; warnings and plain logs
                // pass. Tests end by asserting this list is empty.
                if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) Errors.Add(message);
            };
        }

        public static PortalStore Store => Player.Portal.Store;

        /// Starts the player from a clean slate (no saved preferences, no design state) and runs it to the login page.
        public static void StartPlayer(bool keepPrefs = false)
        {
            // With keepPrefs a test can check values that survive a restart. Otherwise Save makes
            // the wiped prefs what the next start reads.
            if (!keepPrefs) { PlayerPrefs.DeleteAll(); PlayerPrefs.Save(); }
            // Cleared on each start so an earlier test's errors never fail this one.
            Errors.Clear();
            // Statics outlive a restart here (not a new program): the design's quote, optional items and undo history.
            (Quamelio.GlobalWebData.quoteData, Quamelio.GlobalWebData.optionalItems) = (default, default);
            Quamelio.UndoRedo.elevatorStates.Clear();
            // Reset together with the cleared list, so the index points at no entry.
            Quamelio.UndoRedo.undoIndex = -1;
            Player.Start();
        }

        /// Runs typed commands as the start reads them; fails on a refused command. Returns what they printed.
        public static string Run(params string[] commands)
        {
            var output = new System.Text.StringBuilder();
            foreach (var command in commands)
            {
                var printed = Player.Execute(command);
                // A refused command prints a line starting "error:". The assert message names the
                // command and what came back.
                Assert.False(printed.StartsWith("error:"), command + " -> " + printed);
                output.AppendLine(printed);
            }
            return output.ToString();
        }

        public static void WaitFor(Func<bool> condition, float seconds = 10f, string what = "condition")
        {
            Assert.True(Host.RunUntil(condition, seconds), "Timed out waiting for " + what);
        }

        /// <summary>
        /// true includes inactive objects, so a hidden page can still be found and its IsVisible
        /// checked.
        /// </summary>
        public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);

        public static void LogIn(string email, string password, bool remember = false)
        {
            Run($"type MenuManagerUI/LoginUI/emailInput {email}", $"type MenuManagerUI/LoginUI/passwordInput {password}");
            if (remember) Run("set MenuManagerUI/LoginUI/rememberMeToggle on");
            Run("click MenuManagerUI/LoginUI/loginButton");
        }

        public static void LogInAdmin()
        {
            LogIn(AdminEmail, AdminPassword);
            WaitFor(() => Find<Quamelio.HomeHubUI>().IsVisible(), what: "the home hub");
        }
    }
}
