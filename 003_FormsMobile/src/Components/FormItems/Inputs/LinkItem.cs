/*
 * Hyperlink input that exposes its colour and URL options.
 */
namespace Forms.Mobile.Components.FormItems.Inputs
{
	public class LinkItem : Input
	{
		public string Color => GetOption("color");
		public string Url => GetOption("url");

		public LinkItem() : base("hyperlink")
		{

		}
	}

}
