using Android.OS;
using Forms.Data;
using Forms.Data.Services;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(Forms.Mobile.Droid.SystemInformation))]

namespace Forms.Mobile.Droid
{
    public class SystemInformation : ISystemInformation
    {
        public string VersionNumber => AppInfo.BuildString;

        /// <summary>
        /// Null while no token is set, as before a company is found; Username is empty after logout.
        /// </summary>
        public string CurrentUser => Identity.Current.Token?.Username;

        public string DeviceName
        {
            get { return Build.Model; }
        }
    }
}
