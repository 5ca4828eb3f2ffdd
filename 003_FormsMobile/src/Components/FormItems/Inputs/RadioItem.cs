/*
 * Radio input whose choices come from a JSON array of objects with name and color fields, with
 * changes watched through a string observer.
 */
using System.Collections.Generic;
using Forms.Common.Forms;
using Forms.Mobile.Components.FormItems.Inputs.Observations;
using Newtonsoft.Json;

namespace Forms.Mobile.Components.FormItems.Inputs
{
	public class RadioItem : Input
	{
		public List<Option> RadioOptions { get; set; }
		public bool AlignRight => GetOption<bool>("align");
		public bool MultiSelect => GetOption<bool>("multi");

		
		public RadioItem() : base("radio")
		{
			ValueObserver = new StringObserver(this);
			RadioOptions = new List<Option>();
		}

		protected override void OptionsInitialized()
		{
			var opts = JsonConvert.DeserializeObject<List<Option>>(GetOption("options"));
			// Appends rather than replaces, so choices build up across repeated SetOptions calls.
			RadioOptions.AddRange(opts);
		}

	}
	public class Option
	{
		[JsonProperty("name")]
		public string Label { get; set; }
		[JsonProperty("color")]
		public string Color { get; set; }
	}
}
