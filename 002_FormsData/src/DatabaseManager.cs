using Xamarin.Forms;

namespace Forms.Data
{
    public class DatabaseManager
    {
        private static Database database;

        public static Database Database
        {
            get
            {
                if (database == null)
                {
                    database = new Database(DependencyService.Get<IFileHelper>().GetLocalFilePath("FormsSQLite.db3"));
                }
                return database;
            }
        }
    }
}
