/*
 * Shows one form for filling in, either for a new submission or for an existing one named by the
 * SubmissionID extra, and lets the user save, complete, reopen or delete it. OnCreate reads the
 * intent extras, wires the tabs and buttons, then loads the form entity and any form documents and
 * starts location updates, while the first OnResume loads the adapter once through ReloadAsync.
 * ReloadAsync and SetStatus set which buttons and status text show from the submission's Complete
 * flag and SyncDate. Each save or delete is guarded by RequestPerformAction and ActionComplete, so
 * only one runs at a time. SaveForm turns the adapter's items into question models and inserts,
 * updates or reopens the submission, stamping it with the latest fix that the ILocationListener
 * callbacks keep in _currentLocation.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using Android.Graphics.Drawables;

using Forms.Data;
using Forms.Data.Entities;
using Forms.Data.Entities.Models;
using Forms.Data.Services;
using Forms.Mobile.Droid.Activities;
using Forms.Mobile.Droid.Core;
using Forms.Mobile.Droid.Adapters;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Mobile.Components.FormItems;

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.View;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using AndroidX.RecyclerView.Widget;

using Google.Android.Material.Tabs;
using Google.Android.Material.Button;

namespace Forms.Mobile.Droid.Core
{
    [Activity(Label = "Form Activity", Theme = "@style/AppTheme")]
    public class FormActivity : BaseActivity, ILocationListener
    {
        /// <summary>
        /// Text that replaces the upload header on the completion panel when it is not blank. It
        /// comes from the CompleteMessageOverride extra.
        /// </summary>
        private string _completeMessageOverride { get; set; }

        /// <summary>
        /// Container of the form controls, made visible by ReloadAsync once the adapter has loaded.
        /// </summary>
        private LinearLayout _controls;

        /// <summary>
        /// Holds the form's items and, through Collection, the submission being edited. SaveForm,
        /// SetStatus and ReloadAsync read the submission state from here.
        /// </summary>
        private FormAdapter _adapter;

        /// <summary>
        /// Overlay shown while saving or deleting. Its touch handler consumes every touch, so the
        /// form underneath cannot be used while it is shown.
        /// </summary>
        private LinearLayout _savingLayout;

        /// <summary>
        /// Loading overlay, visible from OnCreate until the end of ReloadAsync.
        /// </summary>
        private LinearLayout _loadingLayout;
        private ProgressBar _loadingProgress;

        /// <summary>
        /// Answers whether a form has documents and gives the URI for opening one.
        /// </summary>
        private DocumentManager _documentManager;
        /// <summary>
        /// Shown by SetStatus only for a synced or a complete submission, and hidden otherwise.
        /// </summary>
        private View _statusBar;
        private TextView _statusHeader;
        private TextView _statusDescription;
        /// <summary>
        /// Panels toggled by the Submission and Documents tabs.
        /// </summary>
        private View _submissionView;
        private View _documentView;

        /// <summary>
        /// Both ids are 0 when the extra is missing. The navigation id is written only onto a newly
        /// created submission.
        /// </summary>
        private int _formID;
        private int _navigationID;
        /// <summary>
        /// When false, SetStatus hides the open, submit, confirm and delete buttons. The flag is
        /// also passed to LoadAdapterAsync.
        /// </summary>
        private bool _allowChanges;
        private bool _canDelete;
        /// <summary>
        /// Defaults to true and decides whether the sync button shows on the completion panel. The
        /// HideDocuments flag below suppresses the documents tab and the warning.
        /// </summary>
        private bool _allowSendToBackOffice = true;
        private bool _hideDocuments;

        // Location
        private LocationManager _locationManager;
        /// <summary>
        /// Latest known fix, or null until one is found. Its latitude and longitude are cast to
        /// decimal when copied onto a submission.
        /// </summary>
        private Location _currentLocation;

        /// <summary>
        /// Confirm saves and completes. Submit and open save without completing. Delete asks first.
        /// Close only finishes the screen.
        /// </summary>
        private View _confirm;
        private View _submit;
        private View _delete;
        private View _open;
        private View _close;

        // Record when the user first started the form so we can timestamp when they started the form
        private DateTime _opened;

        #region Overrides

        /// <summary>
        /// Makes OnResume load the adapter only on its first run for this instance. Later resumes,
        /// such as returning from an activity started for a result, keep what is already loaded.
        /// </summary>
        private bool _loaded;

        /// <summary>
        /// Set at the end of OnCreate. It gives the screen orientation and receives the insert and
        /// update calls in SaveForm.
        /// </summary>
        private FormEntity _form;

        /// <summary>
        /// Lock and flag used only by RequestPerformAction and ActionComplete.
        /// </summary>
        private object _actionLock = new object();
        private bool _performingAction;

        /// <summary>
        /// Returns true only to the first caller while no action is running; the caller must call
        /// ActionComplete when done. The flag is read once outside the lock for a cheap early
        /// refusal, then read again inside the lock so two callers that both passed the first check
        /// cannot both claim it.
        /// </summary>
        private bool RequestPerformAction()
        {
            if (!_performingAction)
            {
                lock (_actionLock)
                {
                    if (!_performingAction)
                    {
                        _performingAction = true;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the flag without taking the lock. SaveForm and Delete catch exceptions from their
        /// bodies, so after a failed save or delete the flag is still cleared and the buttons work
        /// again.
        /// </summary>
        private void ActionComplete()
        {
            _performingAction = false;
        }

        /// <summary>
        /// Async void means Android regains control at the first await that does not finish at
        /// once. OnResume and ReloadAsync can therefore run before the form entity, the document
        /// list and the location setup below are ready.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.FormActivity);

            base.OnCreate(savedInstanceState);
            _documentManager = new DocumentManager();

            var recyclerView = FindViewById<RecyclerView>(Resource.Id.FormControlList);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));

            // When present, the SubmissionID extra must parse as a GUID, or Guid.Parse throws.
            // Without it _submissionID stays null, which is what lets UpdateDocumentsWarning show
            // its warning.
            if (!string.IsNullOrWhiteSpace(Intent.GetStringExtra("SubmissionID")))
            {
                _submissionID = Guid.Parse(Intent.GetStringExtra("SubmissionID"));
            }

            _statusBar = FindViewById(Resource.Id.StatusBarHolder);
            _statusBar.Visibility = ViewStates.Gone;
            _statusHeader = FindViewById<TextView>(Resource.Id.StatusHeader);
            _statusDescription = FindViewById<TextView>(Resource.Id.StatusDescription);

            _submissionView = FindViewById(Resource.Id.StatsHolder);
            _documentView = FindViewById(Resource.Id.DocumentHolder);

            _formID = Intent.GetIntExtra("FormID", 0);
            _navigationID = Intent.GetIntExtra("NavigationID", 0);

            // Both flags default to true when the extra is absent.
            _allowChanges = Intent.GetBooleanExtra("AllowChange", true);
            _canDelete = Intent.GetBooleanExtra("CanDelete", true);
            _hideDocuments = Intent.GetBooleanExtra("HideDocuments", false);

            SetToolbarTitle(Intent.GetStringExtra("Title"));
            SetToolbarDescription(Intent.GetStringExtra("Description"));

            _allowSendToBackOffice = Intent.GetBooleanExtra("AllowSendToBackOffice", true);

            _completeMessageOverride = Intent.GetStringExtra("CompleteMessageOverride");


            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // The up arrow asks before leaving. Only the Close button finishes the screen, and
            // Cancel does nothing.
            Toolbar.NavigationClick += delegate
            {
                new AlertDialog.Builder(this)
                .SetTitle("Closing")
                .SetMessage("Any unsaved data will be lost.")
                .SetPositiveButton("Close", (a, b) =>
                {
                    Finish();
                })
                .SetNegativeButton("Cancel", (c, f) => { })
                .Show();
            };

            _savingLayout = FindViewById<LinearLayout>(Resource.Id.FormActivitySaving);
            _savingLayout.Touch += (s, e) => { e.Handled = true; };

            _loadingLayout = FindViewById<LinearLayout>(Resource.Id.FormActivityLoading);
            _loadingLayout.Visibility = ViewStates.Visible;
            _loadingProgress = FindViewById<ProgressBar>(Resource.Id.FormActivityLoadingProgress);
            _loadingProgress.Progress = 0;

            _controls = FindViewById<LinearLayout>(Resource.Id.FormControls);

            // The adapter is built with the form and submission ids before the form entity loads.
            // Its data is filled later, by LoadAdapterAsync in ReloadAsync.
            _adapter = new FormAdapter(_formID, _submissionID, this);

            recyclerView.SetAdapter(_adapter);

            // The tabs stay hidden unless the form has documents to show. Submission is added
            // first and Documents second, which gives them positions 0 and 1.
            var tabs = FindViewById<TabLayout>(Resource.Id.FormMode);
            tabs.Visibility = ViewStates.Gone;

            _documentTab = tabs.NewTab();
            _documentTab.SetText("Documents");

            tabs.AddTab(tabs.NewTab().SetText("Submission"));
            tabs.AddTab(_documentTab);

            tabs.TabSelected += (s, e) =>
            {
                var position = e.Tab.Position;
                // Position 1 is the Documents tab because it was added second. Any other position
                // shows the submission panel.
                if (position == 1)
                {
                    ShowDocuments();
                }
                else
                {
                    ShowSubmission();
                }
            };

            // Hidden until UpdateDocumentsWarning decides, which happens only when the document
            // list is set up.
            FindViewById(Resource.Id.FormDocumentWarning).Visibility = ViewStates.Gone;

            _submit = FindViewById(Resource.Id.FormSubmit);
            // Submit saves without completing. When Complete is false this updates or inserts the
            // submission and then finishes the screen.
            _submit.Click += async delegate
            {
                if (RequestPerformAction())
                {
                    await SaveForm(false);
                    ActionComplete();
                }
            };

            _confirm = FindViewById(Resource.Id.FormConfirm);
            // Confirm passes true, so SaveForm validates every item first and marks the submission
            // complete.
            _confirm.Click += async delegate
            {
                if (RequestPerformAction())
                {
                    await SaveForm(true);
                    ActionComplete();
                }
            };

            _delete = FindViewById(Resource.Id.FormDelete);
            // The action lock is taken only when Delete is pressed inside the dialog, so opening
            // and cancelling the dialog never holds it.
            _delete.Click += async delegate
            {
                new AlertDialog.Builder(this)
                .SetTitle("Delete Submission")
                .SetMessage("Do you wish to delete this submission?")
                .SetPositiveButton("Delete", async (a, b) =>
                {
                    if (RequestPerformAction())
                    {
                        await Delete();
                        ActionComplete();
                    }
                })
                .SetNegativeButton("Cancel", (c, f) => { })
                .Show();
            };

            _open = FindViewById(Resource.Id.FormOpen);
            // Open is visible only for a complete, unsynced submission. With Complete already
            // true, SaveForm(false) takes its reopen branch.
            _open.Click += async delegate
            {
                if (RequestPerformAction())
                {
                    await SaveForm(false);
                    ActionComplete();
                }
            };

            _close = FindViewById(Resource.Id.FormClose);
            _close.Click += delegate
            {
                Finish();
            };

            // The completion panel stays hidden until ShowSuccessDialog shows it after a
            // completing save.
            FindViewById(Resource.Id.FormSuccess).Visibility = ViewStates.Gone;

            FindViewById(Resource.Id.FormCloseBtn).Click += delegate
            {
                Finish();
            };

            // Starts SyncActivity and finishes this screen, so going back from the sync screen
            // does not return here.
            FindViewById(Resource.Id.FormSyncBtn).Click += delegate
            {
                var intent = new Intent(this, typeof(SyncActivity));
                StartActivity(intent);
                Finish();
            };

            _form = await FormEntity.GetAsync(_formID);

            // The document list and warning are built only when documents are not hidden and the
            // form has some. Otherwise _documentListAdapter stays null.
            if (!_hideDocuments && _documentManager.HasFormDocuments(_formID))
            {
                tabs.Visibility = ViewStates.Visible;

                var documentList = FindViewById<RecyclerView>(Resource.Id.FormDocumentList);
                documentList.SetLayoutManager(new LinearLayoutManager(this));

                _documentListAdapter = new FormDocumentAdapter(_formID);
                _documentListAdapter.ItemClick += (s, e) =>
                {
                    // Opens the tapped document in another app, chosen by the URI and its MIME
                    // type.
                    var uri = _documentManager.GetFormDocumentUrl(this, _formID, e.Document.StoredFileName);

                    string extension = Path.GetExtension(uri.Path);
                    // Drops the leading dot, so "report.pdf" gives "pdf" for the MIME lookup. A
                    // file with no extension gives an empty string.
                    extension = extension.TrimStart('.');

                    // For an unknown or empty extension the lookup can return null, and the intent
                    // is then sent with a null type.
                    string mime = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);

                    Intent i = new Intent(Intent.ActionView);
                    i.SetDataAndType(uri, mime);
                    i.SetFlags(ActivityFlags.ClearTop);
                    i.AddFlags(ActivityFlags.NoHistory);
                    // The grant flags let the receiving app read and write the document's URI.
                    i.AddFlags(ActivityFlags.GrantReadUriPermission);
                    i.AddFlags(ActivityFlags.GrantWriteUriPermission);

                    StartActivity(i);

                    // The warning is checked again after a document is opened, so it can hide once
                    // the adapter reports the documents as read.
                    UpdateDocumentsWarning();
                };

                documentList.SetAdapter(_documentListAdapter);

                // Documents are loaded before UpdateDocumentsWarning runs, because the warning
                // depends on the adapter's DocumentsRequired and DocumentsRead.
                await _documentListAdapter.LoadDocumentsAsync();

                var buttonDocuments = FindViewById<Button>(Resource.Id.FormDocumentWarningViewDocumentButton);
                buttonDocuments.Click += delegate
                {
                    // Selecting the tab fires TabSelected at position 1, which shows the document
                    // panel.
                    _documentTab.Select();
                };

                UpdateDocumentsWarning();
            }

            // A landscape form is held in landscape and any other form in portrait. The sensor
            // variants still allow both directions of that orientation.
            if (_form.Landscape)
            {
                RequestedOrientation = ScreenOrientation.SensorLandscape;
            }
            else
            {
                RequestedOrientation = ScreenOrientation.SensorPortrait;
            }

            // This runs only when fine location is not denied. It asks for GPS updates every 2000
            // ms or 1 metre. It also takes the last GPS fix, falling back to the network
            // provider's, so a position is available before the first update arrives.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != Permission.Denied)
            {
                _locationManager = (LocationManager)GetSystemService (Context.LocationService);
                _locationManager.RequestLocationUpdates (LocationManager.GpsProvider, 2000, 1, this);

                _currentLocation = _locationManager.GetLastKnownLocation (LocationManager.GpsProvider);
                if (_currentLocation == null)
                {
                    _currentLocation = _locationManager.GetLastKnownLocation(LocationManager.NetworkProvider);
                }
            }
        }

        /// <summary>
        /// Null when the form has no documents or when they are hidden. UpdateDocumentsWarning
        /// checks for that.
        /// </summary>
        private FormDocumentAdapter _documentListAdapter;
        private TabLayout.Tab _documentTab;

        /// <summary>
        /// Set only from the intent. It never changes when SaveForm creates a new submission.
        /// </summary>
        private Guid? _submissionID;

        /// <summary>
        /// The warning shows only for a screen opened without a SubmissionID whose documents are
        /// required and not yet read. Opening an existing submission never shows it.
        /// </summary>
        private void UpdateDocumentsWarning()
        {
            var showWarning = !_hideDocuments && !_submissionID.HasValue && _documentListAdapter != null && _documentListAdapter.DocumentsRequired && !_documentListAdapter.DocumentsRead;
            if (showWarning)
            {
                FindViewById(Resource.Id.FormDocumentWarning).Visibility = ViewStates.Visible;
            }
            else
            {
                FindViewById(Resource.Id.FormDocumentWarning).Visibility = ViewStates.Gone;
            }
        }

        private void ShowSubmission()
        {
            _submissionView.Visibility = ViewStates.Visible;
            _documentView.Visibility = ViewStates.Gone;
        }

        private void ShowDocuments()
        {
            _submissionView.Visibility = ViewStates.Gone;
            _documentView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Runs after ReloadAsync has set button visibility. Its allowChanges and canDelete checks
        /// therefore win over the submission-based visibility.
        /// </summary>
        private void SetStatus()
        {
            _savingLayout.Visibility = ViewStates.Gone;
            _statusBar.Visibility = ViewStates.Gone;

            if (!_allowChanges)
            {
                _open.Visibility = ViewStates.Gone;
                _submit.Visibility = ViewStates.Gone;
                _confirm.Visibility = ViewStates.Gone;
                _delete.Visibility = ViewStates.Gone;
            }

            if (!_canDelete)
            {
                _delete.Visibility = ViewStates.Gone;
            }

            // SyncDate is tested before Complete, so a submission that is both synced and complete
            // shows as Synced. A new submission, or one that is neither, shows no status bar.
            if (_adapter.Collection.Submission != null)
            {
                if (_adapter.Collection.Submission.SyncDate.HasValue)
                {
                    _statusHeader.Text = "Synced";
                    _statusDescription.Text = "This form has been submitted and is no longer editable.";
                    _statusBar.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.bar_notification_background)));
                    _statusBar.Visibility = ViewStates.Visible;
                }
                else if (_adapter.Collection.Submission.Complete)
                {
                    _statusHeader.Text = "Complete";
                    _statusDescription.Text = "This form has been completed and is ready to submit.\r\n\r\nReopen the form to make further edits.";
                    _statusBar.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.form_in_progress)));
                    _statusBar.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Async void, so the wrapped exception is thrown to the UI thread's context rather than to
        /// any caller.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            // Location updates removed in OnPause are asked for again, as the form first asks.
            _locationManager?.RequestLocationUpdates(LocationManager.GpsProvider, 2000, 1, this);

            try
            {
                if (!_loaded)
                {
                    // The flag is set before the await, so a second resume during loading does not
                    // start another load.
                    _loaded = true;

                    // Becomes CreatedDate on a new submission and the Started extra in the result.
                    _opened = DateTime.Now;

                    await ReloadAsync();
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Failed to load form {_formID}", ex);
            }
        }

        private async Task ReloadAsync()
        {
            // If any of the four checked permissions is denied, five are requested with request
            // code 1, including read storage. Loading continues without waiting for the answer.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) == Permission.Denied || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Permission.Denied || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == Permission.Denied || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) == Permission.Denied)
            {
                ActivityCompat.RequestPermissions(this, new[] {
                    Android.Manifest.Permission.Camera,
                    Android.Manifest.Permission.ReadExternalStorage,
                    Android.Manifest.Permission.WriteExternalStorage,
                    Android.Manifest.Permission.AccessFineLocation,
                    Android.Manifest.Permission.AccessCoarseLocation
                }, 1);
            }

            var rv = FindViewById<RecyclerView>(Resource.Id.FormControlList);
            // Detaching and reattaching the adapter makes the RecyclerView drop its current views
            // and bind them again.
            rv.SetAdapter(null);
            rv.SetAdapter(_adapter);

            // Fills Collection, including its Submission, which stays null for a form with no
            // saved submission yet.
            await _adapter.LoadAdapterAsync(_allowChanges);

            // Unsynced and not complete shows submit, confirm and delete. Complete but unsynced
            // shows open, close and delete. Synced shows close only. A new submission leaves the
            // layout's own visibility.
            if (_adapter.Collection.Submission != null)
            {
                _submit.Visibility = !_adapter.Collection.Submission.Complete && !_adapter.Collection.Submission.SyncDate.HasValue? ViewStates.Visible : ViewStates.Gone;
                _close.Visibility = !(!_adapter.Collection.Submission.Complete && !_adapter.Collection.Submission.SyncDate.HasValue) ? ViewStates.Visible : ViewStates.Gone;
                _confirm.Visibility = !_adapter.Collection.Submission.Complete && !_adapter.Collection.Submission.SyncDate.HasValue ? ViewStates.Visible : ViewStates.Gone;
                _open.Visibility = _adapter.Collection.Submission.Complete && !_adapter.Collection.Submission.SyncDate.HasValue ? ViewStates.Visible : ViewStates.Gone;

                _delete.Visibility = _adapter.Collection.Submission.SyncDate.HasValue ? ViewStates.Gone : ViewStates.Visible;
            }

            _savingLayout.Visibility = ViewStates.Gone;
            _controls.Visibility = ViewStates.Visible;

            SetStatus();

            await Task.Delay(200);

            _loadingLayout.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Deleting sets the result to Ok with the SID and a Deleted flag, or to Canceled when
        /// there is no submission, then finishes the screen. On an exception the error is logged
        /// and the screen stays open.
        /// </summary>
        private async Task Delete()
        {
            try
            {
                _savingLayout.Visibility = ViewStates.Visible;

                _adapter.Clear();

                if (_adapter.Collection.Submission != null)
                {
                    await _adapter.Collection.Submission.DeleteSubmission();

                    var intent = new Intent();
                    intent.PutExtra("SID", _adapter.Collection.Submission.SubmissionID.ToString());
                    intent.PutExtra("Deleted", true);

                    SetResult(Result.Ok, intent);
                }
                else
                {
                    SetResult(Result.Canceled);
                }

                Finish();
            }
            catch (Exception ex)
            {
                await Log.ErrorAsync("Failed to delete submission", ex);
            }

            _savingLayout.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// When complete is true and validation fails, nothing is saved, the overlay is hidden and
        /// the screen stays open.
        /// </summary>
        private async Task SaveForm(bool complete)
        {
            try
            {
                // Hides the soft keyboard before saving, when a view has focus.
                var v = CurrentFocus;
                if (v != null)
                {
                    var inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
                }

                _savingLayout.Visibility = ViewStates.Visible;

                var valid = true;
                if (complete)
                {
                    valid = _adapter.Collection.Validate(true);
                }

                if (valid)
                {
                    // There are three branches. No submission inserts a new one. An incomplete
                    // submission is updated with all its questions rebuilt. A complete submission
                    // is reopened. Confirm on a complete submission would also reopen it, but
                    // confirm is hidden in that state.
                    var submission = _adapter.Collection.Submission;
                    if (submission == null)
                    {
                        submission = new SubmissionModel();

                        submission.NavigationID = _navigationID;
                        // The new submission's CreatedDate is the first resume time, not the save
                        // time.
                        submission.SubmissionID = Guid.NewGuid();
                        submission.CreatedBy = Identity.Current.UserID;
                        submission.CreatedDate = _opened;
                        submission.UpdatedBy = Identity.Current.UserID;
                        submission.UpdatedDate = DateTime.Now;
                        submission.Complete = complete;

                        // The starting latitude and longitude are set only when the submission is
                        // created. Updates keep them, and only the completed coordinates change
                        // later.
                        if (_currentLocation != null)
                        {
                            submission.Latitude = (decimal)_currentLocation.Latitude;
                            submission.Longitude = (decimal)_currentLocation.Longitude;
                        }

                        if (submission.Complete && _currentLocation != null)
                        {
                            submission.CompletedLatitude = (decimal)_currentLocation.Latitude;
                            submission.CompletedLongitude = (decimal)_currentLocation.Longitude;
                        }

                        // A type is matched by the first test it passes, so the order of these
                        // checks decides the branch for a type that fits several. A group table
                        // gives one question per input per row, with a zero-based Row. For
                        // example, 2 rows of 3 inputs give 6 questions with rows 0,0,0,1,1,1.
                        foreach (var formItem in _adapter.Collection.GetItems())
                        {
                            if (formItem is GroupTable)
                            {
                                var gt = formItem as GroupTable;

                                var rid = 0;

                                foreach (var row in gt.Rows)
                                {
                                    foreach (var input in row.Items)
                                    {
                                        var submissionInput = new SubmissionQuestionModel();
                                        submissionInput.QuestionID = input.ID;
                                        submissionInput.GroupID = gt.ID;
                                        submissionInput.Row = rid;
                                        submissionInput.Value = input.GetValue();
                                        // Only dirty options are stored. Each option gets the same
                                        // row index as its question.
                                        submissionInput.OptionStates = input.GetDirtyOptions().Select(o => new OptionStateModel { Row = rid, Option = o.Key, Value = o.Value }).ToList();
                                        submission.Questions.Add(submissionInput);
                                    }

                                    ++rid;
                                }
                            }
                            else if (formItem is GridItem)
                            {
                                var grid = formItem as GridItem;

                                // Grid items are stored with no group or row, one question each.
                                foreach (var item in grid.Items)
                                {
                                    var submissionInput = new SubmissionQuestionModel();
                                    submissionInput.QuestionID = item.ID;
                                    submissionInput.Value = item.GetValue();
                                    submissionInput.OptionStates = item.GetDirtyOptions().Select(o => new OptionStateModel { Option = o.Key, Value = o.Value }).ToList();
                                    submission.Questions.Add(submissionInput);
                                }
                            }
                            else if (formItem is GroupItem)
                            {
                                // Not actual questions
                            }
                            else if (formItem is Input)
                            {
                                var input = formItem as Input;

                                Logger.Debug($"{input.GetTitle()} {input.ID} {input.GetValue()}");

                                var submissionInput = new SubmissionQuestionModel();
                                submissionInput.QuestionID = input.ID;
                                submissionInput.Value = input.GetValue();
                                submissionInput.OptionStates = input.GetDirtyOptions().Select(o => new OptionStateModel { Option = o.Key, Value = o.Value }).ToList();
                                submission.Questions.Add(submissionInput);
                            }
                        }

                        // A new submission is inserted with all its questions in one call, and only
                        // then attached, so a save that throws before is made again as new.
                        await _form.InsertSubmissionAsync(submission);
                        _adapter.Collection.Submission = submission;
                    }
                    else if (!submission.Complete)
                    {
                        // This branch is reached only while Complete is false, so a submission can
                        // be saved repeatedly, and completed by passing true.
                        submission.UpdatedBy = Identity.Current.Token.UserID;
                        submission.UpdatedDate = DateTime.Now;
                        submission.Complete = complete;

                        if (submission.Complete && _currentLocation != null)
                        {
                            submission.CompletedLatitude = (decimal)_currentLocation.Latitude;
                            submission.CompletedLongitude = (decimal)_currentLocation.Longitude;
                        }

                        // Rebuilding from the current items makes the saved set match them
                        // exactly, with no entries kept from an earlier save.
                        submission.Questions.Clear();

                        foreach (var formItem in _adapter.Collection.GetItems())
                        {
                            if (formItem is GroupTable)
                            {
                                var gt = formItem as GroupTable;

                                // For each row, create a submission question
                                var rid = 0;

                                foreach (var row in gt.Rows)
                                {
                                    foreach (var input in row.Items)
                                    {
                                        var submissionQuestion = new SubmissionQuestionModel();
                                        submissionQuestion.QuestionID = input.ID;
                                        submissionQuestion.GroupID = gt.ID;
                                        submissionQuestion.Row = rid;
                                        submissionQuestion.Value = input.GetValue();
                                        submissionQuestion.OptionStates = input.GetDirtyOptions().Select(o => new OptionStateModel { Row = rid, Option = o.Key, Value = o.Value }).ToList();
                                        submission.Questions.Add(submissionQuestion);

                                        Logger.Debug($"{input.GetTitle()} {input.ID} {rid} {submissionQuestion.Value}");
                                        Logger.Debug("OPTIONS");
                                        submissionQuestion.OptionStates.ForEach(f => Logger.Debug(f.Option + " : " + f.Value));
                                        Logger.Debug("");
                                    }

                                    ++rid;
                                }
                            }
                            else if (formItem is GridItem)
                            {
                                var grid = formItem as GridItem;

                                foreach (var item in grid.Items)
                                {
                                    var submissionQuestion = new SubmissionQuestionModel();
                                    submissionQuestion.QuestionID = item.ID;
                                    submissionQuestion.Value = item.GetValue();
                                    submissionQuestion.OptionStates = item.GetDirtyOptions().Select(o => new OptionStateModel { Option = o.Key, Value = o.Value }).ToList();
                                    submission.Questions.Add(submissionQuestion);
                                }
                            }
                            else if (formItem is GroupItem)
                            {
                                // Not actual questions
                            }
                            else if (formItem is Input)
                            {
                                var input = formItem as Input;

                                Logger.Debug($"{input.GetTitle()} {input.ID} {input.GetValue()}");

                                var submissionInput = new SubmissionQuestionModel();
                                submissionInput.QuestionID = input.ID;
                                submissionInput.Value = input.GetValue();
                                submissionInput.OptionStates = input.GetDirtyOptions().Select(o => new OptionStateModel { Option = o.Key, Value = o.Value }).ToList();
                                submission.Questions.Add(submissionInput);
                            }
                        }

                        // Writes both the submission fields and the rebuilt question list.
                        await _form.UpdateSubmissionAndQuestionsAsync(submission);
                    }
                    else
                    {
                        // Reopening clears Complete and zeroes the completed coordinates, but
                        // keeps the questions as stored.
                        submission.Complete = false;
                        submission.CompletedLatitude = 0;
                        submission.CompletedLongitude = 0;

                        await _form.UpdateSubmissionAsync(submission);

                        // Recreate rebuilds the activity, so the form loads again in its reopened
                        // state. The return skips the result and the success panel.
                        this.Recreate();

                        return;
                    }

                    // Started is DateTime.ToBinary, which the receiver can turn back with
                    // DateTime.FromBinary.
                    var intent = new Intent();
                    intent.PutExtra("FormID", _formID);
                    intent.PutExtra("SID", _adapter.Collection.Submission.SubmissionID.ToString());
                    intent.PutExtra("Started", _opened.ToBinary());

                    SetResult(Result.Ok, intent);

                    Success(complete);
                }
            }
            catch (Exception ex)
            {
                await Log.ErrorAsync("Saving form", ex);
            }

            _savingLayout.Visibility = ViewStates.Gone;
        }

        private void Success(bool complete)
        {
            ShowSuccessDialog(complete);
        }

        /// <summary>
        /// A save that does not complete finishes the screen at once with the result already set. A
        /// completing save shows the completion panel instead.
        /// </summary>
        private void ShowSuccessDialog(bool complete)
        {
            if (!complete)
            {
                Finish();
                return;
            }

            FindViewById(Resource.Id.FormMessage).Visibility = complete ? ViewStates.Visible : ViewStates.Gone;

            if (!string.IsNullOrWhiteSpace(_completeMessageOverride))
            {
                FindViewById<TextView>(Resource.Id.FormUploadHeader).Text = _completeMessageOverride;
            }

            // Starts the sync image's drawable as an animation. This relies on that drawable
            // implementing IAnimatable.
            var animatedDrawable = (IAnimatable)FindViewById<ImageView>(Resource.Id.FormSyncImage).Drawable;
            animatedDrawable.Start();

            FindViewById(Resource.Id.FormSuccess).Visibility = ViewStates.Visible;
            // The sync button shows only when sending to the back office is allowed.
            FindViewById(Resource.Id.FormSyncBtn).Visibility = _allowSendToBackOffice ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Results from activities started by form inputs are handed to the adapter. Errors are
        /// logged rather than thrown, since the method is async void.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                _adapter.OnActivityResult(requestCode, resultCode, data);
            }
            catch (Exception ex)
            {
                await Log.ErrorAsync("Failed to process activity result", ex);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Location updates stop when the screen pauses; OnResume asks for them again.
            if (_locationManager != null)
            {
                _locationManager.RemoveUpdates(this);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Holders release what they still hold, such as a map field's location updates.
            _adapter.Removed();
        }

        /// <summary>
        /// Acts only on request code 3. A grant starts GPS updates and takes the last GPS fix. A
        /// refusal closes the screen.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == 3)
            {
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    _locationManager = (LocationManager)GetSystemService(Context.LocationService);
                    _locationManager.RequestLocationUpdates(LocationManager.GpsProvider, 2000, 1, this);

                    _currentLocation = _locationManager.GetLastKnownLocation(LocationManager.GpsProvider);
                }
                else
                {
                    Finish();
                }
            }
        }

        /// <summary>
        /// Each update replaces the stored fix, and the latest one is used at the next save.
        /// </summary>
        public void OnLocationChanged(Location location)
        {
            _currentLocation = location;
        }

        /// <summary>
        /// Provider and status changes are ignored, and the last stored fix is kept.
        /// </summary>
        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
        }

        #endregion
    }
}
