// Stand-in for the device's launcher: starts the app's launcher activity on the stand-in device (stubs/Android) and hands
// it the device input read from standard input, one command a line.
using System.Linq;
using System.Reflection;
using Android.App;

namespace StandIn.Device
{
    public static class Program
    {
        public static int Main()
        {
            var app = Assembly.Load("FormsMobile");
            var launcher = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            return Host.Run(app, launcher);
        }
    }
}
