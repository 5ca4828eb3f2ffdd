/*
 * Lets the user pick one string from a list passed in the options extra, with the selected extra
 * highlighted. Typing in the filter box narrows the list. Tapping an option ends the activity with
 * Ok and the option text in the option extra. Clear ends it with Ok and an empty option, and Back
 * ends it with Canceled and no data. LookupAdapter holds the filtered list, and LookupViewHolder
 * reports the tapped text through the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace Forms.Mobile.Droid
{
    [Activity (Label = "Lookup Activity", Theme = "@style/AppTheme")]
    public class LookupActivity : AppCompatActivity
    {
        private LookupAdapter _optionAdapter;

        private string[] _options;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.lookup_activity);

            base.OnCreate(savedInstanceState);

            _options = Intent.GetStringArrayExtra("options");

            var selected = Intent.GetStringExtra("selected");

            _optionAdapter = new LookupAdapter(_options, selected, (s) =>
            {
                var intent = new Intent();
                intent.PutExtra("option", s);

                SetResult(Result.Ok, intent);
                Finish();
            });

            var rc = FindViewById<RecyclerView>(Resource.Id.rcOptions);
            rc.SetLayoutManager(new LinearLayoutManager(this));
            rc.SetAdapter(_optionAdapter);

            var et = FindViewById<EditText>(Resource.Id.etLookupFilter);
            et.TextChanged += (s, e) =>
            {
                // Filtering always starts again from the full array, and each word in the box must
                // appear somewhere in the option, ignoring case. For example, "red car" keeps "Red
                // Car" and "Car, red" but drops "Red". An empty box keeps every option.
                IEnumerable<string> totalResult = _options;

                var terms = (s as EditText).Text.Split(" ").Where(w => !string.IsNullOrWhiteSpace(w));
                foreach (var term in terms)
                {
                    // Where is lazy, but each loop pass has its own term variable, so every filter
                    // keeps its own word; ToList in UpdateOptions runs them all.
                    totalResult = totalResult.Where(w => w.Contains(term, StringComparison.CurrentCultureIgnoreCase));
                }

                _optionAdapter.UpdateOptions(totalResult);
            };

            var btnBack = FindViewById(Resource.Id.btnLookupBack);
            btnBack.Click += (s, e) =>
            {
                SetResult(Result.Canceled);
                Finish();
            };

            var btnClear = FindViewById(Resource.Id.btnLookupClear);
            btnClear.Click += (s, e) =>
            {
                var intent = new Intent();
                intent.PutExtra("option", "");

                SetResult(Result.Ok, intent);
                Finish();
            };
        }
    }

    public class LookupAdapter : RecyclerView.Adapter
    {
        private string _selected;

        private Action<string> _selectedAction;

        private List<string> _options;

        public LookupAdapter(IEnumerable<string> options, string selectedOption, Action<string> selectedAction)
        {
            _options = options.ToList();
            _selected = selectedOption;
            _selectedAction = selectedAction;
        }

        public void UpdateOptions(IEnumerable<string> options)
        {
            _options = options.ToList();

            NotifyDataSetChanged();
        }

        public override int ItemCount => _options.Count();

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var option = _options[position];

            var vh = holder as LookupViewHolder;
            vh.Title = option;

            // The chosen option is light cyan. Other rows alternate white and white smoke by their
            // position in the current, filtered list.
            holder.ItemView.SetBackgroundColor(option == _selected ? Color.LightCyan : position % 2 == 0 ? Color.White : Color.WhiteSmoke );
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.lookup_item_holder, parent, false);

            return new LookupViewHolder(view, _selectedAction);
        }
    }

    public class LookupViewHolder : RecyclerView.ViewHolder
    {
        private TextView _title;

        public string Title { set => _title.Text = value; }

        public LookupViewHolder(View itemView, Action<string> selected) : base(itemView)
        {
            _title = itemView.FindViewById<TextView>(Resource.Id.tvLookupOption);

            // The result is the text shown in the row, which OnBindViewHolder set to the option.
            itemView.Click += (s, e) => selected(_title.Text);
        }
    }

}
