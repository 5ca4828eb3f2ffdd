/*
 * Lists the active forms fetched from the service and opens the chosen one in LiveFormActivity.
 * The activity reloads the list on each resume through LiveFormsAdapter.LoadAsync, which replaces
 * the whole list and refreshes the view. Each FormViewHolder keeps the form last bound to it. When
 * tapped, it passes that form to a callback, which the adapter turns into an ItemSelected event.
 * The activity handles the event by starting LiveFormActivity with FormID and Title extras.
 */
using System;
using System.Threading.Tasks;
using AndroidX.RecyclerView.Widget;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Forms.Common.Forms;
using Forms.Mobile.Droid.Activities;
using Forms.Mobile.Droid.Extensions;
using Xamarin.Forms.Platform.Android;

namespace Forms.Mobile.Droid
{
    [Activity(Label = "Live Forms Activity", Theme = "@style/AppTheme")]
    public class LiveFormsActivity : BaseActivity
    {
        private RecyclerView _forms;

        private LiveFormsAdapter _formsAdapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.live_forms_activity);

            base.OnCreate(savedInstanceState);

            SetToolbarTitle("Live view");
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            Toolbar.NavigationClick += (s, e) => Finish();


            _forms = FindViewById<RecyclerView>(Resource.Id.rcForms);
            _forms.SetLayoutManager(new LinearLayoutManager(this));

            _formsAdapter = new LiveFormsAdapter();

            _formsAdapter.ItemSelected += (s, e) =>
            {
                var intent = new Intent(this, typeof(LiveFormActivity));
                // These extra keys must match the ones LiveFormActivity reads in OnCreate.
                intent.PutExtra("FormID", e.Form.FormID);
                intent.PutExtra("Title", e.Form.Title);

                StartActivity(intent);
            };

            _forms.SetAdapter(_formsAdapter);
        }

        protected override async void OnResume()
        {
            base.OnResume();

            // Reloads on every resume so the list stays current after returning. A failed load,
            // such as offline, is logged and the list keeps what it showed.
            try
            {
                await _formsAdapter.LoadAsync();
            }
            catch (Exception ex)
            {
                await Forms.Data.Log.ErrorAsync("Failed to load live forms", ex);
            }
        }
    }

    public class LiveFormSelectedArgs : EventArgs
    {
        public FormOverviewModel Form { get; set; }
    }

    public class LiveFormsAdapter : RecyclerView.Adapter
    {
        public event EventHandler<LiveFormSelectedArgs> ItemSelected;

        private System.Collections.Generic.List<FormOverviewModel> _activeForms;

        /// <summary>
        /// Zero before the first load, since the list starts empty.
        /// </summary>
        public override int ItemCount => _activeForms.Count;

        public LiveFormsAdapter()
        {
            _activeForms = new System.Collections.Generic.List<FormOverviewModel>();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var form = _activeForms[position];

            var formHolder = holder as FormViewHolder;
            formHolder.Form = form;
            formHolder.Title.Text = form.Title;
            formHolder.Published.Text = form.Published ? "Yes" : "No";
            formHolder.Scheduled.Text = form.Scheduled ? "Yes" : "No";

            // An empty Colour falls back to the app's colorPrimary. Otherwise it is read as a hex
            // string, for example "#2196F3", through Xamarin.Forms Color and then converted to an
            // Android colour.
            formHolder.ColourView.SetBackgroundColor(string.IsNullOrEmpty(form.Colour) ? new Color(ContextCompat.GetColor(holder.ItemView.Context, Resource.Color.colorPrimary)) : Xamarin.Forms.Color.FromHex(form.Colour).ToAndroid());
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.live_form_item_holder, parent, false);

            // The callback raises ItemSelected only when there is a subscriber, passing the
            // holder's current Form.
            var formViewHolder = new FormViewHolder(view, (form) =>
            {
                ItemSelected?.Invoke(this, new LiveFormSelectedArgs { Form = form });
            });

            return formViewHolder;
        }

        public async Task LoadAsync()
        {
            var sm = new global::Forms.Data.Services.ServiceManager();

            // The list is swapped for a new one rather than merged, and a new ServiceManager is
            // made for each load.
            _activeForms = await sm.Forms.Active();

            NotifyDataSetChanged();
        }
    }

    public class FormViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Set on each bind, so a recycled holder reports the form it shows now, not the one it was
        /// created for.
        /// </summary>
        public FormOverviewModel Form { get; set; }

        public TextView Title { get; set; }

        public View ColourView { get; set; }

        public TextView Published { get; set; }

        public TextView Scheduled { get; set; }

        public FormViewHolder(View itemView, Action<FormOverviewModel> clicked) : base(itemView)
        {
            Title = itemView.FindViewById<TextView>(Resource.Id.tvLiveFormTitle);
            Published = itemView.FindViewById<TextView>(Resource.Id.tvLiveFormPublished);
            Scheduled = itemView.FindViewById<TextView>(Resource.Id.tvLiveFormScheduled);
            // The background colour goes on the view with the root ID.
            ColourView = itemView.FindViewById(Resource.Id.root);
            itemView.Click += (s, e) => clicked(Form);
        }
    }
}
