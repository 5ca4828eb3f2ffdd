/*
 * Container input that is valid only when all of its items validate; no item is skipped after a
 * failure.
 */
using System.Collections.Generic;

namespace Forms.Mobile.Components.FormItems.Inputs
{
	public class GroupItem : Input
	{
		public List<FormItem> Items { get; set; }

		public GroupItem() : base("group")
		{
			Items = new List<FormItem>();
		}

		public override bool Validate(bool completing = false)
		{
			var res = true;
			foreach (Input item in Items)
			{
				if (!item.Validate(completing))
				{
					res = false;
				}
			}

			return res;
		}
	}
}
