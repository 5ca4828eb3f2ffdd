/*
 * Form input of type barcode that exposes its pattern option as Pattern.
 */
namespace Forms.Mobile.Components.FormItems.Inputs
{
	public class BarcodeItem : Input
	{
		public string Pattern => GetOption("pattern");

		public BarcodeItem() : base("barcode")
		{

		}
	}

}
