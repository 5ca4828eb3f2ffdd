/*
 * Sync screen that shows a spinning logo GIF, pushes local changes and pulls server data, then
 * closes itself. It turns off the base class's resume check and runs its own: renew or log out
 * first, then sync only if the token is now valid. With no network access, the sync button returns
 * with a toast. A failed sync is logged, and the button is shown again so the user can retry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Xamarin.Essentials;
using Xamarin.Forms;
using Forms.Data;
using Forms.Data.Services;

namespace Forms.Mobile.Droid.Activities
{
    [Android.App.Activity(Label = "Sync", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public class SyncActivity : SecurityActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Turned off so the base OnResume does not authenticate as well; the OnResume below
            // does it instead.
            TryAuthenticate = false;
            SetContentView(Resource.Layout.sync_layout);

            FindViewById(Resource.Id.syncButton).Click += (s, e) => Sync();

            var gifImageView = FindViewById<Felipecsl.GifImageViewLibrary.GifImageView>(Resource.Id.gifImageView);

            // The raw GIF is read in 1 KB chunks, and Take(readBytes) keeps only the bytes
            // actually read. A 2,500-byte file gives chunks of 1024, 1024 and 452.
            var gifFile = Resources.OpenRawResource(Resource.Drawable.spin_logo);
            var gifData = new List<byte>();
            var buffer = new byte[1024];
            int readBytes = 0;
            while ((readBytes = gifFile.Read(buffer, 0, buffer.Length)) > 0)
            {
                gifData.AddRange(buffer.Take(readBytes));
            }
            gifFile.Dispose();
            gifImageView.SetBytes(gifData.ToArray());
            gifImageView.StartAnimation();
        }

        protected override async void OnResume()
        {
            base.OnResume();

            if (!IsValidatedUser)
                await AuthenticateOrLogoutAsync();

            // This is checked again because AuthenticateOrLogoutAsync may have renewed the token
            // or started the login screen.
            if (IsValidatedUser)
                Sync();

        }

        void Validate()
        {
            var token = Token.Get(this);

            if (!token.IsValid)
            {
                token.Logout(this);
                var intent = new Android.Content.Intent(this, typeof(LoginActivity));
                intent.SetFlags(Android.Content.ActivityFlags.NewTask | Android.Content.ActivityFlags.ClearTop);
                StartActivity(intent);
                Finish();
            }
        }

        void Sync()
        {
            // The button stays hidden while a sync runs, so a second tap cannot start another
            // sync.
            FindViewById(Resource.Id.syncButton).Visibility = Android.Views.ViewStates.Gone;

            // An unknown network state is treated the same as no network.
            if (Connectivity.NetworkAccess == NetworkAccess.None || Connectivity.NetworkAccess == NetworkAccess.Unknown)
            {
                FindViewById(Resource.Id.syncButton).Visibility = Android.Views.ViewStates.Visible;
                Toast.MakeText(this, $"No internet connection.", ToastLength.Short).Show();
                return;
            }


            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    var service = new Forms.Data.Services.ServiceManager();

                    await service.Sync.PushPullAsync();

                    // The screen closes only after a successful push and pull.
                    Finish();
                }
                catch (Exception ex)
                {
                    await Log.ErrorAsync("Failed to Sync", ex);

                    // The catch runs on a pool thread, so the button change is posted to the main
                    // thread.
                    Device.BeginInvokeOnMainThread(() => FindViewById(Resource.Id.syncButton).Visibility = Android.Views.ViewStates.Visible);
                }
            });
        }
    }
}
