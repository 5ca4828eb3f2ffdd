/*
 * Shows a contact form item as text panels. InputSet reads the item's value as a JSON object with
 * Name, Contact and Address strings. It appends one panel per shown field to the item's
 * LinearLayout. The Name panel, headed by the item's title, is always added; Contact and Address
 * are added only when not blank. CreateDetailPanel builds each panel as a heading over a value.
 */
using Android.Views;
using Android.Widget;
using Forms.Mobile.Droid.Extensions;
using Forms.Mobile.Components.FormItems.Inputs;
using Newtonsoft.Json.Linq;
using System;
using Android.Content;
using Android.Util;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public class ContactHolder : FormItemHolder
    {
        private ContactItem _input;

        public static ContactHolder Create(ViewGroup vg)
        {
            // The view is inflated with the parent for its layout params but is not attached,
            // because RecyclerView attaches it itself.
            View itemView = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.item_contact, vg, false);

            return new ContactHolder(itemView);
        }

        public ContactHolder(View itemView) : base(itemView)
        {

        }

        public override void InputSet()
        {
            // Each call appends new panels to ItemView without removing earlier ones, and ItemView
            // has to be a LinearLayout for the casts below.
            _input = Input as ContactItem;

            if (_input == null)
            {
                throw new ArgumentException("input must be of type ContactItem.");
            }

            // The value must be a JSON object string; a malformed value throws here, and a blank
            // one gives an empty contact.
            var selectedResult = string.IsNullOrWhiteSpace(_input.GetValue()) ? new JObject() : JObject.Parse(_input.GetValue());

            // name
            var detailsHolder = CreateDetailPanel(_input.GetTitle(), selectedResult.Value<string>("Name"));
            (ItemView as LinearLayout).AddView(detailsHolder);

            // contact
            var contact = selectedResult.Value<string>("Contact");
            // Value<string> gives null for a missing key. The Name panel is therefore still added,
            // with an empty value, while Contact and Address panels are skipped when missing or
            // blank.
            if (!string.IsNullOrWhiteSpace(contact))
            {
                var conHolder = CreateDetailPanel("Contact", contact);
                (ItemView as LinearLayout).AddView(conHolder);
            }            

            var address = selectedResult.Value<string>("Address");
            if (!string.IsNullOrWhiteSpace(address))
            {
                var conHolder = CreateDetailPanel("Address", address);
                (ItemView as LinearLayout).AddView(conHolder);
            }
        }

        /// <summary>
        /// Builds a vertical panel with the heading and the value below it, each with a
        /// 5 dip bottom margin.
        /// </summary>
        private View CreateDetailPanel(string heading, string value)
        {
            // Only the outer panel and the value text are created through a styled
            // ContextThemeWrapper, SubHeading and SubSubHeading; the heading text uses the plain
            // Context.
            var llRoot = new LinearLayout(new ContextThemeWrapper(Context, Resource.Style.SubHeading), null, 0);
            llRoot.Orientation = Orientation.Vertical;

            var tvHeadline = new TextView(Context);

            var headlineParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            headlineParams.BottomMargin = Context.Dip(5);

            tvHeadline.LayoutParameters = headlineParams;
            tvHeadline.Text = heading;

            llRoot.AddView(tvHeadline);

            var tvValue = new TextView(new ContextThemeWrapper(Context, Resource.Style.SubSubHeading), null, 0);

            var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            layoutParams.BottomMargin = Context.Dip(5);

            tvValue.LayoutParameters = layoutParams;

            tvValue.Text = value;

            llRoot.AddView(tvValue);

            return llRoot;
        }
    }
}
