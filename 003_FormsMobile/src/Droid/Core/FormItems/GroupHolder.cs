/*
 * Shows a section heading: the item's subTitle option goes into the sublabel and the main label is
 * enlarged to 23 sp.
 */
using Android.Content;
using Android.Locations;
using Android.Views;
using Android.Widget;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Mobile.Droid.Activities;
using Forms.Mobile.Droid.Extensions;
using Android;
using Java.IO;
using Java.Text;
using Java.Util;
using Newtonsoft.Json;
using Forms.Mobile.Components.FormItems;
using Android.Runtime;
using Android.Text;
using Android.Graphics;
using Android.Util;
using Environment = System.Environment;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public class GroupHolder : FormItemHolder
    {
        private TextView _subLabel;

        public static GroupHolder Create(ViewGroup vg) {
            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.FormItem_Group, vg, false);
            return new GroupHolder(view);
        }

        public GroupHolder(View itemView) : base(itemView)
        {
            _subLabel = itemView.FindViewById<TextView>(Resource.Id.sublabel);
        }

        /// <summary>
        /// No reference to the item is kept and no option handler is set, so later option changes
        /// do not update the heading.
        /// </summary>
        public override void InputSet()
        {
            _subLabel.Text = Input.GetOption("subTitle");
            Label.SetTextSize(Android.Util.ComplexUnitType.Sp, 23f);
        }
    }
}
