/*
 * Repeating table input made of rows of inputs, plus one running total per numeric column, keyed
 * by token. Value changes in rows bubble up to the table. An update reaches only the row that
 * holds the changed input, and each change to an input with a token recomputes the matching total.
 * BuildTotals needs Columns to be set. Rows come from Build, are filled with AddInput and are then
 * handed to AddRow.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Forms.Mobile.Components.FormItems.Inputs
{
	public class GroupTable : Input
	{
		public List<Input> Columns { get; set; }
		public List<GroupRow> Rows { get; private set; }
		public Dictionary<string, GroupTotal> Totals { get; private set; }

		public GroupTable(ObservableFormItemCollection formItems) : base("group_table")
		{
			Rows = new List<GroupRow>();
			Totals = new Dictionary<string, GroupTotal>();
			ItemCollection = formItems;
		}

		public override bool Validate(bool completing = false)
		{
			var res = true;

			foreach (var row in Rows)
			{
				foreach (var item in row.Items)
				{
					if (!item.Validate(completing))
					{
						res = false;
					}
				}
			}

			return res;
		}

		public void AddRow(GroupRow row)
		{
			Rows.Add(row);
			// Recomputes the totals for the tokens in the new row, so its values are counted at
			// once.
			row.Items.ForEach(t => UpdateTotalsFor(t.Token));
		}

		public void DeleteRow(GroupRow row)
		{
			Rows.Remove(row);
			// Runs after the removal, so the deleted row's values drop out of each sum.
			row.Items.ForEach(t => UpdateTotalsFor(t.Token));
		}
		public void BuildTotals()
		{
			// Totals are built only once; a later call while totals exist does nothing.
			if (!Totals.Any())
			{
				var idx = 0;
				Columns.ForEach(i =>
				{
					if (!string.IsNullOrWhiteSpace(i.Token))
					{
						if (i is NumberItem || i is CalculatedNumberItem || i is RangeItem)
						{
							// idx is the column's position, counted over all columns, including
							// those that get no total.
							var total = new GroupTotal(this, idx);
							total.SetOptions(new Dictionary<string, string>
							{
								{OptionToken, i.Token},
								{OptionValue, "0"}
							});
							// The total has no events, so binding it with a null collection only
							// marks it bound, which later SetOption calls require.
							total.BindEvents(null);
							total.SetValue("0");
							Totals.Add(i.Token, total);
						}
					}

					idx++;
				});
			}
		}
		public override void InputUpdated(IInput input)
		{
			System.Console.WriteLine("INPUT UPDATED " + input.ItemTypeID + " [" + input.Token + "]");
			var fi = input as FormItem;
			// Finds the row that holds the changed input by UUID; an input outside every row is
			// passed to all rows.
			var row = Rows.FirstOrDefault(r => r.Items.Any(a => a.UUID == fi.UUID));
			if (row == null)
			{
				Rows.ForEach(r => r.InputUpdated(input));
			}
			else
			{
				row.InputUpdated(input);
			}

			// An update from a total does not trigger another recompute.
			if (!(input is GroupTotal))
			{
				UpdateTotalsFor(input.Token);
			}
		}

		public void UpdateTotalsFor(string token)
		{
			if (!string.IsNullOrWhiteSpace(token))
			{
				if (Totals.ContainsKey(token))
				{
					var total = Totals[token];
					decimal sum = 0;
					Rows.SelectMany(r => r.Items.Where(w => w.Token == token)).ToList().ForEach(f =>
					{
						// Values that don't parse count as zero: items holding "2", "3.5" and ""
						// sum to 5.5.
						sum += decimal.TryParse(f.GetValue(), out var value) ? value : decimal.Zero;
					});
					total.SetValue(sum.ToString());
				}
			}
		}

		public override void BindEvents(FormItemCollection collection)
		{
			Rows.ForEach(r =>
			{
				// Only rows present when this runs get their changes routed to the table.
				r.ValueChanged = inp => OnValueChanged(inp);
				r.BindEvents(collection);
			});
		}


		public GroupRow Build()
		{
			return new GroupRow
			{
				ItemCollection = ItemCollection,
			};
		}
	}

	public class GroupRow : Input
	{
		public List<Input> Items { get; set; }

		public GroupRow() : base("group_table_row")
		{
			Items = new List<Input>();
		}

		public void AddInput(Input input)
		{
			input.ItemCollection = ItemCollection;
			input.ValueChanged = inp => OnValueChanged(inp);
			Items.Add(input);
		}

		public void InvalidateValues()
		{
			// Feeds each item to InputUpdated, so every item checks its observations against every
			// sibling again.
			Items.ForEach(i => InputUpdated(i));
		}

		public override void InputUpdated(IInput input)
		{
			Items.ForEach(i => i.InputUpdated(input));
		}
		public override void BindEvents(FormItemCollection collection)
		{
			Items.ForEach(i => i.BindEvents(collection));
		}
	}

	public class GroupTotal : Input
	{
		private readonly GroupTable _table;
		private readonly int _columnIndex;

		public GroupTotal(GroupTable table, int columnIndex) : base(string.Empty)
		{
			_table = table;
			_columnIndex = columnIndex;
		}
	}
}
