/*
 * Shows a portrait preferences screen with two actions: home closes the screen, and logout signs
 * out the token, starts the login screen in a cleared new task, and finishes this screen so Back
 * cannot return to the signed-in session.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Forms.Data.Entities;
using Forms.Data.Services;

namespace Forms.Mobile.Droid
{
    [Activity(Label = "Preferences", Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class PreferencesActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.PreferencesLayout);

            FindViewById(Resource.Id.home).Click += (s, e) =>
            {
                Finish();
            };

            FindViewById(Resource.Id.menu_logout).Click += (s, e) =>
            {
                var token = Identity.Current.Token as Token;
                token.Logout(this);

                var intent = new Intent(this, typeof(LoginActivity));
                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(intent);

                Finish();
            };
        }
    }
}
