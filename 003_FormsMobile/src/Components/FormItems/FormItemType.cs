/*
 * Gives each kind of form item a fixed lowercase string key, and declares a callback type that
 * hands over an input after it changes.
 */
namespace Forms.Mobile.Components.FormItems
{
    public static class FormItemType
    {
        public const string Title = "title";
        public const string Group = "group";
        public const string GroupTable = "group_table";
        public const string GroupTableRow = "group_table_row";
        public const string Checkbox = "checkbox";
        public const string Textbox = "textbox";
        public const string Date = "date";
        public const string Dropdown = "dropdown";
        public const string Range = "range";
        public const string Radio = "radio";
        public const string Number = "number";
        public const string Calculated = "calculated";
        public const string Image = "image";
        public const string Info = "info";
        public const string Time = "time";
        public const string Signature = "signature";

        public const string Grid = "grid";

        /// <summary>
        /// The constant is named Link but its string value is "hyperlink", so comparisons should
        /// use the constant and not the word link.
        /// </summary>
        public const string Link = "hyperlink";

        public const string Barcode = "barcode";

        public const string Map = "map";

        public const string Contact = "contact";
    }

    /// <summary>
    /// Takes the Input class from the Inputs namespace, the same type ValueChangedCallback
    /// receives.
    /// </summary>
    public delegate void InputChangedCallback(Inputs.Input input);
}
