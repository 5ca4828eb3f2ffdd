using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SQLite;
using Xunit;

namespace Forms.Tests.Jobs
{
    /// <summary>
    /// Covers the company and login steps, loading, token refresh, company change, sync and error
    /// logging.
    /// </summary>
    public class SessionTests
    {
        [Fact]
        public void FindCompanyShowsItsNameAndAnUnknownOneShowsTheError()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.Send("type company nosuch");
                device.Send("tap login_accept");
                var screen = device.ScreenWith("company_error");
                // After the error, the progress indicator is gone.
                Assert.DoesNotContain("progress", screen);

                device.Send("type company acme");
                // The keyboard action on the company field looks the company up just like the
                // button.
                device.Send("action company");

                Assert.Contains("company_name TextView \"Acme\"", device.ScreenWith("login_layout"));
            }
        }

        [Fact]
        public void LogInSavesTheTokenAndAWrongPasswordStaysOnTheLoginStep()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.EnterLogIn(password: "wrong");
                device.Send("wait");
                var screen = device.ScreenWith("LoginActivity");
                Assert.Contains("login_layout", screen);
                // A wrong password leaves the user on the login step with the error shown.
                Assert.Contains("login_error TextView \"Failed to log in.\"", screen);

                device.Send("type password alice123");
                device.Send("tap login");
                // A successful login asks for permissions before reaching the main screen.
                device.ScreenWith("Allow");
                device.Send("press Allow");

                device.ScreenWith("MainActivity");
                var saved = JObject.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(device.Data, "shared_prefs", "TOKEN.json")))["auth_token"]);
                Assert.Equal("alice", (string)saved["Username"]);
                // A JSON Web Token begins with "ey", the base64url form of its header's opening
                // brace and quote.
                Assert.StartsWith("ey", (string)saved["AccessToken"]);
                Assert.Equal(new[] { 5, 6 }, saved["Groups"].ToObject<int[]>());
                // Groups and roles are saved with the token. These roles decide the live stats
                // menu.
                Assert.Equal(new[] { "user", "live_view" }, saved["Roles"].ToObject<string[]>());
            }
        }

        [Fact]
        public void LoadingRegistersTheDeviceAndSyncsAndAServerDownOffersRetry()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.EnterLogIn();
                Assert.Contains("dialog: \"Permissions\"", device.ScreenWith("LoadingActivity"));
                // The server is stopped before Allow, so the first load fails.
                server.Stop();
                device.Send("press Allow");

                Assert.Contains("[Retry] [Logout]", device.ScreenWith("Failed to load"));
                using (var db = new SQLiteConnection(device.Database, true))
                {
                    Assert.Equal(0, db.Table<Forms.Data.Entities.FormEntity>().Count());
                    // A failed load stores no forms and leaves the sync date at DateTime.MinValue.
                    Assert.Equal(System.DateTime.MinValue, db.Table<Forms.Data.Entities.Models.ControlModel>().Single().LastSyncDate);
                }

                server.Start();
                device.Send("press Retry");

                Assert.Contains("toolbar Toolbar \"Acme Forms\" \"Inspections and jobs\"", device.ScreenWith("MainActivity"));
                Assert.Contains("\"Token\":", server.Output.Split('\n').Single(s => s.StartsWith("RECEIVED api/user/deviceinfo")));
                Assert.Contains("\"AppVersion\":\"1.0\"", server.Output);
                var steps = new[] { "RECEIVED api/job/records", "SENT api/navigation", "SENT api/forms", "SENT api/job to", "SENT api/collection/lists" };
                var lines = server.Output.Split('\n').ToList();
                // Sorting by first log position must give back the listed order. A missing step
                // has index -1 and sorts first.
                Assert.Equal(steps, steps.OrderBy(o => lines.FindIndex(l => l.StartsWith(o))));
                using (var db = new SQLiteConnection(device.Database, true))
                {
                    // A successful sync sets the date to some time today.
                    Assert.True(db.Table<Forms.Data.Entities.Models.ControlModel>().Single().LastSyncDate > System.DateTime.Today);
                    Assert.Equal(7, db.Table<Forms.Data.Entities.FormEntity>().Count());
                    Assert.Equal(2, db.Table<Forms.Data.Entities.JobEntity>().Count());
                    Assert.True(db.Table<Forms.Common.Navigation.NavigationItemModel>().Count() > 0);
                    Assert.True(db.Table<Forms.Common.Collections.CollectionItemModel>().Count() > 0);
                }
            }
        }

        [Fact]
        public void ResumeRefreshesTheTokenAndARefusedRefreshLogsOutKeepingTheCompany()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                // Quitting and starting again resumes the session, which refreshes the token.
                device.Quit();

                device.Start();
                device.ScreenWith("MainActivity");
                // Two tokens: one from the login and one from the refresh on resume.
                Assert.Equal(2, server.Count("TOKEN issued to alice"));
                device.Quit();

                server.Stop();
                // With the changed key, the refresh is refused.
                server.Start(data => data.Replace("stand-in signing key", "another key"));
                device.Start();

                var screen = device.ScreenWith("login_layout");
                Assert.Contains("company_name TextView \"Acme\"", screen);
                // The refused refresh logs out, keeping the company and blanking the username.
                Assert.Contains("username EditText \"\"", screen);
            }
        }

        [Fact]
        public void ChangeCompanyClearsTheDataAndShowsTheCompanyStep()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                device.Send("menu menu_logout");
                device.ScreenWith("change_company");

                device.Send("tap change_company");
                // Continue confirms the change, which clears the local forms and the saved
                // company.
                device.Send("press Continue");

                Assert.Contains("company EditText", device.ScreenWith("company_layout"));
                Assert.Equal(0, new SQLiteConnection(device.Database).Table<Forms.Data.Entities.FormEntity>().Count());
                Assert.DoesNotContain("Acme", File.ReadAllText(Path.Combine(device.Data, "shared_prefs", "TOKEN.json")));
            }
        }

        [Fact]
        public void AnExpiredAccessTokenIsRenewedOnResumeOrRefusedToTheLogin()
        {
            // Access tokens last 6 seconds here. Each 6500 ms sleep outlasts one by half a second.
            using (var server = new Server(data => data.Replace("\"AccessTokenSeconds\": 3600", "\"AccessTokenSeconds\": 6")))
            using (var device = new Device(server))
            {
                device.LogIn();
                System.Threading.Thread.Sleep(6500);

                device.Send("menu joblist");
                device.ScreenWith("JobListActivity");
                // The expired token was renewed before the job list loaded.
                Assert.Equal(2, server.Count("TOKEN issued to alice"));

                server.Stop();
                server.Start(data => data.Replace("stand-in signing key", "another key"));
                // Wait for this token to expire too, so the next screen needs a renewal that the
                // new key refuses.
                System.Threading.Thread.Sleep(6500);
                device.Send("back");

                Assert.Contains("login_layout", device.ScreenWith("LoginActivity"));
            }
        }

        [Fact]
        public void ManualSyncSyncsAndClosesAndWithoutNetworkItSaysSo()
        {
            using (var server = new Server())
            using (var device = new Device(server, locale: "th_TH.UTF-8"))
            {
                device.LogIn();

                device.Send("menu sync");

                device.ScreenWith("MainActivity");
                // Two navigation fetches: one from the login and one from the manual sync.
                Assert.Equal(2, server.Count("SENT api/navigation"));
                // The second sync asks from today's date in the Gregorian calendar, which the
                // device's Buddhist one does not change: the form changed today comes again.
                Assert.Equal(1, server.Count("SENT api/forms to alice: 1 forms"));

                device.Send("network off");
                device.Send("menu sync");
                var screen = device.ScreenWith("toast");
                Assert.Contains("toast: \"No internet connection.\"", screen);
                // Without network the sync is refused with a toast, and the sync button stays on
                // screen.
                Assert.Contains("syncButton Button", screen);
            }
        }

        [Fact]
        public void ErrorsGoToTheLoggerOrWhenItIsDownToTheLogsTable()
        {
            using (var server = new Server())
            {
                using (var device = new Device(server))
                {
                    device.Send("type company nosuch");
                    device.Send("action company");
                    device.ScreenWith("company_error");
                    // With the logger up, the error is posted to it.
                    Assert.Contains("RECEIVED ErrorLogger.svc/log {\"appKey\":\"YOUR_APP_KEY\",\"message\":\"Failed to find company\"", server.Output);
                }

                // A logger that cannot be reached, then one that refuses the entry.
                foreach (var logger in new[] { "http://127.0.0.1:9/", server.Url + "refused/" })
                using (var device = new Device(server, logger))
                {
                    device.Send("type company nosuch");
                    device.Send("action company");
                    device.ScreenWith("company_error");

                    // The logger stores the entry in a task it does not wait for.
                    Running.Until(() =>
                    {
                        using (var db = new SQLiteConnection(device.Database))
                        {
                            // The entry lands in LogModel only after the logger fails, so this
                            // polls until it appears.
                            return db.QueryScalars<string>("SELECT Message FROM LogModel").Contains("Failed to find company");
                        }
                    }, 10, $"the error was not kept in the Logs table with the logger at {logger}");
                }
            }
        }
    }
}
