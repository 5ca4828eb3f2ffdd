/*
 * Stores one saved job filter per row for a user, with a header, a predicate and a filter string.
 */
using SQLite;
using System;

namespace Forms.Data.Entities.Models
{
    public class JobFilterModel
    {
        /// <summary>
        /// The key is nullable so a new filter can be inserted with it unset and the database
        /// assigns the value.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? JobFilterID { get; set; }
        public int UserID { get; set; }
        public string Header { get; set; }
        public string Predicate { get; set; }
        public string Filter { get; set; }
    }
}
