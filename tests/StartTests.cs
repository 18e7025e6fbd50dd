/*
 * Starts the player and checks that it stops on the login page. Only LoginUI is visible, and the
 * shown hierarchy lists its email field but no HomeHubUI. The splash scene is no longer loaded,
 * the init, menu and design scenes are each loaded exactly once, and no error was logged.
 */
using Quamelio;
using Velvavan.Example;
using Xunit;
using static Velvavan.Tests.Harness;

namespace Velvavan.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartReachesTheLoginPageWithNoError()
        {
            StartPlayer();
            Assert.True(Find<LoginUI>().IsVisible());
            Assert.False(Find<HomeHubUI>().IsVisible());
            Assert.False(Find<ResetPasswordUI>().IsVisible());
            var shown = Run("show");
            Assert.Contains("MenuManagerUI/LoginUI/emailInput", shown);
            Assert.DoesNotContain("HomeHubUI", shown);
            foreach (var scene in new[] { Main.splash, Main.init, Main.menu, Main.design })
                Assert.Equal(scene == Main.splash ? 0 : 1, Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount)
                    .Count(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name == scene));
            Assert.Empty(Errors);
        }
    }
}
