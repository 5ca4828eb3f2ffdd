/*
 * Gives each form item a fixed type string, a random Guid identity and an owner collection.
 */
using System;

namespace Forms.Mobile.Components.FormItems
{
    public class FormItem
    {
        public Guid UUID { get; private set; }
        public string ItemTypeID { get; private set; }

        /// <summary>
        /// Assigned by ObservableFormItemCollection.Add.
        /// </summary>
        public FormItemCollection ItemCollection {
            get; set;
        }

        public FormItem(string itemTypeID) {
            ItemTypeID = itemTypeID;
            UUID = System.Guid.NewGuid();
        }
    }
}
