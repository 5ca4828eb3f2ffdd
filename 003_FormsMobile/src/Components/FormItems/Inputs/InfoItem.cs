/*
 * Display-only input that is never required, with options for colours and font size.
 */
namespace Forms.Mobile.Components.FormItems.Inputs
{
	public class InfoItem : Input
	{
		public override bool IsRequired => false;
		public string Color => GetOption("color");
		public string TextColor => GetOption("controlColor");
		public int FontSize => GetOption<int>("size");

		public InfoItem() : base("info")
		{

		}
	}
}
