using Forms.Common.Collections;
using System.Threading.Tasks;
using SQLite;

namespace Forms.Data.Entities
{
    public class CollectionData
    {

        private readonly SQLiteAsyncConnection _database;

        public CollectionData(SQLiteAsyncConnection database)
        {
            _database = database;
        }

        public async Task InsertOrUpdate(CollectionModel collection)
        {
            // Runs in a transaction that holds the connection's lock, so a collection and its items
            // are committed or rolled back together and no other write joins it. Any failure rolls
            // back the collection and all its items and then rethrows the error; a transaction that
            // another caller has open makes the save fail and is left as it is.
            await _database.RunInTransactionAsync(connection =>
            {
                connection.InsertOrReplace(collection);

                foreach (var i in collection.Items)
                {
                    connection.InsertOrReplace(i);
                }
            });
        }

        public async Task<CollectionModel> GetCollection(int collectionID)
        {
            var res = await _database.Table<CollectionModel>().Where(w => w.ID == collectionID).FirstOrDefaultAsync();

            if (res != null)
            {
                // Only active items are loaded into the collection.
                res.Items = await _database.Table<CollectionItemModel>().Where(w => w.CollectionID == collectionID && w.IsActive).ToListAsync();
            }
            else
            {
                // A missing collection is logged and null is returned to the caller.
                Services.Logger.Log($"Failed to find collection {collectionID}", "");
            }

            return res;
        }

    }

}
