/*
 * Drives the forms screens end to end against a local Server and an emulated Device, with a fresh
 * pair for each test that the using blocks dispose, so no state carries from one test to the next.
 * Each test sends text commands and uses ScreenWith to wait for text the next screen must show. It
 * asserts on the returned screen text, then checks what was stored through device.Answers(), the
 * SQLite file at device.Database, or server.Output. Sign and TakePhoto start and end on the form
 * screen, while Save ends on the submissions list, so a test can chain them.
 */
using System.IO;
using System.Linq;
using SQLite;
using Xunit;

namespace Forms.Tests.Jobs
{
    public class FormTests
    {
        /// <summary>
        /// Passed to device.NewSubmission to pick the form a test starts. Tests on Measurements use
        /// its number and table questions; tests on SiteInspection use its choice, lookup,
        /// signature and rule-driven questions.
        /// </summary>
        const int SiteInspection = 2, Measurements = 3;

        /// <summary>
        /// Signs the signature question on its own screen and accepts it.
        /// </summary>
        static void Sign(Device device)
        {
            // Each ScreenWith waits for the next activity before the following command is sent.
            // The last one hands control back on the form, so callers can keep answering.
            device.Send("tap imageViewPreview");
            device.ScreenWith("SignatureActivity");
            device.Send("sign");
            device.Send("tap acceptButton");
            device.ScreenWith("FormActivity");
        }

        /// <summary>
        /// Takes one photo for the photos question in the image library.
        /// </summary>
        static void TakePhoto(Device device)
        {
            device.Send("tap imageItemCollection");
            device.ScreenWith("ImageLibraryActivity");
            device.Send("tap add");
            device.Send("photo");
            // The preview appears only after the photo is taken, so waiting for it keeps the
            // accept tap from arriving early.
            device.ScreenWith("image ImageView image");
            device.Send("tap accept");
            device.ScreenWith("FormActivity");
        }

        /// <summary>
        /// Saves the draft once the typed text is stored and waits for the submissions list.
        /// </summary>
        static void Save(Device device)
        {
            device.Send("wait");
            device.Send("tap FormSubmit");
            // Tests read device.Answers() only after this screen shows, so the draft has been
            // written by then.
            device.ScreenWith("FormSubmissionActivity");
        }

        [Fact]
        public void AFormListsItsSubmissionsAndNewOpensAnEmptyOne()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                // Menu row 2 leads to a form with no submissions yet, so its list starts with the
                // empty message.
                device.Send("row rvMenu 2");
                Assert.Contains("txtNoSubmissions TextView \"No submissions.\"", device.ScreenWith("NewSubmission"));

                device.Send("tap NewSubmission");
                // A new submission opens with the text question empty.
                Assert.Contains("textView21 EditText \"\"", device.ScreenWith("FormControlList"));
                device.Send("type textView21 Ann");
                device.Send("wait");
                device.Send("tap FormSubmit");

