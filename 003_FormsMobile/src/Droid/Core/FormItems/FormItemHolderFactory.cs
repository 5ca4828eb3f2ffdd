/*
 * Maps a form item's type ID to the holder that draws it, by calling that holder's static Create
 * with the parent view group. The match is on the exact, case-sensitive string. Several IDs map to
 * holders with other names, such as dropdown to SpinnerHolder, hyperlink to LinkHolder and
 * calculated to CalculateHolder.
 */
using Android.Views;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public static class FormItemHolderFactory
    {
        public static FormItemHolder Create(string itemTypeID,
            ViewGroup vg)
        {
            // Stays null for any ID not listed below, and null is then what the caller gets.
            FormItemHolder fh = null;

            // Each case builds a new holder and nothing is cached, so the adapters'
            // one-holder-per-position scheme gets a fresh view for each item.
            switch (itemTypeID)
            {
                case "textbox":
                    fh = TextBoxHolder.Create(vg);
                    break;

                case "group":
                    fh = GroupHolder.Create(vg);
                    break;

                case "group_table":
                    fh = GroupTableHolder.Create(vg);
                    break;

                case "checkbox":
                    fh = CheckBoxHolder.Create(vg);
                    break;

                case "radio":
                    fh = RadioHolder.Create(vg);
                    break;

                case "number":
                    fh = NumberHolder.Create(vg);
                    break;

                case "range":
                    fh = RangeHolder.Create(vg);
                    break;

                case "date":
                    fh = DateHolder.Create(vg);
                    break;

                case "dropdown":
                    fh = SpinnerHolder.Create(vg);
                    break;

                case "info":
                    fh = InfoHolder.Create(vg);
                    break;

                case "image":
                    fh = ImageHolder.Create(vg);
                    break;

                case "time":
                    fh = TimeHolder.Create(vg);
                    break;

                case "signature":
                    fh = SignatureHolder.Create(vg);
                    break;

                case "grid":
                    fh = GridHolder.Create(vg);
                    break;

                case "hyperlink":
                    fh = LinkHolder.Create(vg);
                    break;

                case "map":
                    fh = MapHolder.Create(vg);
                    break;

                case "barcode":
                    fh = BarcodeHolder.Create(vg);
                    break;


                case "contact":
                    fh = ContactHolder.Create(vg);
                    break;

                case "calculated":
                    fh = CalculateHolder.Create(vg);
                    break;
            }

            return fh;
        }
    }
}
