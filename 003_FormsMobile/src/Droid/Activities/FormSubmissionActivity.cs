using Android.App;
using Android.OS;

namespace Forms.Mobile.Droid.Activities
{
    /// <summary>
    /// Hosts the submissions list of a form opened from the menu; the intent's extras become the
    /// fragment's arguments.
    /// </summary>
    [Activity(Label = "Submissions", Theme = "@style/AppTheme")]
    public class FormSubmissionActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.workflow_layout);
            base.OnCreate(savedInstanceState);

            SetToolbarTitle(Intent.GetStringExtra("Title"));
            SetToolbarDescription(Intent.GetStringExtra("Description"));

            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            Toolbar.NavigationClick += (s, e) => Finish();

            SupportFragmentManager.BeginTransaction().Add(Resource.Id.container, new FormSubmissionFragment { Arguments = Intent.Extras }).Commit();
        }
    }
}
