/*
 * Stores LogModel rows through a shared SQLite connection: insert-or-replace by primary key,
 * lookup by a string log ID, and a delete of the whole table.
 */
using System.Threading.Tasks;
using Forms.Common.Core;
using SQLite;

namespace Forms.Data.Entities
{
    public class LogData
    {
        private readonly SQLiteAsyncConnection _database;

        public LogData(SQLiteAsyncConnection database)
        {
            _database = database;
        }

        public async Task InsertOrReplaceAsync(LogModel item)
        {
            await _database.InsertOrReplaceAsync(item);
        }

        public async Task<LogModel> Get(string logID)
        {
            // FindAsync returns null when no row has this key.
            return await _database.FindAsync<LogModel>(logID);
        }

        public async Task DeleteAll()
        {
            await _database.ExecuteAsync("DELETE FROM LogModel");
        }
    }
}
