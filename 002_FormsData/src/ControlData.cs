/*
 * Keeps one control record in the ControlModel table. Get returns the first stored row, or inserts
 * a new default row when the table is empty, so callers never get null. UpdateControl writes a
 * changed record back.
 */
using Forms.Data.Entities.Models;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Forms.Data
{
    public class ControlData
    {
        private readonly SQLite.SQLiteAsyncConnection _database;

        public ControlData(SQLite.SQLiteAsyncConnection database)
        {
            _database = database;
        }

        public async Task<ControlModel> Get()
        {
            ControlModel model;

            if (await _database.Table<ControlModel>().CountAsync() > 0)
            {
                model = await _database.Table<ControlModel>().FirstAsync();
            }
            else
            {
                model = new ControlModel();

                model.ID = await _database.InsertAsync(model);
            }

            return model;
        }

        public async Task UpdateControl(ControlModel model)
        {
            await _database.UpdateAsync(model);
        }
    }
}
