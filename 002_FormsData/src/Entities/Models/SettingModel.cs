/*
 * Stores application settings as string key and value pairs, one row per key.
 */
using SQLite;

namespace Forms.Data.Entities.Models
{
    public class SettingModel
    {
        [PrimaryKey]
        public string SettingID { get; set; }
        public string Value { get; set; }
    }
}
