/*
 * NavigationItemModel is a sqlite-net row keyed by ID, and its Properties map and OpenSubmissions
 * count are unmapped. NavigationItemPropertyModel holds one key–value pair per row.
 */
using System.Collections.Generic;
using SQLite;

namespace Forms.Common.Navigation
{
    public class NavigationItemModel
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int GroupID { get; set; }
        public string Group { get; set; }
        /// <summary>
        /// Nullable, so an item without a parent holds null rather than 0, and TemplateID follows
        /// the same rule.
        /// </summary>
        public int? ParentID { get; set; }
        public string IconCode { get; set; }
        public string IconColor { get; set; }   
        public string Title { get; set; }
        public string Description { get; set; }
        public int Order { get; set; }
        public int? TemplateID { get; set; }       
        [Ignore]
        public Dictionary<string, string> Properties { get; set; }
        [Ignore]
        public int OpenSubmissions { get; set; }
    }

    public class NavigationItemPropertyModel
    {
        public int NavigationItemID { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
