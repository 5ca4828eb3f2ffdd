/*
 * Exercises the job list, filters, job details, job state changes, the live forms view and push
 * token registration, each against a fresh Server and Device. Most tests begin with JobList, which
 * logs in and opens the list, then move through screens with Send and ScreenWith. State changes
 * are checked by finding the JSON the device sent in server.Output. Rows reduces a screen dump to
 * the lines mentioning one view, so list order and counts can be compared as one string.
 */
using System.Linq;
using Xunit;

namespace Forms.Tests.Jobs
{
    public class JobTests
    {
        /// <summary>
        /// Logs in and opens the job list from the drawer.
        /// </summary>
        static string JobList(Device device, string user = "alice", string password = "alice123")
        {
            // With no arguments this logs in as the first test user. It returns the list screen's
            // text once that screen shows.
            device.LogIn(user, password);
            device.Send("menu joblist");
            return device.ScreenWith("JobListActivity");
        }

        /// <summary>
        /// Splits the screen text on newlines, keeps each line containing the given text, trims it
        /// and joins the kept lines with commas. For example, three job rows read JobNumber
        /// TextView "1",JobNumber TextView "2",JobNumber TextView "2". With no match the result is
        /// an empty string, which still splits into one element.
        /// </summary>
        static string Rows(string screen, string line) => string.Join(",", screen.Split('\n').Where(l => l.Contains(line)).Select(l => l.Trim()));

        [Fact]
        public void TheListRunsByStartDateReportsALatePendingJobAndSearchNarrowsIt()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                var screen = JobList(device);
                // Rows come in start-date order with job 2 listed twice, and the first row carries
                // the background expected for a late pending job.
                Assert.Equal("JobNumber TextView \"1\",JobNumber TextView \"2\",JobNumber TextView \"2\"", Rows(screen, "JobNumber"));
                Assert.Contains("row 0\n      LinearLayout bg=#fff9d9", screen);

                // Lower-case search text finds the Riverside job and drops the Hillside one. Text
                // matching nothing shows the empty message.
                device.Send("type searchEditText riverside");
                screen = device.ScreenWith("searchEditText EditText \"riverside\"");
                Assert.DoesNotContain("Hillside", screen);
                Assert.Contains("Riverside School", screen);

