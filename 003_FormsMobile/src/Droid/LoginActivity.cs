/*
 * Launcher activity that signs a user in over two steps. First the user names a company, whose
 * details are fetched and saved in a new Token; then the user enters credentials that update that
 * token. On start it registers global error logging and Firebase, wires up the views and calls
 * ValidateToken, which resumes a stored token by refreshing the company and trying its refresh
 * token. Two layouts slide sideways between the company screen and the login screen, sharing state
 * through Identity.Current.Token. Success on either path opens LoadingActivity and finishes this
 * one.
 */
using Android;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Firebase;
using Forms.Data;
using Forms.Data.Services;
using Forms.Mobile.Droid.Activities;
using Forms.Common.Core;
using Forms.Common.User;
using Forms.Mobile.Common;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Forms.Mobile.Droid
{
    [Activity(Label = "Formulate", MainLauncher = true, Icon = "@drawable/logo", Theme = "@style/appThemeFullscreen", ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public class LoginActivity : SecurityActivity
    {
        #region UI Elements
        /// <summary>
        /// The typed company text, sent as is by FindCompany.
        /// </summary>
        private EditText _company;
        private TextView _companyError;
        private TextView _loginError;
        /// <summary>
        /// Progress indicator, shown and hidden through the main-thread helpers below.
        /// </summary>
        private View _progress;
        /// <summary>
        /// Link to switch company, visible only once a company is known.
        /// </summary>
        private TextView _changeCompany;
        #endregion

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            TryAuthenticate = false;

            // Xamarin.Forms is initialised here, before Device.BeginInvokeOnMainThread is used by
            // the helpers below.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // Unhandled exceptions and unobserved task exceptions are logged as Fatal; the
            // handlers do nothing else.
            AppDomain.CurrentDomain.UnhandledException += async (s, e) => { await Log.ErrorAsync("Fatal", e.ExceptionObject as Exception); };
            TaskScheduler.UnobservedTaskException += async (s, e) => { await Log.ErrorAsync("Fatal", e.Exception); };

            // Firebase is set up in this launcher activity, ahead of later Firebase calls such as
            // the instance ID request during loading.
            FirebaseApp.InitializeApp(this);

            SetContentView(Resource.Layout.activity_login);

            // All three views stay hidden until SetupInitialLoginLayout or ShowLogin decides which
            // screen to show.
            FindViewById(Resource.Id.company_layout).Visibility = ViewStates.Gone;
            FindViewById(Resource.Id.login_layout).Visibility = ViewStates.Gone;
            FindViewById(Resource.Id.company_name).Visibility = ViewStates.Gone;

            _company = FindViewById<EditText>(Resource.Id.company);

            // Pressing the keyboard's action key in the company field looks up the company, just
            // like the accept button.
            _company.EditorAction += (s, e) =>
            {
                FindCompany();
            };

            // The hint is removed while the field has focus and restored when focus leaves.
            _company.FocusChange += (s, e) =>
            {
                _company.Hint = e.HasFocus ? "" : Resources.GetString(Resource.String.Hint_Company);
            };

            _companyError = FindViewById<TextView>(Resource.Id.company_error);

            _loginError = FindViewById<TextView>(Resource.Id.login_error);

            _progress = FindViewById(Resource.Id.progress);

            FindViewById<TextView>(Resource.Id.version).Text = ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionName;

            _changeCompany = FindViewById<TextView>(Resource.Id.change_company);
            _changeCompany.Visibility = ViewStates.Gone;
            _changeCompany.Click += (s, e) => { ClearCompany(); };

            FindViewById<Button>(Resource.Id.login).Click += async (s, e) =>
            {
                var username = FindViewById<EditText>(Resource.Id.username).Text;
                var password = FindViewById<EditText>(Resource.Id.password).Text;

                await Login(username, password);
            };

            FindViewById<Button>(Resource.Id.login_accept).Click += async (s, e) =>
            {
                FindCompany();
            };

            // Runs last, after every view and handler is ready, since it may lay out the screens
            // or leave this activity.
            await ValidateToken();
        }

        #region Login Layout
        /// <summary>
        /// Sets up the initial login layout based on token.Company
        /// </summary>
        public void SetupInitialLoginLayout()
        {
            // The company step is shown when there is no token or its company has no endpoint.
            var viewCompany = Identity.Current.Token == null || string.IsNullOrWhiteSpace(Identity.Current.Token?.Company?.Endpoint);

            var companyLayout = FindViewById(Resource.Id.company_layout);
            // Screens sit one display width away. On a 1080-pixel-wide screen with a known
            // company, the company layout is at -1080 and the login at 0; without one, the company
            // layout is at 0 and the login at +1080.
            companyLayout.TranslationX = (!viewCompany) ? (Resources.DisplayMetrics.WidthPixels * -1) : 0;

            var loginLayout = FindViewById(Resource.Id.login_layout);
            loginLayout.TranslationX = (viewCompany) ? Resources.DisplayMetrics.WidthPixels : 0;

            var companyName = FindViewById<TextView>(Resource.Id.company_name);
            companyName.Text = (!viewCompany) ? Identity.Current.Token.Company.Name : "";
            companyName.Visibility = (viewCompany) ? ViewStates.Gone : ViewStates.Visible;

            // Both layouts are made visible, and translation alone decides which one is on screen.
            loginLayout.Visibility = ViewStates.Visible;
            companyLayout.Visibility = ViewStates.Visible;

            _changeCompany.Visibility = (viewCompany) ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Shows the progress bar
        /// </summary>
        private void ShowProgress()
        {
            // Posted to the main thread because FindCompany calls these helpers from a worker
            // thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => _progress.Visibility = ViewStates.Visible);
        }

        /// <summary>
        /// Shows the company error
        /// </summary>
        private void ShowCompanyError()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => _companyError.Visibility = ViewStates.Visible);
        }

        /// <summary>
        /// Hides the progress bar
        /// </summary>
        private void HideProgress()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => _progress.Visibility = ViewStates.Gone);
        }

        /// <summary>
        /// Hides the company error
        /// </summary>
        private void HideCompanyError()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => _companyError.Visibility = ViewStates.Gone);
        }

        /// <summary>
        /// Shows the login error
        /// </summary>
        private void ShowLoginError()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => _loginError.Visibility = ViewStates.Visible);
        }

        /// <summary>
        /// Hides the login error
        /// </summary>
        private void HideLoginError()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => _loginError.Visibility = ViewStates.Gone);
        }

        /// <summary>
        /// Find the company based on user input
        /// </summary>
        private void FindCompany()
        {
            HideCompanyError();

            Task.Run(async () =>
                {
                    ShowProgress();

                    try
                    {
                        var details = await AuthenticationManager.GetCompanyDetails(_company.Text);

                        // A new Token holding only the company replaces any previous one, both in
                        // storage and in Identity.Current; Login later updates this token with the
                        // session.
                        var token = new Token();
                        token.Company = details;
                        token.Save(this);

                        Identity.Current.Token = token;

                        ShowLogin();
                    }
                    catch(Exception ex)
                    {
                        // Any exception from the lookup or the save ends here, showing the company
                        // error.
                        await Log.ErrorAsync("Failed to find company", ex);

                        ShowCompanyError();
                    }

                    // Reached after either outcome, so the progress bar is hidden.
                    HideProgress();
                });
        }
        #endregion

        /// <summary>
        /// Clears saved company data and brings up the company layouts
        /// </summary>
        private void ClearCompany()
        {
            // Asks for confirmation first. Only the positive button clears anything, and the
            // dialog can be dismissed.
            new AndroidX.AppCompat.App.AlertDialog.Builder(this).SetTitle(Strings.ChangeCompany_Title).SetMessage(Strings.ChangeCompany_Message).SetCancelable(true).SetPositiveButton(Strings.ChangeCompany_Positive, async (s, e) =>
            {
                try
                {
                    // Remove all database data
                    DatabaseManager.Database.Clear();

                    // Remove Token data
                    if (Identity.Current.Token != null)
                    {
                        (Identity.Current.Token as Token).ClearCompany(this);
                    }

                    // With the token gone, SetupInitialLoginLayout finds no company and puts the
                    // company screen back in view at once.
                    Identity.Current.Token = null;

                    SetupInitialLoginLayout();
                }
                catch (Exception ex) 
                {
                    await Log.ErrorAsync("Failed to clear Company", ex);
                }
            }).Show();
        }

        /// <summary>
        /// Animate to show the login layout
        /// </summary>
        public void ShowLogin()
        {
            // Uses the main thread because FindCompany calls it from a worker.
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                // Over 300 ms, the company layout moves one screen width left and the login layout
                // returns to 0. These are the same end positions SetupInitialLoginLayout uses when
                // a company is known.
                ObjectAnimator companyAnimator = ObjectAnimator.OfFloat(FindViewById(Resource.Id.company_layout), "translationX", Resources.DisplayMetrics.WidthPixels * -1);
                companyAnimator.SetDuration(300);
                companyAnimator.Start();
                
                ObjectAnimator loginAnimator = ObjectAnimator.OfFloat(FindViewById(Resource.Id.login_layout), "translationX", 0);
                loginAnimator.SetDuration(300);
                loginAnimator.Start();

                // Needs Identity.Current.Token.Company, which FindCompany sets just before
                // calling.
                FindViewById<TextView>(Resource.Id.company_name).Text = Identity.Current.Token.Company.Name;
                FindViewById(Resource.Id.company_name).Visibility = ViewStates.Visible;

                FindViewById<EditText>(Resource.Id.username).RequestFocus();

                _changeCompany.Visibility = ViewStates.Visible;
            });
        }

        /// <summary>
        /// Only request code 1 with an OK result logs in, using the "user" and "pass" extras; any
        /// other result is ignored.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if(requestCode == 1 && resultCode == Result.Ok)
            {
                await Login(data.GetStringExtra("user"), data.GetStringExtra("pass"));
            }
        }

        #region Authentication
        /// <summary>
        /// Logs in with the token that holds the company. A refused login or a failure shows the
        /// login error; failures are also logged.
        /// </summary>
        private async Task Login(string username, string password)
        {
            HideLoginError();

            try
            {
                ShowProgress();                

                // The returned scope is applied to the token that already holds the company, and a
                // false result from UpdateToken shows the login error instead of going on.
                var scope = await AuthenticationManager.Login(username, password);

                var token = Identity.Current.Token as Token;

                if (token.UpdateToken(scope, this))
                {
                    // Reassigned so Identity.Current holds the updated token before
                    // LoadingActivity starts.
                    Identity.Current.Token = token;

                    AuthenticationSuccessful();
                }
                else
                {
                    ShowLoginError();
                }
            }
            catch(Exception ex)
            {
                ShowLoginError();
                await Log.ErrorAsync("Failed to login", ex);
            }
            finally
            {
                // Runs on every outcome, success, refusal or exception.
                HideProgress();
            }
        }

        /// <summary>
        /// Start loading activity and clear top
        /// </summary>
        private void AuthenticationSuccessful()
        {
            // ClearTop and NewTask, followed by Finish, leave LoadingActivity in a fresh task, so
            // Back does not return to the login screens.
            Intent intent = new Intent(this, typeof(LoadingActivity));
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            StartActivity(intent);

            Finish();
        }

        /// <summary>
        /// Validates against the token stored locally
        /// </summary>
        public async Task ValidateToken()
        {
            try
            {
                // Reads the token saved on the device; with none, or one without a company, the
                // user starts at the company step.
                var token = Token.Get(this);

                if (token == null || token.Company == null)
                {
                    SetupInitialLoginLayout();
                    return;
                }

                Identity.Current.Token = token;

                // Company details are refreshed by ID. If that fails, for example offline, the
                // saved details stay in use and validation continues.
                try
                {
                    var details = await AuthenticationManager.GetCompanyDetails(token.Company.ID);
                    // Incase something changed in the company
                    token.Company = details;
                    token.Save(this);
                }
                catch (Exception ex)
                {
                }

                // True skips the login screens and goes straight to loading. False logs the token
                // out, then lays out the screens from whatever state the logout left.
                var result = await AuthenticateFromRefreshToken();

                if (result)
                {
                    AuthenticationSuccessful();
                    return;
                }
                else
                {
                    token.Logout(this);
                    
                    SetupInitialLoginLayout();
                }
            }
            catch (Exception ex)
            {
                // Any other failure is only logged.
                await Log.ErrorAsync("Failed to validate Token", ex);
            }
        }
        #endregion
    }
}
