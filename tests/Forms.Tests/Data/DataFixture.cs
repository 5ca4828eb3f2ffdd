using System;
using System.IO;
using Forms.Data;

namespace Forms.Tests.Data
{
    /// <summary>
    /// A database in a file of its own, with the app's registrations made as the app makes them
    /// at start (Forms.Init finds the [assembly: Dependency] attributes).
    /// </summary>
    public static class DataFixture
    {
        static DataFixture()
        {
            // The app's assembly is loaded when the app calls Forms.Init; here it is loaded first.
            typeof(Forms.Mobile.Droid.FileManager).Assembly.GetTypes();
            Xamarin.Forms.Forms.Init(null, null);
        }

        public static string NewPath()
        {
            var folder = Path.Combine(Path.GetTempPath(), "forms-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, "FormsSQLite.db3");
        }

        public static Database NewDatabase() => new Database(NewPath());
    }
}