                device.Send("type searchEditText zzz");
                Assert.Contains("noJobView TextView \"No jobs found.\"", device.ScreenWith("noJobView"));
            }
        }

        [Fact]
        public void AFilterIsAddedChangedAndDeleted()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                JobList(device);
                // A filter on the Customer field with "hill" leaves only job 1, and the filter bar
                // reports one filter applied.
                device.Send("tap filterView");
                device.ScreenWith("addFilterButton");
                device.Send("tap addFilterButton");
                device.ScreenWith("job_detail");
                device.Send("select job_detail Customer");
                device.Send("type filter hill");
                device.Send("tap closeButton");
                var screen = device.ScreenWith("1 Filter applied");
                Assert.Equal("JobNumber TextView \"1\"", Rows(screen, "JobNumber"));

                device.Send("tap filterView");
                device.ScreenWith("filter EditText \"hill\"");
                // Editing the same filter to "river" swaps the result to job 2's two rows rather
                // than adding a second filter.
                device.Send("type filter river");
                device.Send("tap closeButton");
                screen = device.ScreenWith("JobNumber TextView \"2\"");
                Assert.Equal("JobNumber TextView \"2\",JobNumber TextView \"2\"", Rows(screen, "JobNumber"));

                device.Send("tap filterView");
                device.ScreenWith("filter EditText \"river\"");
                // Deleting the filter brings back all three rows, counted by splitting the Rows
                // string on commas.
                device.Send("tap delete");
                device.Send("tap closeButton");
                screen = device.ScreenWith("Apply Filters");
                Assert.Equal(3, Rows(screen, "JobNumber").Split(',').Length);
            }
        }

        [Fact]
        public void DetailsShowTheTabsTheHeaderFormAndTheState()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                JobList(device);
                // Row 0 is job 1. Its header form fields show disabled, the map centres on the
                // job's point, and only the start button is offered while the job is pending.
                device.Send("row jobList 0");

                var screen = device.ScreenWith("JobActivity");
                Assert.Contains("tabs TabLayout [Details]* [Workflow] [Documents]", screen);
                Assert.Contains("textView21 EditText \"Hillside Housing\" disabled", screen);
                Assert.Contains("textView21 EditText \"12 High Street\" disabled", screen);
                Assert.Contains("MapView camera 51.5007,-0.1246 zoom 15 marker 51.5007,-0.1246", screen);
                Assert.Contains("start Button \"Start\"", screen);
                Assert.DoesNotContain("cancel_inprogress", screen);
                Assert.DoesNotContain("statusInProgress", screen);

                // Tab 1 lists the workflow forms with an asterisk on this one. Before the job is
                // started, its submissions list offers no new submission.
                device.Send("tab 1");
                device.ScreenWith("Visit report *");
                device.Send("row list 0");
                Assert.DoesNotContain("NewSubmission", device.ScreenWith("FormSubmissionActivity"));
            }
        }

        [Fact]
        public void AJobStartsOnceItsDocumentIsReadAndCompletesWithItsWorkAndAnotherIsCancelled()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                JobList(device);
                device.Send("row jobList 0");
                device.ScreenWith("JobActivity");
                // Starting before the required document is read is refused with a dialog. Opening
                // the document from tab 2 marks it read, after which start sends state 1 for
                // schedule 101.
                device.Send("tap start");
                Assert.Contains("Please read all required documentation", device.ScreenWith("Start Job"));
                device.Send("press OK");
                device.Send("tab 2");
                device.ScreenWith("Floor plan");
                device.Send("row list 0");
                device.ScreenWith("viewer");
                device.Send("back");
                device.ScreenWith("Read ");
                device.Send("tab 0");
                device.ScreenWith("start Button");
                device.Send("tap start");
                Assert.Contains("cancel_inprogress Button \"Reset job\"", device.ScreenWith("statusInProgress"));
                Assert.Contains("\"ScheduleID\":101,\"State\":1", server.Output);

                // Completing is refused until the workflow form has a completed submission.
                // CompleteNewSubmission makes one, and completion then sends state 3.
                device.Send("tap complete");
                device.ScreenWith("Work not complete");
                device.Send("press OK");
                device.Send("tab 1");
                device.ScreenWith("Visit report *");
                device.Send("row list 0");
                device.ScreenWith("FormSubmissionActivity");
                device.CompleteNewSubmission("Fixed the boiler");
                device.ScreenWith("Fixed the boiler");
                device.Send("home");
                device.ScreenWith("JobActivity");
                device.Send("tab 0");
                device.ScreenWith("complete Button");
                device.Send("tap complete");
                device.ScreenWith("Complete Job");
                device.Send("press Yes");
                Assert.Contains("statusCompleted", device.ScreenWith("statusCompleted"));
                Assert.Contains("\"ScheduleID\":101,\"State\":3", server.Output);

                // The second job, schedule 103, is cancelled and sends state 2.
                device.Send("back");
                device.Send("row jobList 1");
                device.ScreenWith("3 Mill Lane");
                device.Send("tap cancel");
                device.ScreenWith("Cancel Job");
                device.Send("press Yes");
                device.ScreenWith("statusCancelled");
                Assert.Contains("\"ScheduleID\":103,\"State\":2", server.Output);
                device.Send("back");
                device.Send("back");
                // After the sync, the log must hold exactly one workflow line, carrying workflow
                // 30 and a Completed value, and exactly one job record line naming schedule 103.
                // Single throws if there are none or several.
                device.Send("menu sync");
                device.ScreenWith("MainActivity");

                var run = server.Output.Split('\n').Single(l => l.StartsWith("RECEIVED api/forms/workflows {"));
                Assert.Contains("\"WorkflowID\":30", run);
                Assert.Contains("\"Completed\":\"", run);
                Assert.Contains("\"ScheduleID\":103", server.Output.Split('\n').Single(l => l.StartsWith("RECEIVED api/job/records {")));
            }
        }

        [Fact]
        public void AStartedJobIsResetToPending()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                JobList(device);
                device.Send("row jobList 1");
                device.ScreenWith("3 Mill Lane");
                // Starting and then resetting brings back the start button and sends state 4 for
                // schedule 103.
                device.Send("tap start");
                device.ScreenWith("statusInProgress");
                device.Send("tap cancel_inprogress");
                device.ScreenWith("Restart Job");
                device.Send("press Reset");

                var screen = device.ScreenWith("start Button");
                Assert.DoesNotContain("statusInProgress", screen);
                Assert.DoesNotContain("cancel_inprogress", screen);
                Assert.Contains("\"ScheduleID\":103,\"State\":4", server.Output);
            }
        }

        [Fact]
        public void DocumentsAreListedOpenedAndMarkedRead()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                JobList(device);
                device.Send("row jobList 0");
                device.ScreenWith("JobActivity");
                // Tab 2 lists each document's title and description. The required one reads "Must
                // be read" until it has been opened, after which its description starts with "Read
                // ".
                device.Send("tab 2");
                var screen = device.ScreenWith("Floor plan");
                Assert.Contains("Title TextView \"Access notes\"", screen);
                Assert.Contains("Description TextView \"Must be read\"", screen);

                device.Send("row list 0");
                Assert.Contains("plan", device.ScreenWith("viewer"));
                device.Send("back");

                Assert.Contains("Description TextView \"Read ", device.ScreenWith("Read "));
            }
        }

        [Fact]
        public void AScheduleCancelledOnTheServerShowsRemovedAfterTheNextSync()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                JobList(device);
                device.Send("row jobList 1");
                // Before the server change, the job is not shown as removed.
                Assert.DoesNotContain("statusRemoved", device.ScreenWith("3 Mill Lane"));
                device.Send("back");
                device.Send("back");

                // The restarted server's data gives schedule 103 a CancelledDays field. After the
                // next sync the job shows as removed and no longer offers start.
                server.Stop();
                server.Start(data => data.Replace("{ \"ScheduleID\": 103, \"UserID\": 7,", "{ \"ScheduleID\": 103, \"UserID\": 7, \"CancelledDays\": 0,"));
                device.Send("menu sync");
                device.ScreenWith("MainActivity");
                device.Send("menu joblist");
                device.ScreenWith("JobListActivity");
                device.Send("row jobList 1");

                var screen = device.ScreenWith("3 Mill Lane");
                Assert.Contains("statusRemoved", screen);
                Assert.DoesNotContain("start Button", screen);
            }
        }

        [Fact]
        public void LiveViewListsTheActiveFormsAndChecksOneOnlyForItsRole()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                // The live view lists each active form with its published and scheduled state.
                device.LogIn();
                device.Send("menu livestats");
                var screen = device.ScreenWith("rcForms");
                Assert.Contains("tvLiveFormTitle TextView \"Asset check\"\n      TextView \"Published:\"\n      tvLiveFormPublished TextView \"Yes\"\n      TextView \"Scheduled:\"\n      tvLiveFormScheduled TextView \"Yes\"", screen);
                Assert.Contains("tvLiveFormTitle TextView \"Handover notes\"\n      TextView \"Published:\"\n      tvLiveFormPublished TextView \"No\"", screen);

                device.Send("row rcForms 0");
                device.ScreenWith("LiveFormActivity \"Site inspection\"");
                // Sending checks the required answer on the device and also logs a SENT line for
                // form 10 on the server.
                device.Send("tap btnSend");

                Assert.Contains("input_error TextView \"Inspector required.\"", device.ScreenWith("required"));
                Assert.Contains("SENT api/forms/form to alice: form 10", server.Output);

                // Back on the list with the server down, its reload fails and the list stays.
                server.Stop();
                device.Send("back");
                Assert.Contains("tvLiveFormTitle TextView \"Asset check\"", device.ScreenWith("LiveFormsActivity"));
            }

            using (var server = new Server())
            using (var device = new Device(server))
            {
                // The second user's role gets no live stats entry in the drawer.
                device.LogIn("bob", "bob123");

                Assert.DoesNotContain("livestats", device.ScreenWith("menu_logout"));
            }
        }

        [Fact]
        public void ANewPushTokenReRegistersTheDeviceOnlyWhenSignedIn()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                // Before login the token command must register nothing. After login two deviceinfo
                // calls are expected, and the last one carries the new token.
                device.ScreenWith("company_layout");
                device.Send("token");
                device.Send("wait");
                Assert.Equal(0, server.Count("RECEIVED api/user/deviceinfo"));

                device.LogIn();
                // Substring(7) skips the seven characters of "token: " to leave the token itself.
                var token = device.Send("token").Split('\n').Single(l => l.StartsWith("token: ")).Substring(7);
                device.Send("wait");

                Assert.Equal(2, server.Count("RECEIVED api/user/deviceinfo"));
                Assert.Contains($"\"Token\":\"{token}\"", server.Output.Split('\n').Last(l => l.StartsWith("RECEIVED api/user/deviceinfo")));
            }
        }
    }
}
