using Xunit;

namespace Forms.Tests.Jobs
{
    /// <summary>
    /// Each test starts its own Device and disposes it, so no screen or database state carries over
    /// between tests.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void LaunchOpensLoginAtTheCompanyStep()
        {
            // No server is passed because these checks never go past the login screen.
            using (var device = new Device(null))
            {
                var screen = device.ScreenWith("LoginActivity");

                Assert.Contains("company EditText \"\" hint=\"Company\"", screen);
                Assert.Contains("login_accept Button \"Next\"", screen);
                Assert.Contains("version TextView \"1.0\"", screen);
                // At the company step only the company field is shown, not the rest of the login
                // layout.
                Assert.DoesNotContain("login_layout", screen);
            }
        }

        [Fact]
        public void PreferencesOpensAndHomeClosesIt()
        {
            using (var device = new Device(null))
            {
                // Waiting for the login screen first makes Home's return target the login screen.
                device.ScreenWith("LoginActivity");
                device.Send("start PreferencesActivity");
                Assert.Contains("PreferencesActivity", device.ScreenWith("menu_logout"));

                device.Send("tap home");

                Assert.Contains("LoginActivity", device.ScreenWith("LoginActivity"));
            }
        }
    }
}
