using Xamarin.Forms;

namespace Forms.Data
{
    /// <summary>
    /// Gives the whole process one Database, opened lazily on first access.
    /// </summary>
    public class DatabaseManager
    {
        private static Database database;
        private static readonly object databaseLock = new object();

        public static Database Database
        {
            get
            {
                // Two first calls at once (two errors logged in the background) would each open
                // and migrate the file, and one of them would fail.
                lock (databaseLock)
                {
                    if (database == null)
                    {
                        // The same file name CopyToPublic uses for its public copy.
                        database = new Database(DependencyService.Get<IFileHelper>().GetLocalFilePath("FormsSQLite.db3"));
                    }
                    return database;
                }
            }
        }
    }
}
