/*
 * Stores SettingModel rows keyed by a string setting ID through a shared SQLite connection.
 * Settings holds the known key strings to pass to Get.
 */
using Forms.Data.Entities.Models;
using SQLite;
using System.Threading.Tasks;

namespace Forms.Data.Entities
{
    public class SettingsData
    {
        private readonly SQLiteAsyncConnection _database;

        public SettingsData(SQLiteAsyncConnection database)
        {
            _database = database;
        }

        public async Task InsertOrReplaceAsync(SettingModel item)
        {
            await _database.InsertOrReplaceAsync(item);
        }

        public async Task<SettingModel> Get(string settingID)
        {
            // Returns null when no row has this key, for example Get(Settings.DeleteJobsAfterDays)
            // before that setting is saved.
            return await _database.FindAsync<SettingModel>(settingID);
        }

        public async Task DeleteAll()
        {
            await _database.ExecuteAsync("DELETE FROM SettingModel");
        }
    }

    public class Settings
    {
        public static readonly string Application = "application",
                                    ApplicationDescription = "applicationDescription",
                                    DeleteJobsAfterDays = "deleteJobsAfterDays";
    }
}
