/*
 * Screen that shows one live form, picked by the FormID extra and titled by the Title extra. It
 * creates a FormAdapter in live mode with no submission and loads it as editable once, on the
 * first resume. It validates the collection when Send is tapped, and it forwards activity results
 * and destruction to the adapter's holders.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Forms.Mobile.Components.FormItems;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Mobile.Droid.Activities;
using Forms.Mobile.Droid.Core;
using System;

namespace Forms.Mobile.Droid
{
    [Activity(Label = "Live Form Activity", Theme = "@style/AppTheme")]
    public class LiveFormActivity : BaseActivity
    {
        private int _formID;

        private FormAdapter _adapter;

        private bool _loaded;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.live_form_activity);

            base.OnCreate(savedInstanceState);

            var rc = FindViewById<RecyclerView>(Resource.Id.rcForm);
            rc.SetLayoutManager(new LinearLayoutManager(this));

            // A missing extra gives form ID 0.
            _formID = Intent.GetIntExtra("FormID", 0);

            SetToolbarTitle(Intent.GetStringExtra("Title"));
            SetToolbarDescription("Live view");

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            Toolbar.NavigationClick += (s, e) => Finish();


            var pr = FindViewById(Resource.Id.pbFromLoad);
            pr.Visibility = ViewStates.Gone;

            var btnSend = FindViewById(Resource.Id.btnSend);
            btnSend.Click += (s, e) =>
            {
                _adapter.Collection.Validate(true);
            };

            // Live mode makes the adapter load through FormItemCollection.LiveForm, so the null
            // submission ID is not used.
            _adapter = new FormAdapter(_formID, null, this, true);

            rc.SetAdapter(_adapter);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Holders release what they still hold, such as a map field's location updates.
            _adapter.Removed();
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            _adapter.OnActivityResult(requestCode, resultCode, data);
        }

        protected override async void OnResume()
        {
            base.OnResume();

            if (!_loaded)
            {
                // The flag is set before the await. A resume during loading, or a return from
                // another activity, therefore does not reload the collection and rebuild the
                // holders.
                _loaded = true;

                await _adapter.LoadAdapterAsync(true);
            }
        }
    }
}
