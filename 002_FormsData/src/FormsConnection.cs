/*
 * Subclasses the async SQLite connection and passes its connection string straight to the base.
 */
using SQLite;

namespace Forms.Data
{
    public class FormsConnection : SQLiteAsyncConnection
    {
        public FormsConnection(SQLiteConnectionString connectionString) : base(connectionString)
        {
        }
    }
}
