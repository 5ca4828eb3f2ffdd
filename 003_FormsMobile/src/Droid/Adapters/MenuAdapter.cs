/*
 * Lists the navigation items under one parent, grouped into titled sections, and forwards taps and
 * long presses as events that carry the item. LoadAsync fetches the items for the parent, groups
 * and current user, sorts them by group and then by order, and refreshes the list. Binding
 * compares each item with the one before it to decide where a section header goes, so the sort
 * order is what keeps each group under a single header. MenuOutline gives a view an outline
 * rectangle derived from its edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Forms.Common.Navigation;
using Forms.Data;
using Forms.Data.Services;
using Forms.Mobile.Droid.Extensions;
using static Forms.Mobile.Droid.Resource;

namespace Forms.Mobile.Droid.Adapters
{
    class MenuAdapter : RecyclerView.Adapter
    {
        private List<NavigationItemModel> _navigationOverview;
        private readonly int _parentID;
        private readonly int[] _groups;

        public event EventHandler<MenuRVClickEventArgs> ItemClick;
        public event EventHandler<MenuRVClickEventArgs> ItemLongClick;

        public MenuAdapter(int parentID, int[] groups)
        {
            _navigationOverview = new List<NavigationItemModel>();
            _parentID = parentID;
            _groups = groups;
        }

        public async Task<bool> LoadAsync()
        {
            // A parent ID of zero or less is passed as null, so all such values ask for the same
            // set of items.
            _navigationOverview = await DatabaseManager.Database.Navigation.GetItemsForParent(_parentID <= 0 ? (int?)null : _parentID, _groups, Identity.Current.UserID);
            // Sorting by group keeps the items of one group next to each other, and
            // OnBindViewHolder depends on that to show each group's header only once.
            _navigationOverview = _navigationOverview.OrderBy(o => o.Group).ThenBy(o => o.Order).ToList();
            NotifyDataSetChanged();
            return _navigationOverview.Any();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Layout.menu_item, parent, false);

            return new ViewHolder(itemView, OnClick, OnLongClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = _navigationOverview[position];
            // The previous item is null for the first row, and the header check below uses that.
            var previousItem = position == 0 ? null : _navigationOverview[position - 1];
            var viewholder = viewHolder as ViewHolder;
            viewholder.Title.Text = item.Title;

            viewholder.Description.Visibility = string.IsNullOrWhiteSpace(item.Description) ? ViewStates.Gone : ViewStates.Visible;
            viewholder.Description.Text = item.Description;
            // IconCode is a hexadecimal code point; for example, "41" parses to 65 and gives "A".
            // The parse throws if the code is null or not hex.
            viewholder.Icon.Text = char.ConvertFromUtf32(int.Parse(item.IconCode, System.Globalization.NumberStyles.HexNumber));
            // Hidden by default on every bind, so a recycled holder does not keep a header from an
            // earlier row.
            viewholder.SectionHeader.Visibility = ViewStates.Gone;

            // Because && binds tighter than ||, a header shows on the first row when its group is
            // non-empty, or on any later row whose group differs from the row above. For groups A,
            // A, B, the headers appear at positions 0 and 2.
            if (previousItem == null && !string.IsNullOrEmpty(item.Group) || previousItem != null && previousItem.Group != item.Group)
            {
                viewholder.SectionHeader.Visibility = ViewStates.Visible;
                viewholder.SectionHeader.Text = item.Group;
            }


            if (!string.IsNullOrWhiteSpace(item.IconColor))
            {
                // IconColor is stored without the leading hash, which is added here before
                // parsing.
                viewholder.Icon.SetTextColor(Color.ParseColor("#" + item.IconColor));
            }


            // Stored on the holder so its click handlers can report the item that is bound at the
            // time of the tap.
            viewholder.NavigationItem = item;
            // The chevron shows only for items without a template, unless a positive
            // open-submission count below makes it visible.
            viewholder.Chev.Visibility = item.TemplateID == null ? ViewStates.Visible : ViewStates.Gone;

            // A positive open-submission count replaces the glyph with the count and forces the
            // chevron visible, even for items with a template. Otherwise the glyph depends on
            // whether the item has a "uri" property.
            if (item.OpenSubmissions > 0)
            {
                viewholder.Chev.Text = item.OpenSubmissions.ToString();
                viewholder.Chev.Visibility = ViewStates.Visible;
            }
            else if (item.Properties.ContainsKey("uri"))
            {
                viewholder.Chev.Text = "\uF0C1";
            }
            else
            {
                viewholder.Chev.Text = "\uF054";
            }
        }

        public override int ItemCount => _navigationOverview.Count;

        private void OnClick(MenuRVClickEventArgs args) => ItemClick?.Invoke(this, args);

        private void OnLongClick(MenuRVClickEventArgs args) => ItemLongClick?.Invoke(this, args);
    }

    public class ViewHolder : RecyclerView.ViewHolder
    {
        public AndroidX.AppCompat.Widget.AppCompatTextView Icon { get; set; }
        public TextView Title { get; set; }
        public TextView Description { get; set; }
        public NavigationItemModel NavigationItem { get; set; }
        public AndroidX.AppCompat.Widget.AppCompatTextView Chev { get; set; }
        public TextView SectionHeader { get; set; }

        public ViewHolder(View itemView, Action<MenuRVClickEventArgs> clickListener, Action<MenuRVClickEventArgs> longClickListener) : base(itemView)
        {
            Icon = itemView.FindViewById<AndroidX.AppCompat.Widget.AppCompatTextView>(Resource.Id.Icon);
            Title = itemView.FindViewById<TextView>(Resource.Id.Title);
            Description = itemView.FindViewById<TextView>(Resource.Id.Description);
            // Both handlers read NavigationItem when the event fires, so they report whatever item
            // was last bound to this holder.
            itemView.Click += (sender, e) => { clickListener(new MenuRVClickEventArgs { NavigationItem = NavigationItem }); };
            itemView.LongClick += (sender, e) => { longClickListener(new MenuRVClickEventArgs { NavigationItem = NavigationItem }); };

            Chev = itemView.FindViewById<AndroidX.AppCompat.Widget.AppCompatTextView>(Resource.Id.Chev);

            SectionHeader = itemView.FindViewById<TextView>(Resource.Id.SectionHeader);
        }
    }

    public class MenuRVClickEventArgs : EventArgs
    {
        public NavigationItemModel NavigationItem { get; set; }
    }

    public class MenuOutline : ViewOutlineProvider
    {
        /// <summary>
        /// The rectangle is built from the view's Left, Top, Right and Bottom, each reduced by the
        /// same inset from Dip(10), so its width and height match the view's.
        /// </summary>
        public override void GetOutline(View view, Outline outline)
        {
            var rect = new Rect();
            view.Background.CopyBounds(rect);
            int inset = view.Context.Dip(10);
            outline.SetRect(view.Left - inset, view.Top - inset, view.Right - inset, view.Bottom - inset);
        }
    }
}
