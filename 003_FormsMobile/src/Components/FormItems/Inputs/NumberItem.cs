/*
 * Numeric input that takes its value from the default option at setup and again whenever that
 * option changes, and checks the value against optional bounds.
 */
using System;
using Forms.Common.Forms;
using Forms.Mobile.Components.FormItems.Inputs.Observations;
using Newtonsoft.Json;

namespace Forms.Mobile.Components.FormItems.Inputs
{
	public class NumberItem : Input
	{
		public bool IsDecimal => GetOption<bool>("decimal");
		public bool IsNegative => GetOption<bool>("negative");
		public int Min => GetOption<int>("min");
		public int Max => GetOption<int>("max");

		public NumberItem() : base("number")
		{
			ValueObserver = new NumberObserver(this);
		}

		protected override void OptionUpdated(string option)
		{
			if (option.Equals("default"))
			{
				SetValue(GetOption("default"));
			}
		}
		protected override void OptionsInitialized()
		{
			SetValue(GetOption("default"));
		}

		protected override void CheckValidation(bool completing = false)
		{
			// A value that does not parse counts as 0, and each bound applies only when it is
			// above zero.
			var value = GetValue<decimal>();
			if (Min > 0)
			{
				// With Min 5 and value 3, Compare gives 1, so the below-minimum error is added.
				var res = decimal.Compare(Min, value);
				if (res > 0)
				{
					Errors.Add($"Number cannot be below {Min}.");
				}
			}
			if (Max > 0)
			{
				var res = decimal.Compare(value, Max);
				if (res > 0)
				{
					Errors.Add($"Number cannot be greater than {Max}.");
				}
			}
		}
	}

}
