/*
 * Holds the title, message and confirm-button text of a prompt warning that changing company
 * deletes stored data.
 */
namespace Forms.Mobile.Common
{
    public static class Strings
    {
        public static string ChangeCompany_Title = "Change company";
        public static string ChangeCompany_Message = "Changing company will delete all stored data.\r\n\r\nDo you wish to continue?";
        public static string ChangeCompany_Positive = "Continue";
    }
}
