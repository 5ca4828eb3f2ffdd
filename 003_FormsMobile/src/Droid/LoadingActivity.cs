/*
 * Shows an animated loading screen after sign-in, asks for location, camera and storage
 * permissions, then syncs data before opening MainActivity. OnCreate plays the GIF and checks
 * permissions. Each OnResume authenticates if needed and, once the user is validated and
 * permissions are settled, calls CheckForUpdates. That runs Load on a worker thread, which opens
 * MainActivity at once when offline; otherwise it registers the device's Firebase token and pushes
 * and pulls data, with up to three attempts. _loading stops a second load from starting while one
 * runs, and failures end in dialogs offering retry, logout or close.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Forms.Data;
using Forms.Data.Services;
using Forms.Mobile.Droid.Activities;
using Firebase.Iid;
using Forms.Common.User;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using AndroidX.Lifecycle;
using Xamarin.Essentials;

namespace Forms.Mobile.Droid
{
    [Activity(Label = "Loading", Theme = "@style/appThemeFullscreen", ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorPortrait)]
    public class LoadingActivity : SecurityActivity
    {
        /// <summary>
        /// Created in OnCreate; Load uses its Sync for progress events and for the push-pull.
        /// </summary>
        private ServiceManager _serviceManager;
        /// <summary>
        /// False until the permissions are found already held, or Android returns the result of the
        /// request; OnResume will not load before then.
        /// </summary>
        private bool _permissionsGranted;
        /// <summary>
        /// Set when a load starts and cleared once Load's attempts finish.
        /// </summary>
        private bool _loading;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            TryAuthenticate = false;

            SetContentView(Resource.Layout.activity_loading);

            _serviceManager = new ServiceManager();

            // The GIF is read from a raw resource into memory because the GifImageView is given a
            // byte array.
            var gifImageView = FindViewById<Felipecsl.GifImageViewLibrary.GifImageView>(Resource.Id.gif);

            Stream stream = Resources.OpenRawResource(Resource.Drawable.loading);

            // Reads in 1024-byte chunks, and Take(readBytes) keeps only the bytes actually filled.
            // For example, a 2500-byte file gives chunks of 1024, 1024 and 452.
            var bytes = new List<byte>();

            var buffer = new byte[1024];
            int readBytes;
            while ((readBytes = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                bytes.AddRange(buffer.Take(readBytes));
            }
            stream.Dispose();

            gifImageView.SetBytes(bytes.ToArray());
            gifImageView.StartAnimation();

            // If anything is missing, this also shows the system request, and loading waits for
            // its result.
            _permissionsGranted = CheckPermissions();
        }

        protected override async void OnResume()
        {
            base.OnResume();

            // Awaited so that the check below sees the outcome of authentication.
            if (!IsValidatedUser)
            {
                await AuthenticateOrLogoutAsync();
            }

            // Syncing starts only for a validated user who has passed the permission step, and
            // not again while a load started on an earlier resume is still running.
            if (IsValidatedUser && _permissionsGranted && !_loading)
            {
                _loading = true;
                CheckForUpdates();
            }
        }

        /// <summary>
        /// Runs Load on a worker thread. An UnauthorizedException or any other failure thrown from
        /// it becomes a dialog posted to the main thread.
        /// </summary>
        private void CheckForUpdates()
        {
            Task.Run(async () =>
                {
                    try
                    {
                        Load();
                    }
                    catch (UnauthorizedException ex)
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this).SetMessage("Failed to login.");
                            builder.SetTitle("Forms");
                            // Closing signs the user out, reopens LoginActivity in a fresh task
                            // and finishes every activity in this task, so none is left
                            // underneath.
                            builder.SetNegativeButton("Close", (s, ar) =>
                            {
                                (Identity.Current.Token as Token).Logout(this);

                                Intent intent = new Intent(this, typeof(LoginActivity));
                                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                                StartActivity(intent);

                                FinishAffinity();
                            });
                            // Not cancellable, so the dialog can only be left through one of its
                            // buttons.
                            builder.SetCancelable(false);
                            builder.Show();
                        });
                    }
                    catch (Exception ex)
                    {
                        await Log.ErrorAsync("Checking for updates", ex);

                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                            {
                                var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this).SetMessage("Failed to load. Please try again.");
                                builder.SetTitle("Forms");
                                // OK starts the whole check again; Close finishes every activity
                                // in the task.
                                builder.SetPositiveButton("OK", (s, or) =>
                                {
                                    CheckForUpdates();
                                });
                                builder.SetNegativeButton("Close", (s, ar) =>
                                {
                                    FinishAffinity();
                                });
                                builder.SetCancelable(false);
                                builder.Show();
                            });
                        });
                    }
                });
        }

        /// <summary>
        /// Opens MainActivity in a fresh task and finishes this activity, so Back cannot return to
        /// the loading screen.
        /// </summary>
        private void StartMain()
        {
            Android.Content.Intent intent = new Android.Content.Intent(Application.Context, typeof(MainActivity));
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            StartActivity(intent);
            Finish();
        }

        private void Load()
        {
            // Without known network access, the sync is skipped and MainActivity opens straight
            // away.
            if(Connectivity.NetworkAccess == NetworkAccess.Unknown || Connectivity.NetworkAccess == NetworkAccess.None)
            {
                StartMain();
                return;
            }

            // Sync progress drives the progress bar, with the value cast to int, so 42.7 shows as
            // 42.
            _serviceManager.Sync.Progress += (s, e) =>
            {
                FindViewById<ProgressBar>(Resource.Id.progress).Progress = (int)e.Progress;
            };

            // Set here too, as Retry starts a load without a resume.
            _loading = true;
            Task.Run(async () =>
                {
                    // Each attempt repeats the whole sequence: token, device registration, then
                    // push-pull.
                    int maxAttempts = 3;
                    int attempt = 0;

                    while (attempt < maxAttempts)
                    {
                        try
                        {
                            // The Firebase instance ID token identifies this device. It is kept as
                            // DeviceID and sent with the OS version, model and app version name.
                            var result = await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>();

                            Forms.Data.Services.Identity.Current.DeviceID = result.Token;

                            await AuthenticationManager.DeviceInfo(new DeviceModel()
                            {
                                Token = result.Token,
                                OS = DeviceInfo.VersionString,
                                Model = DeviceInfo.Model,
                                AppVersion = ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionName
                            });

                            // MainActivity opens only after a complete push-pull.
                            await _serviceManager.Sync.PushPullAsync();

                            StartMain();

                            break;
                        }
                        catch (UnauthorizedException ex)
                        {
                            // A refused session does not count as an attempt: it goes through
                            // authentication or logout and ends the loop, so no retry dialog
                            // follows.
                            await AuthenticateOrLogoutAsync();
                            break;
                        }
                        catch (Exception ex)
                        {
                            // Any other failure is logged and counts as an attempt. Three failures
                            // leave attempt at 3 and show the dialog below, while two failures
                            // then a success leave it at 2 and show nothing.
                            await Log.ErrorAsync("Failed to sync data.", ex);
                            attempt++;
                        }
                    }

                    // Cleared before the dialog, so a later resume may start a new load.
                    _loading = false;

                    if (attempt == maxAttempts)
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            var builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this).SetMessage("Failed to load. Please try again.");
                            builder.SetTitle("Forms");
                            builder.SetPositiveButton("Retry", (s, ar) =>
                            {
                                Load();
                            });
                            // Logout runs the same authentication-or-logout path used for an
                            // unauthorized response.
                            builder.SetNegativeButton("Logout", async (s, ar) =>
                            {
                                await AuthenticateOrLogoutAsync();
                            });
                            builder.SetCancelable(false);
                            builder.Show();
                        });
                    }
                });
        }

        /// <summary>
        /// Returns true only when all five permissions are already held. If any one is denied, it
        /// requests all five at once with request code 2 and returns false.
        /// </summary>
        private bool CheckPermissions()
        {
            if(AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Denied
                || AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) == Android.Content.PM.Permission.Denied
                || AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Denied
                || AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Denied
                || AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Denied)
            {
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, new[] {
                    Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.Camera, Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage}, 2);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Once Android returns from the permission request, the flag lets the next OnResume start
        /// loading.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            _permissionsGranted = true;
        }
    }
}
