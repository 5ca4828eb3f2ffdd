using Android.OS;
using AndroidX.AppCompat.Widget;

namespace Forms.Mobile.Droid.Activities
{
    /// <summary>
    /// Base of the screens with a toolbar. Subclasses set their layout before base.OnCreate, so the
    /// toolbar is looked up in it here and made the support action bar.
    /// </summary>
    public class BaseActivity : SecurityActivity
    {
        public Toolbar Toolbar { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(Toolbar);
        }

        public void SetToolbarTitle(string title)
        {
            Toolbar.Title = title;
        }

        public void SetToolbarDescription(string description)
        {
            Toolbar.Subtitle = description;
        }
    }
}
