/*
 * Two token providers, Local and Facebook, with default values 0 and 1.
 */
namespace Forms.Mobile.Droid
{
    enum TokenProvider
    {
        Local,
        Facebook
    }
}
