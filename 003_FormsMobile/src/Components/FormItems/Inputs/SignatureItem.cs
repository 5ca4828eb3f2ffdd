/*
 * Signature input that adds nothing to the base input behaviour.
 */
namespace Forms.Mobile.Components.FormItems.Inputs
{
	public class SignatureItem : Input
	{
		public SignatureItem() : base("signature")
		{

		}


	}
}
