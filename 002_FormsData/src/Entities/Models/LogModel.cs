/*
 * Stores one log entry with its message, stack trace and extra info.
 */
using SQLite;

namespace Forms.Data.Entities.Models
{
    public class LogModel
    {
        /// <summary>
        /// LogID is not auto-incremented, so whoever inserts a row must supply a unique value.
        /// </summary>
        [PrimaryKey]
        public int LogID { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public string Info { get; set; }
    }
}
