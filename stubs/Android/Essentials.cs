// Stand-in for the platform part of Xamarin.Essentials: only the members that the app calls.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString { get; set; } = "1.0";
    }
}
