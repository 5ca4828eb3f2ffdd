/*
 * Covers the main screen: logging out, the grouped menu and its sub-menu, link items, recent
 * submissions and the drawer, each against a fresh Server and Device. Some tests run a second pair
 * logged in as another user to show what that role does not see. SavedToken reads the token kept
 * on disk, so logout is checked beyond the screen.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Forms.Tests.Jobs
{
    public class MainTests
    {
        /// <summary>
        /// The auth_token entry in shared_prefs/TOKEN.json holds JSON as a string, so it is parsed
        /// twice: once for the file and once for that value. The file is read again on each call.
        /// </summary>
        static JObject SavedToken(Device device) =>
            JObject.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(device.Data, "shared_prefs", "TOKEN.json")))["auth_token"]);

        [Fact]
        public void LogOutFromTheDrawerAndFromPreferencesClearsTheToken()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                // Drawer logout empties the stored access token but keeps the company name.
                device.Send("menu menu_logout");

                Assert.Contains("username EditText \"\"", device.ScreenWith("login_layout"));
                Assert.Equal("", (string)SavedToken(device)["AccessToken"]);
                Assert.Equal("Acme", (string)SavedToken(device)["Company"]["Name"]);

                device.Send("type password alice123");
                device.Send("type username alice");
                device.Send("tap login");
                device.ScreenWith("MainActivity");
                // Logout from preferences clears the stored username.
                device.Send("start PreferencesActivity");
                device.ScreenWith("PreferencesActivity");
                device.Send("tap menu_logout");

                device.ScreenWith("login_layout");
                Assert.Equal("", (string)SavedToken(device)["Username"]);
            }
        }

        [Fact]
        public void TheMenuShowsTheUsersGroupsAndASubMenuClosesWithUp()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                // The first user sees both group headers. Row 0 opens the Equipment sub-menu with
                // only its own forms, and home returns to the root menu.
                device.LogIn();
                var screen = device.ScreenWith("rvMenu");
                Assert.Contains("SectionHeader TextView \"General\"", screen);
                Assert.Contains("SectionHeader TextView \"Inspections\"", screen);
                Assert.Contains("Title TextView \"Site inspection\"", screen);

                device.Send("row rvMenu 0");
                screen = device.ScreenWith("MainActivity \"Equipment\"");
                Assert.Contains("Title TextView \"Asset check\"", screen);
                Assert.Contains("Title TextView \"Handover\"", screen);
                Assert.DoesNotContain("Site inspection", screen);

                device.Send("home");
                Assert.Contains("Site inspection", device.ScreenWith("MainActivity \"Acme Forms\""));
            }

            using (var server = new Server())
            using (var device = new Device(server))
            {
                // The second user sees Equipment but neither the Inspections group nor its form.
                device.LogIn("bob", "bob123");
                var screen = device.ScreenWith("rvMenu");

                Assert.Contains("Title TextView \"Equipment\"", screen);
                Assert.DoesNotContain("SectionHeader TextView \"Inspections\"", screen);
                Assert.DoesNotContain("Site inspection", screen);
            }
        }

        [Fact]
        public void ALinkItemOpensItsLinkOrSaysItIsUnknown()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                // Menu row 1 is a link item that opens in the viewer. A link with a scheme nothing
                // handles shows the Unknown Link dialog instead.
                device.Send("row rvMenu 1");

                Assert.Contains("opened: https://example.com/help", device.ScreenWith("viewer"));
            }

            using (var server = new Server(data => data.Replace("https://example.com/help", "nosuch:help")))
            using (var device = new Device(server))
            {
                device.LogIn();
                device.Send("row rvMenu 1");

                Assert.Contains("dialog: \"Unknown Link\"", device.ScreenWith("dialog"));
            }
        }

        [Fact]
        public void RecentSubmissionsShowOnTheRootAndOpen()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                // The recent section is absent until a submission exists. The trailing space keeps
                // the match to that view's own line.
                Assert.DoesNotContain("llRecent ", device.ScreenWith("rvMenu"));
                device.Send("row rvMenu 2");
                device.ScreenWith("NewSubmission");
                device.Send("tap NewSubmission");
                device.ScreenWith("FormActivity");
                device.Send("type textView21 Ann");
                device.Send("wait");
                device.Send("tap FormSubmit");
                device.ScreenWith("FormSubmissionActivity");
                device.Send("back");

                var screen = device.ScreenWith("llRecent ");
                Assert.Contains("Ann", screen);
                // Recent row 0 opens the saved submission with its answer.
                device.Send("row rvRecent 0");

                Assert.Contains("textView21 EditText \"Ann\"", device.ScreenWith("FormActivity"));
            }
        }

        [Fact]
        public void TheDrawerCountsJobsShowsLiveStatsByRoleAndClonesTheDatabase()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                // The job badge shows the job count, 3, on the root menu and in the Equipment
                // sub-menu. Live stats appear for the first user's role but not for the second.
                var screen = device.ScreenWith("job_badge");
                Assert.Contains("job_badge TextView \"3\"", screen);
                Assert.Contains("menu livestats", screen);

                device.Send("row rvMenu 0");
                Assert.Contains("job_badge TextView \"3\"", device.ScreenWith("MainActivity \"Equipment\""));

                // Cloning writes a copy of the database file under the device's data folder and
                // reports it with a toast.
                device.Send("menu cloneDBMenuItem");
                Assert.Contains("toast: \"Database cloned.\"", device.ScreenWith("toast"));
                Assert.True(File.Exists(Path.Combine(device.Data, "JaldeNo", "FormsSQLite.db3")));
            }

            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn("bob", "bob123");

                Assert.DoesNotContain("menu livestats", device.ScreenWith("job_badge"));
            }
        }
    }
}
