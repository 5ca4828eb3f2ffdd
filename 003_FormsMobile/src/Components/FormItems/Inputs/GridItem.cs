/*
 * Container input that holds child inputs, points them at the shared form item collection, and
 * passes updates, validation and event binding on to each child.
 */
using System.Collections.Generic;
using System.Linq;

namespace Forms.Mobile.Components.FormItems.Inputs
{
	public class GridItem : Input
	{
		public int Columns { get; set; }
		public List<Input> Items { get; set; }

		public ObservableFormItemCollection ItemCollection { get; set; }

		public GridItem(ObservableFormItemCollection formItems) : base("grid")
		{
			Items = new List<Input>();
			ItemCollection = formItems;
		}

		public override void InputUpdated(IInput input)
		{
			Items.ForEach(i => i.InputUpdated(input));
		}

		public void AddRange(IEnumerable<Input> items)
		{
			items.ToList().ForEach(i => AddItem(i));
		}

		public void AddItem(Input item)
		{
			item.ItemCollection = ItemCollection;
			// A child's value change is raised again as this grid's own change, with the child as
			// argument.
			item.ValueChanged = inp => OnValueChanged(inp);
			Items.Add(item);
		}

		public override bool Validate(bool completing = false)
		{
			var res = true;
			// Every item is validated even after a failure, so each child fills its own Errors
			// list.
			foreach (var item in Items)
			{
				if (!item.Validate(completing))
				{
					res = false;
				}
			}

			return res;
		}

		public override void BindEvents(FormItemCollection collection)
		{
			Items.ForEach(i => i.BindEvents(collection));
		}
	}
}
