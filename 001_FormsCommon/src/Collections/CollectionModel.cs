/*
 * Two sqlite-net table models. The [Ignore] on Items keeps the list out of the table mapping, and
 * no constructor sets it, so Items stays null until code fills it.
 */
using System.Collections.Generic;
using SQLite;

namespace Forms.Common.Collections
{
    public class CollectionModel
    {
        [PrimaryKey]
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        [Ignore]
        public List<CollectionItemModel> Items { get; set; }
    }

    public class CollectionItemModel
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int CollectionID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}
