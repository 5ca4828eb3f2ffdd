using System.Linq;
using SQLite;
using Xunit;
using WorkflowSubmissionItemModel = Forms.Data.Entities.Models.WorkflowSubmissionItemModel;

namespace Forms.Tests.Jobs
{
    public class WorkflowTests
    {
        /// <summary>
        /// Counts the workflow-to-submission links straight from the device database, independent
        /// of what the screens show.
        /// </summary>
        static int Linked(Device device)
        {
            using (var db = new SQLiteConnection(device.Database))
            {
                return db.Table<WorkflowSubmissionItemModel>().Count();
            }
        }

        [Fact]
        public void ARunLinksItsStepsSubmissionsReopensWithItsCountsAndSyncsWhenComplete()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                device.Send("row rvMenu 0");
                device.ScreenWith("MainActivity \"Equipment\"");
                device.Send("row rvMenu 1");
                device.ScreenWith("No submissions.");
                device.Send("tap NewSubmission");
                device.ScreenWith("WorkflowActivity");
                device.Send("row list 0");
                device.ScreenWith("NewSubmission");
                device.CompleteNewSubmission("Carol");
                device.ScreenWith("TextView \"Carol\"");
                // One completed submission gives exactly one link.
                Assert.Equal(1, Linked(device));
                device.Send("home");
                Assert.Contains("Count TextView \"1\"", device.ScreenWith("Handover notes *"));
                device.Send("home");

                Assert.Contains("TextView \"Carol\"", device.ScreenWith("FormSubmissionActivity"));
                device.Send("row RecyclerView 0");
                var steps = device.ScreenWith("Handover notes *");
                // The newline and indent require the count to sit directly under this step's title
                // in the same row.
                Assert.Contains("Title TextView \"Handover notes *\"\n        Count TextView \"1\"", steps);
                device.Send("row list 1");
                device.ScreenWith("NewSubmission");
                device.CompleteNewSubmission();
                device.ScreenWith("TextView \"Asset tag\"");
                device.Send("row RecyclerView 0");
                device.ScreenWith("FormDelete");
                device.Send("tap FormDelete");
                device.Send("press Delete");
                device.ScreenWith("No submissions.");
                // A submission created and then deleted leaves no link behind, so the count stays
                // at one.
                Assert.Equal(1, Linked(device));

                // This second kept submission is why two links are expected at sync.
                device.CompleteNewSubmission();
                device.ScreenWith("TextView \"Asset tag\"");
                device.Send("home");
                device.ScreenWith("Handover notes *");
                device.Send("tap complete");
                device.ScreenWith("FormSubmissionActivity");
                device.Send("back");
                device.ScreenWith("MainActivity");
                device.Send("menu sync");
                device.ScreenWith("MainActivity");

                // Single fails if sync pushes the workflow more than once or not at all.
                var pushed = server.Output.Split('\n').Single(l => l.StartsWith("RECEIVED api/forms/workflows {"));
                Assert.Contains("\"Completed\":\"", pushed);
                using (var db = new SQLiteConnection(device.Database))
                {
                    var linked = db.Table<WorkflowSubmissionItemModel>().ToList();
                    Assert.Equal(2, linked.Count);
                    // The IDs must appear in the same order as the rows in the link table.
                    Assert.Contains($"\"SubmissionIDs\":[\"{linked[0].SubmissionID}\",\"{linked[1].SubmissionID}\"]", pushed);
                }
            }
        }
    }
}