                // The saved draft replaces the empty message and its row shows the typed answer.
                // Opening row 0 brings the same answer back into the form.
                var screen = device.ScreenWith("FormSubmissionActivity");
                Assert.DoesNotContain("No submissions.", screen);
                Assert.Contains("TextView \"Ann\"", screen);
                device.Send("row RecyclerView 0");
                Assert.Contains("textView21 EditText \"Ann\"", device.ScreenWith("FormControlList"));
            }
        }

        [Fact]
        public void SiteInspectionTakesEachAnswerThroughItsOwnScreen()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                device.NewSubmission(SiteInspection);
                device.Send("type textView21 Ann");
                // The date and time pickers open from their fields. The date answer is checked
                // with StartsWith because more may follow the date in the stored value.
                device.Send("tap textView18");
                device.Send("date 2026-12-01");
                device.Send("tap time");
                device.Send("time 10:30");
                device.Send("tap lookupSelection");
                device.ScreenWith("LookupActivity");
                // Lower-case filter text still matches the capitalised option, and the other depot
                // drops out of the list.
                device.Send("type etLookupFilter south");
                var lookup = device.ScreenWith("South depot");
                Assert.DoesNotContain("North depot", lookup);
                // Picking row 0 closes the lookup and returns to the form.
                device.Send("row rcOptions 0");
                device.ScreenWith("FormActivity");
                // On the single-choice question the second press replaces the first, so Poor
                // carries the filled colours and is the stored answer, while Fair keeps only its
                // text colour. Leaks and Rubbish both stay selected, stored joined by a pipe.
                device.Send("press Fair");
                device.Send("press Poor");
                device.Send("press Leaks");
                device.Send("press Rubbish");
                // Seeking to 80 shows and stores 8, which is 80 per cent of this question's 0 to
                // 10 range.
                device.Send("seek seekBar1 80");
                TakePhoto(device);
                Sign(device);
                // Reopening the signature, clearing it and cancelling must leave the accepted
                // signature in place. The signature answer's file is still checked to exist after
                // the save.
                device.Send("tap imageViewPreview");
                device.ScreenWith("SignatureActivity");
                device.Send("tap clearButton");
                device.Send("tap cancelButton");

                var screen = device.ScreenWith("FormActivity");
                Assert.Contains("time TextView \"10:30\"", screen);
                Assert.Contains("lookupSelection TextView \"South depot\"", screen);
                Assert.Contains("Button \"Fair\" text=#f9a825", screen);
                Assert.Contains("Button \"Poor\" bg=#c62828 text=#ffffff", screen);
                Assert.Contains("textView56 TextView \"8\"", screen);
                Save(device);

                // Answers are keyed by question ID. The photo and signature answers are file
                // paths, so the test checks that the files exist rather than their contents.
                var answers = device.Answers();
                Assert.Equal("Ann", answers[1000]);
                Assert.StartsWith("2026-12-01", answers[1001]);
                Assert.Equal("10:30", answers[1002]);
                Assert.Equal("South depot", answers[1003]);
                Assert.Equal("Poor", answers[1012]);
                Assert.Equal("Leaks|Rubbish", answers[1013]);
                Assert.Equal("8", answers[1014]);
                Assert.True(File.Exists(answers[1015]));
                Assert.True(File.Exists(answers[1016]));
            }
        }

        [Fact]
        public void MeasurementsChecksNumbersCalculatesAndKeepsTableRowsWithTotals()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                device.NewSubmission(Measurements);
                device.Send("type numberItemEntry 60");
                // 60 is over the question's limit of 50, so the error text appears. The next
                // entry, 4, is within range.
                Assert.Contains("input_error TextView \"Number cannot be greater than 50.\"", device.ScreenWith("greater"));
                device.Send("type numberItemEntry 4");
                // A :n suffix picks the view with that id at index n, such as the second number
                // field and the second row's text field. The calculated field expects 10 from 4
                // and 2.5, which is their product.
                device.Send("type numberItemEntry:1 2.5");
                device.Send("type textView21 Paint");
                device.Send("type numberItemEntry:2 3");
                device.Send("type numberItemEntry:3 12.5");
                device.Send("wait");
                device.Send("type textView21:1 Nails");
                device.Send("type numberItemEntry:4 2");
                device.Send("type numberItemEntry:5 1.5");
                // Totals are per column: 12.5 and 1.5 give 14, and 3 and 2 give 5. Waiting on the
                // "14" total means the screen is taken only once both rows are counted.
                var screen = device.ScreenWith("total TextView \"14");
                Assert.Contains("textView44 EditText \"10\"", screen);
                Assert.Contains("total TextView \"5\"", screen);

                // Deleting row 1 asks for confirmation. After Yes, the totals fall back to the
                // first row alone (3 and 12.5) and the deleted row's text is gone.
                device.Send("tap deleteItem 1");
                device.Send("press Yes");
                screen = device.ScreenWith("total TextView \"3\"");
                Assert.Contains("total TextView \"12.5\"", screen);
                Assert.DoesNotContain("Nails", screen);
                // The second row's checkbox is stored per row in OptionStateModel under question
                // 1121.
                device.Send("check check_box:1");
                Save(device);

                var answers = device.Answers();
                // Calculated and table answers are stored like typed ones: the product, the first
                // row's text and its 12.5 entry.
                Assert.Equal("10", answers[1102]);
                Assert.Equal("Paint", answers[1110]);
                Assert.Equal("12.5", answers[1112]);
                using (var db = new SQLiteConnection(device.Database))
                {
                    // The query expects one stored value per table row in Row order, with only
                    // index 1 reading True. The deleted row's text must leave no stored value
                    // behind.
                    Assert.Equal(new[] { "false", "True", "false" }, db.QueryScalars<string>("SELECT Value FROM OptionStateModel WHERE QuestionID = 1121 AND Option = 'value' ORDER BY Row"));
                    Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM OptionStateModel WHERE Value = 'Nails'"));
                }

                // Reopening the draft and changing 12.5 to 20 makes the total 20, so totals are
                // also recalculated from stored rows, not only while first typing.
                device.Send("row RecyclerView 0");
                device.ScreenWith("FormControlList");
                device.Send("type numberItemEntry:3 20");
                Assert.Contains("total TextView \"20\"", device.ScreenWith("total TextView \"20\""));
            }
        }

        [Fact]
        public void ADeviceWithADecimalCommaSyncsAndCalculates()
        {
            using (var server = new Server())
            using (var device = new Device(server, locale: "fi_FI.UTF-8"))
            {
                device.LogIn();
                device.NewSubmission(Measurements);
                device.Send("type numberItemEntry 4");
                device.Send("type numberItemEntry:1 3");

                Assert.Contains("textView44 EditText \"12\"", device.ScreenWith("textView44 EditText \"12\""));
            }
        }

        [Fact]
        public void AssetCheckTakesAScanThroughItsPatternAndAMapPoint()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                // Menu row 0 opens the Equipment group. Form 0 in it shows the scan question's
                // pattern on the new submission's screen.
                device.Send("row rvMenu 0");
                device.ScreenWith("MainActivity \"Equipment\"");
                var screen = device.NewSubmission(0);
                Assert.Contains("TextView \"000 0000 0000\"", screen);
                device.Send("tap barcodeScan");
                device.ScreenWith("scanner");
                // The scanned text fills the scan question's text box once the scanner returns to
                // the form.
                device.Send("scan tag ABC-1234 end");
                Assert.Contains("textBox EditText \"ABC-1234\"", device.ScreenWith("FormActivity"));
                // The label at index 4 opens its link in the viewer, and back returns to the form.
                device.Send("tap input_label 4");
                Assert.Contains("opened: https://example.com/manual", device.ScreenWith("viewer"));
                device.Send("back");
                // The first map tap, on the form, only opens the map screen. The point tapped
                // there and copied back is what the form shows and stores, as latitude and
                // longitude joined by a pipe.
                device.Send("maptap 51.5072 -0.1276");
                device.ScreenWith("MapActivity");
                device.Send("maptap 52.5 1.5");
                device.Send("tap copyButton");

                Assert.Contains("MapView camera 52.5,1.5 zoom 15 marker 52.5,1.5", device.ScreenWith("FormActivity"));
                Save(device);
                Assert.Equal("ABC-1234", device.Answers()[1201]);
                Assert.Equal("52.5|1.5", device.Answers()[1202]);
            }
        }

        [Fact]
        public void CheckingTheBoxShowsTheHazardsQuestionAndUncheckingHidesIt()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                // The hazards question stays hidden until the checkbox rule shows it.
                Assert.DoesNotContain("Describe the hazards", device.NewSubmission(SiteInspection));

                device.Send("check check_box");
                // Waiting for the checked state makes the label check run after the rule has
                // applied.
                Assert.Contains("input_label TextView \"Describe the hazards \"", device.ScreenWith("check_box CheckBox \"Hazards found?\" checked"));

                device.Send("check check_box");
                // Send("screen") takes one snapshot with no text to wait for, so the wait before
                // it gives the rule time to hide the question again.
                device.Send("wait");
                Assert.DoesNotContain("Describe the hazards", device.Send("screen"));
            }
        }

        [Fact]
        public void ADraftReopensWithEveryAnswerAndTheQuestionARuleShowed()
        {
            // A range whose values do not fall on the seek bar's steps.
            using (var server = new Server(data => data.Replace("\"min\": \"0\", \"max\": \"10\", \"default\": \"5\"", "\"min\": \"0\", \"max\": \"3\", \"default\": \"2\"")))
            using (var device = new Device(server))
            {
                device.LogIn();
                device.NewSubmission(SiteInspection);
                device.Send("type textView21 Ann");
                // Checking the box reveals the second text field, which takes the hazard
                // description as textView21:1.
                device.Send("check check_box");
                device.Send("type textView21:1 Loose cable");
                device.Send("press Fair");
                Save(device);

                // Reopening must bring back every answer: the checked box, the question the rule
                // made visible and the Fair choice with its filled background.
                device.Send("row RecyclerView 0");
                var screen = device.ScreenWith("FormControlList");
                Assert.Contains("textView21 EditText \"Ann\"", screen);
                Assert.Contains("check_box CheckBox \"Hazards found?\" checked", screen);
                Assert.Contains("textView21 EditText \"Loose cable\"", screen);
                Assert.Contains("Button \"Fair\" bg=#f9a825", screen);
                device.Send("tap FormSubmit");
                device.ScreenWith("FormSubmissionActivity");
                using (var db = new SQLiteConnection(device.Database))
                {
                    // Rows are read newest first by OptionStateID, so the scalar is the latest
                    // visible state saved for the hazards question, which must be true after the
                    // second save.
                    Assert.Equal("true", db.ExecuteScalar<string>("SELECT Value FROM OptionStateModel WHERE QuestionID = 1011 AND Option = 'visible' ORDER BY OptionStateID DESC"));
                }
                // The seek bar was never moved, so the stored answer stays the default 2 from the
                // replaced range.
                Assert.Equal("2", device.Answers()[1014]);
            }
        }

        [Fact]
        public void CompleteNeedsTheRequiredAnswerThenStoresTheLatestFix()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                device.NewSubmission(SiteInspection);
                // Completing without the required inspector answer shows the error and must create
                // no submission row.
                device.Send("tap FormConfirm");
                Assert.Contains("input_error TextView \"Inspector required.\"", device.ScreenWith("required"));
                using (var db = new SQLiteConnection(device.Database))
                {
                    Assert.Equal(0, db.Table<Forms.Data.Entities.Models.SubmissionModel>().Count());
                }

                // Two location fixes bracket the signing. The stored completion position must be
                // the second one, so the position is not taken from the earlier fix.
                device.Send("location 52.0 1.0");
                Sign(device);
                device.Send("location 53.0 2.0");
                device.Send("type textView21 Ann");
                device.Send("wait");
                device.Send("tap FormConfirm");

                Assert.Contains("FormUploadHeader TextView \"Form complete.\"", device.ScreenWith("FormSuccess"));
                using (var db = new SQLiteConnection(device.Database))
                {
                    var stored = db.Table<Forms.Data.Entities.Models.SubmissionModel>().Single();
                    Assert.True(stored.Complete);
                    Assert.Equal(53.0m, stored.CompletedLatitude);
                    Assert.Equal(2.0m, stored.CompletedLongitude);
                }
            }
        }

        [Fact]
        public void ACompletedFormReopensDeletesWithItsFilesAndAsksBeforeClosingUnsaved()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                device.NewSubmission(SiteInspection);
                device.Send("type textView21 Ann");
                Sign(device);
                device.Send("wait");
                device.Send("tap FormConfirm");
                device.ScreenWith("FormSuccess");
                // Closing the success screen returns to the list. The signature path is kept so
                // the test can check the file is deleted along with the submission.
                device.Send("tap FormCloseBtn");
                device.ScreenWith("FormSubmissionActivity");
                var signature = device.Answers()[1016];

                device.Send("row RecyclerView 0");
                // A completed submission reopens with its fields disabled until FormOpen is
                // tapped.
                Assert.Contains("textView21 EditText \"Ann\" disabled", device.ScreenWith("FormOpen"));
                device.Send("tap FormOpen");
                device.ScreenWith("FormConfirm");
                device.Send("type textView21 Bea");
                // Leaving with an unsaved edit asks before closing. Cancel stays on the form so
                // the delete can follow.
                device.Send("home");
                Assert.Contains("dialog: \"Closing\"", device.ScreenWith("[Close] [Cancel]"));
                device.Send("press Cancel");
                device.Send("tap FormDelete");
                device.ScreenWith("Delete Submission");
                device.Send("press Delete");

                // Deleting removes the submission, its signature file and every stored answer.
                Assert.Contains("No submissions.", device.ScreenWith("FormSubmissionActivity"));
                Assert.False(File.Exists(signature));
                Assert.Empty(device.Answers());
            }
        }

        [Fact]
        public void SyncSendsTheAnswersAndFilesThenTheFormIsReadOnly()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                device.NewSubmission(SiteInspection);
                device.Send("type textView21 Ann");
                TakePhoto(device);
                Sign(device);
                device.Send("wait");
                device.Send("tap FormConfirm");
                device.ScreenWith("FormSuccess");
                // Syncing from the success screen sends the typed answer and both files. The
                // server log shows the photo as a jpg and the signature as a png.
                device.Send("tap FormSyncBtn");
                device.ScreenWith("FormSubmissionActivity");

                Assert.Contains("{\"FormQuestionID\":1000,\"Value\":\"Ann\"", server.Output);
                Assert.Contains(".jpg\",\"ContentType\"", server.Output);
                Assert.Contains(".png\",\"ContentType\"", server.Output);
                // After the sync the submission reopens read-only, with no complete button.
                device.Send("row RecyclerView 0");
                var screen = device.ScreenWith("FormControlList");
                Assert.Contains("textView21 EditText \"Ann\" disabled", screen);
                Assert.DoesNotContain("FormConfirm", screen);
            }
        }

        [Fact]
        public void AnUnreadRequiredDocumentWarnsUntilItIsOpened()
        {
            using (var server = new Server())
            using (var device = new Device(server))
            {
                device.LogIn();
                device.NewSubmission(SiteInspection);
                // The warning's button opens the form's Documents tab, already selected as the
                // asterisk shows.
                device.Send("tap FormDocumentWarningViewDocumentButton");
                var screen = device.ScreenWith("[Documents]*");
                Assert.Contains("Safety rules", screen);

                device.Send("row FormDocumentList 0");
                Assert.Contains("opened: ", device.ScreenWith("viewer"));
                device.Send("back");
                // Back on tab 0 after the required document has been viewed, the warning is gone.
                device.Send("tab 0");

                Assert.DoesNotContain("FormDocumentWarning", device.ScreenWith("FormControlList"));
            }
        }
    }
}
