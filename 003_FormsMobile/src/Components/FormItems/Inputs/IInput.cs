/*
 * Describes what an input exposes to its form: its ID, token, item type and collected errors, its
 * value as a string or a converted type, and named options. Three delegates carry value, error and
 * option changes.
 */
using System.Collections.Generic;

namespace Forms.Mobile.Components.FormItems.Inputs
{
    public interface IInput
    {
        List<string> Errors { get; }
        int ID { get; }
        string Token { get; }
        string ItemTypeID { get; }

        string GetValue();

        T GetValue<T>();

        string GetOption(string option);
    }

    public delegate void ValueChangedCallback(Input input);

    public delegate void ValidationErrorCallback(List<string> errors);

    public delegate void OptionChangedCallback(string option);
}
