/*
 * Image input with options for allowing several images and for a maximum count.
 */
namespace Forms.Mobile.Components.FormItems.Inputs
{
	public class ImageItem : Input
	{
		public bool Multiple => GetOption<bool>("multiple");
		public int MaxImages => GetOption<int>("max");

		public ImageItem() : base("image")
		{
		}

		protected override void OptionsInitialized()
		{
		}
	}

}
