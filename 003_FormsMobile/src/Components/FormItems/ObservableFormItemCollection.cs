/*
 * Holds form items and links each added input's ValueChanged to OnInputChanged. When an input
 * changes, every input in the collection gets InputUpdated, and then the outside InputChanged
 * callback fires. BindEvents reaches only the items already added.
 */
using Forms.Mobile.Components.FormItems.Inputs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Forms.Mobile.Components.FormItems
{
    public class ObservableFormItemCollection : FormItemCollection
    {
        public InputChangedCallback InputChanged;

        public ObservableFormItemCollection() : base() 
        {
        }

        public void Add(FormItem item) {
            if (item is Input input) {
                // This assignment replaces any earlier ValueChanged handler rather than adding to
                // it.
                input.ValueChanged = OnInputChanged;
            }
            item.ItemCollection = this;
            Items.Add(item);
        }

        public void AddRange(IEnumerable<FormItem> items)
        {
            if (items == null) {
                throw new ArgumentNullException(nameof(items));
            }

            // A null element throws NullReferenceException inside Add.
            items.ToList().ForEach(i => Add(i));
        }

        public void OnInputChanged(Input input)
        {
            if (input == null) {
                throw new ArgumentNullException(nameof(input));
            }

            foreach (var item in Items) {
                if (item is Input inputItem) {
                    inputItem.InputUpdated(input);
                }
            }

            // This fires only after every input, including the changed one, has handled the
            // update.
            InputChanged?.Invoke(input);
        }

        public void BindEvents()
        {
            Items.ForEach(a => 
            {
                if (a is Input input)
                {
                    input.BindEvents(this);
                }
            });
        }
    }
}
