/*
 * Slider input that reports changes through a number observer and reads an empty value as the
 * default.
 */
using Forms.Mobile.Components.FormItems.Inputs.Observations;

namespace Forms.Mobile.Components.FormItems.Inputs
{
	public class RangeItem : Input
	{
		public int Default => GetOption<int>("default");
		public int Min => GetOption<int>("min");
		public int Max => GetOption<int>("max");

		public RangeItem() :
			base("range")
		{
			ValueObserver = new NumberObserver(this);
		}

		public override T GetValue<T>()
		{
			if (string.IsNullOrWhiteSpace(GetValue()))
			{
				// The default is filled in with the change event suppressed, so reading never
				// raises ValueChanged.
				SetValue(Default.ToString(), true);
			}
			return base.GetValue<T>();
		}

	}

}
