/*
 * Map input whose value is the default position, written as latitude|longitude when both
 * coordinates are given.
 */
namespace Forms.Mobile.Components.FormItems.Inputs
{
	public class MapItem : Input
	{
		public string DefaultLongitude => GetOption("longitude");
		public string DefaultLatitude => GetOption("latitude");
		public bool DisplayDirections => GetOption<bool>("directions");
		public MapItem() : base("map")
		{

		}
		protected override void OptionUpdated(string option)
		{
		}
		protected override void OptionsInitialized()
		{
			// Both coordinates must be non-blank; 10.5 and 20.25 give the value "10.5|20.25".
			if (!string.IsNullOrWhiteSpace(DefaultLatitude) && !string.IsNullOrWhiteSpace(DefaultLongitude))
			{
				SetValue(GetOption("latitude") + "|" + GetOption("longitude"));
			}
		}
	}

}
