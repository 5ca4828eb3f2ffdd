/*
 * Dropdown input that builds its choices from a comma-separated options string and reports value
 * changes through a string observer.
 */
using System;
using System.Collections.Generic;
using Forms.Common.Forms;
using Forms.Mobile.Components.FormItems.Inputs.Observations;
using Newtonsoft.Json;

namespace Forms.Mobile.Components.FormItems.Inputs
{
	public class DropdownItem : Input
	{
		public List<DDOption> Options { get; set; }

		public DropdownItem() : base("dropdown")
		{
			ValueObserver = new StringObserver(this);
			Options = new List<DDOption>();
		}

		protected override void OptionsInitialized()
		{
			var opts = GetOption("options");
			if (!string.IsNullOrWhiteSpace(opts))
			{
				// Splitting happens before unescaping, so a label can hold a comma only in escaped
				// form; "Red,Dark%20Blue" gives "Red" and "Dark Blue".
				var optionStr = opts.Split(',');
				foreach (var optionValue in optionStr)
				{
					Options.Add(new DDOption { Label = Uri.UnescapeDataString(optionValue) });
				}
			}
		}
	}
	public class DDOption
	{
		public string Label { get; set; }
		public string Color { get; set; }
	}
}
