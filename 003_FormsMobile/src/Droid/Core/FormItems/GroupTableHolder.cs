/*
 * Renders a GroupTable input as a horizontally laid out Android table. It has a header row, one
 * row of nested item holders per record, and an optional totals strip. When rows are not preset,
 * it also keeps a trailing blank row that becomes a record once edited. InputSet drives
 * everything. AddHeaders must run first because it fills _columnWidths and sets _calculateTotals,
 * which AddStoredRows, the preset-row loop, AddRow and ShowTotals then read by column index. Each
 * created holder goes into _items so Clear, Removed and activity results reach it, and each row
 * goes into _rows, which CalculateTotals sums column by column into the TextViews that ShowTotals
 * registered in _totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Forms.Mobile.Components.FormItems;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Mobile.Droid.Extensions;
using Java.Lang;
using Newtonsoft.Json;
using TextAlignment = Android.Views.TextAlignment;

namespace Forms.Mobile.Droid.Core.FormItems
{
    /// <summary>
    /// Form item holder for a GroupTable, built on the item_group_table layout with its subLabel,
    /// table and totals_collection views.
    /// </summary>
    public class GroupTableHolder : FormItemHolder
    {
        #region Variables

        /// <summary>
        /// Trailing blank row currently waiting for input; AddRow replaces it each time it runs.
        /// </summary>
        private GroupTableRow _newRow;
        private TextView _subLabel;
        private LinearLayout _table;
        private LinearLayout _totalsCollection;
        private GroupTable _groupTable;
        /// <summary>
        /// Every child holder across all rows; used to forward Clear, Removed and activity results,
        /// and pruned by DeleteRow.
        /// </summary>
        private List<FormItemHolder> _items;
        /// <summary>
        /// Maps a column index to the TextView in the totals strip that shows that column's sum;
        /// only ShowTotals fills it.
        /// </summary>
        private Dictionary<int, TextView> _totals;
        /// <summary>
        /// Default width in pixels of a flexible column (300dp), which AddHeaders may widen to fill
        /// the screen.
        /// </summary>
        private int _columnWidth;
        private int _rowHeight;
        private int _screenWidth;
        /// <summary>
        /// Pixel width per column in column order, appended by AddHeaders; each row's cells index
        /// into it, so it must be filled before any row is built.
        /// </summary>
        private List<int> _columnWidths;
        private int _columnMargin;
        /// <summary>
        /// Number of preset rows taken from a column's tableRows option; zero means the user adds
        /// rows freely.
        /// </summary>
        private int _tableSetRows;
        /// <summary>
        /// Set by AddHeaders when a number or range column asks for a total; gates both ShowTotals
        /// and CalculateTotals.
        /// </summary>
        private bool _calculateTotals;
        /// <summary>
        /// Every data row on screen, including the blank trailing row; these are the rows
        /// CalculateTotals sums over.
        /// </summary>
        private List<GroupTableRow> _rows;

        #endregion

        /// <summary>
        /// Inflates item_group_table without attaching it to the parent, leaving attachment to the
        /// caller's container.
        /// </summary>
        public static GroupTableHolder Create(ViewGroup vg)
        {

            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.item_group_table, vg, false);

            return new GroupTableHolder(view);
        }

        private object _rowLocker = new object();
        /// <summary>
        /// Background tint for odd-indexed data rows, giving the table alternating stripes.
        /// </summary>
        private string _altRowColor = "#fcfcfc";

        /// <summary>
        /// Margin in dp subtracted from a widened flexible column width in AddHeaders.
        /// </summary>
        private int _formGroupMargin = 10;

        public GroupTableHolder(View itemView) : base(itemView)
        {
            _subLabel = itemView.FindViewById<TextView>(Resource.Id.subLabel);
            _table = itemView.FindViewById<LinearLayout>(Resource.Id.table);
            _totalsCollection = itemView.FindViewById<LinearLayout>(Resource.Id.totals_collection);

            _items = new List<FormItemHolder>();
            _columnWidths = new List<int>();

            _rows = new List<GroupTableRow>();

            _columnWidth = Context.Dip(300);

            _totals = new Dictionary<int, TextView>();

        }

        /// <summary>
        /// Forwards Clear to every child holder; the table's own views and rows stay in place.
        /// </summary>
        public override void Clear()
        {
            _items.ForEach(i => i.Clear());
        }

        /// <summary>
        /// Relays the result to every child holder still in _items; holders of deleted rows were
        /// removed and no longer receive it.
        /// </summary>
        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            _items.ForEach(f => f.OnActivityResult(requestCode, resultCode, data));
        }

        /// <summary>
        /// Child holders are notified before the base class runs its own removal.
        /// </summary>
        public override void Removed()
        {
            _items.ForEach(i => i.Removed());
            base.Removed();
        }

        /// <summary>
        /// Builds an empty row with 5dp vertical padding and registers it in _rows, which makes it
        /// part of every later totals calculation.
        /// </summary>
        private GroupTableRow CreateRow()
        {
            var newRow = new GroupTableRow(Context);
            newRow.SetPadding(0, Context.Dip(5), 0, Context.Dip(5));

            _rows.Add(newRow);

            return newRow;
        }

        /// <summary>
        /// Reports whether any column is a map, signature, image or range item; it scans every
        /// column rather than stopping at the first match.
        /// </summary>
        private bool HasSpecialControls()
        {
            var spec = false;
            _groupTable.Columns.ForEach(c =>
            {
                if (c is MapItem || c is SignatureItem || c is ImageItem || c is RangeItem)
                {
                    spec = true;
                }
            });
            return spec;
        }

        public override void InputSet()
        {

            // The cast result is used without a null check, so Input must be a GroupTable here.
            _groupTable = Input as GroupTable;

            _subLabel.Text = _groupTable.GetOption("subTitle");

            // Landscape takes HeightPixels and portrait takes WidthPixels; this value caps how far
            // AddHeaders widens flexible columns.
            _screenWidth = Context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape ?
                Context.Resources.DisplayMetrics.HeightPixels :
                Context.Resources.DisplayMetrics.WidthPixels;

            // The tableRows option holds a JSON string array, and only the first column carrying
            // it decides the row count; for example ["A","B","C"] gives three preset rows.
            if (_groupTable.Columns.Any(a => a.HasOption("tableRows")))
            {
                _tableSetRows = JsonConvert.DeserializeObject<string[]>(_groupTable.Columns.Where(w => w.HasOption("tableRows")).FirstOrDefault().GetOption("tableRows")).Count();
            }

            var tableSet = _tableSetRows > 0;

            // Headers are built before any rows because they fill _columnWidths and decide
            // _calculateTotals.
            AddHeaders(tableSet);

            AddStoredRows(tableSet);

            // Preset rows are generated only when nothing is stored; with stored records the
            // stored rows stand alone, and no blank row is added either.
            if (_tableSetRows > 0)
            {
                var tablecount = 0;
                if (_groupTable.Rows.Count() == 0)
                {
                    for (int r = 0; r < _tableSetRows; r++)
                    {
                        var row = CreateRow();

                        // tablecount mirrors r, so rows 1, 3 and 5 get the alternate tint.
                        if (tablecount % 2 != 0)
                        {
                            row.SetBackgroundColor(Color.ParseColor(_altRowColor));
                        }

                        tablecount++;

                        _table.AddView(row);

                        row.Row = _groupTable.Build();

                        var columnIndex = 0;
                        foreach (var column in _groupTable.Columns)
                        {
                            var input = FormItemCollection.GetInputFor(column.Question, null, false);

                            // Info columns act as row labels: each preset row takes its title from
                            // the same index of the column's tableRows array, so that array needs
                            // at least _tableSetRows entries or rowTitles[r] throws.
                            if (column.ItemTypeID == "info")
                            {
                                var rowTitles = JsonConvert.DeserializeObject<string[]>(column.GetOption("tableRows"));

                                input.EventsDisabled = true;
                                input.SetOption("title", rowTitles[r]);
                            }

                            var linearLayout = new LinearLayout(Context);
                            linearLayout.LayoutParameters = new LinearLayout.LayoutParams(_columnWidths[columnIndex], ViewGroup.LayoutParams.WrapContent);
                            row.AddView(linearLayout);

                            var holder = CreateHolder(column.ItemTypeID, ItemView as ViewGroup);

                            // Kept in the row, so Added reaches the preset rows' holders too.
                            row.Items.Add(holder);

                            row.Row.AddInput(input);

                            _items.Add(holder);

                            holder.Set(input);

                            holder.Condense();                            

                            // Preset rows use Updated rather than ValueChanged, and recalculate
                            // only when the edited cell's input has the total option.
                            holder.Updated += (s, e) =>
                            {
                                var formItemHolder = s as FormItemHolder;
                                if (formItemHolder == null || !formItemHolder.Input.GetOption<bool>("total")) return;

                                CalculateTotals();

                            };

                            linearLayout.AddView(holder.ItemView);

                            columnIndex++;
                        }

                        // The model row is added only after every column's input has been put into
                        // it.
                        _groupTable.AddRow(row.Row);
                    }

                    (_groupTable.ItemCollection as ObservableFormItemCollection).BindEvents();
                    _groupTable.BuildTotals();
                }
            }
            else
            {
                // Free-form tables always end with a blank row for the next record.
                AddRow();
            }

            // ShowTotals must come before CalculateTotals: until it fills _totals the calculation
            // loops over nothing, so earlier calls made while building rows show no result.
            if (_calculateTotals)
            {
                ShowTotals();
                CalculateTotals();
            }
        }

        /// <summary>
        /// Builds the header row and computes every column's pixel width into _columnWidths.
        /// </summary>
        private void AddHeaders(bool tableSet)
        {
            //Create the tables headers
            var header = new GroupTableRow(Context);
            header.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            header.SetPadding(0, 0, 0, 0);
            header.SetBackgroundColor(Color.ParseColor("#fcfcfc"));
            header.Orientation = Orientation.Horizontal;
            _table.AddView(header);

            var rowHeaderWidth = Context.Dip(50); //Row header width
            var totalColumnWidth = _columnWidth;

            var fixedWidthColumns = _groupTable.Columns.Where(c => c.HasOption("width") && c.GetOption<int>("width") > 0);
            var flexibleColumnCount = _groupTable.Columns.Count - fixedWidthColumns.Count();

            var fixedColumnWidthTotal = fixedWidthColumns.Select(c => c.GetOption<int>("width")).Sum();

            var totalFieldWidth = fixedColumnWidthTotal + (flexibleColumnCount * totalColumnWidth);


            // Flexible columns are widened only when all columns at their default width fit on
            // screen. Example at density 1 with two flexible columns, no fixed ones and a 1080px
            // screen: 600 < 1080, so each column gets 1080 / 2 = 540, minus 50 for the row header,
            // _columnMargin (0 here) and 10, giving 480.
            if (flexibleColumnCount > 0 && totalFieldWidth < _screenWidth)
            {
                var availableWidth = _screenWidth - fixedColumnWidthTotal;
                var newTotalColumnWidth = availableWidth / flexibleColumnCount;
                totalColumnWidth = (newTotalColumnWidth > totalColumnWidth ? newTotalColumnWidth : totalColumnWidth) - rowHeaderWidth - _columnMargin - Context.Dip(_formGroupMargin);
            }

            // Without preset rows every data row starts with a delete cell, so a blank 50dp square
            // keeps the headers aligned with the columns below.
            if (!tableSet)
            {
                var blankHeader = LayoutInflater.FromContext(Context).Inflate(Resource.Layout.item_header_column, header, false);

                blankHeader.SetPadding(0, 0, 0, 0);
                blankHeader.LayoutParameters = new LinearLayout.LayoutParams(rowHeaderWidth, rowHeaderWidth);
                blankHeader.FindViewById<TextView>(Resource.Id.label).Text = "";
                header.AddView(blankHeader);
            }

            var index = 0;
            foreach (var column in _groupTable.Columns)
            {
                var child = LayoutInflater.FromContext(Context).Inflate(Resource.Layout.item_header_column, header, false);

                // Required columns get a red asterisk, rendered through HTML markup.
                var requiredMark = column.GetOption<bool>("required") ? "<font color='#c50000'>*</font>" : "";
                var titleString = column.GetTitle() + " " + requiredMark;

                var text = Html.FromHtml(titleString, FromHtmlOptions.ModeCompact);

                child.FindViewById<TextView>(Resource.Id.label).TextFormatted = text;

                //Measure the width of the text to ensure that column headers are large enough to show the full column heading

                var bounds = new Rect();
                // Measures the rendered title in pixels so a flexible column is never narrower
                // than its heading.
                child.FindViewById<TextView>(Resource.Id.label).Paint.GetTextBounds(text.ToString(), 0, text.ToString().Length, bounds);

                var width = 0;

                // A non-zero width option is taken as dp and converted; otherwise the wider of the
                // heading text and the computed flexible width wins.
                if (column.HasOption("width") && column.GetOption<int>("width") != 0)
                {
                    width = Context.Dip(column.GetOption<int>("width"));
                }
                else
                {
                    width = System.Math.Max(bounds.Width(), totalColumnWidth);
                }

                var layoutParams = new LinearLayout.LayoutParams(width, (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 50, Context.Resources.DisplayMetrics));

                child.LayoutParameters = layoutParams;

                // Appended in column order, so index i in _columnWidths matches column i in every
                // row and in the totals strip.
                _columnWidths.Add(width);

                if (column is CheckBoxItem)
                {
                    (child as LinearLayout).SetGravity(GravityFlags.Center);
                }

                // Once any number or range column asks for a total, the flag stays true; columns
                // of other types never set it.
                if (!_calculateTotals)
                {
                    if (column is NumberItem || column is RangeItem)
                    {
                        _calculateTotals = column.GetOption<bool>("total");
                    }
                }

                header.AddView(child);

                index++;
            }

            // A match-parent filler takes up the leftover width so the header background spans the
            // full row.
            var filler = LayoutInflater.FromContext(Context).Inflate(Resource.Layout.item_header_column, header, false);
            filler.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 50, Context.Resources.DisplayMetrics));
            header.AddView(filler);

        }

        /// <summary>
        /// Builds a row for each record already in the model, in model order, with one holder per
        /// stored input.
        /// </summary>
        private void AddStoredRows(bool tableSet)
        {
            var count = 0;
            foreach (var storedRow in _groupTable.Rows)
            {
                var row = CreateRow();

                row.Row = storedRow;

                if (count % 2 != 0)
                {
                    row.SetBackgroundColor(Color.ParseColor(_altRowColor));
                }
                count++;

                // Stored records in free-form tables show their delete button at once; preset
                // tables get no delete cell at all.
                if (!tableSet)
                {
                    row.AddDelete();
                    row.ShowDelete();
                    row.Deleted += Delete_Click;
                }

                _table.AddView(row);

                var columnIndex = 0;
                foreach (var input in storedRow.Items)
                {
                    var linearLayout = new LinearLayout(Context);
                    // Indexes _columnWidths by item position, so a stored row must not hold more
                    // items than there are columns.
                    linearLayout.LayoutParameters = new LinearLayout.LayoutParams(_columnWidths[columnIndex], ViewGroup.LayoutParams.WrapContent);
                    row.AddView(linearLayout);

                    var holder = CreateHolder(input.ItemTypeID, ItemView as ViewGroup);

                    // Added straight to Items rather than through AddItem, so editing a stored row
                    // never raises NewRow.
                    row.Items.Add(holder);

                    // As in a new row, an edit to a stored record recalculates the totals.
                    holder.ValueChanged = (Input changedInput) =>
                    {
                        CalculateTotals();
                    };

                    holder.Set(input);

                    holder.Condense();

                    _items.Add(holder);

                    linearLayout.AddView(holder.ItemView);

                    columnIndex++;

                }
            }

            (_groupTable.ItemCollection as ObservableFormItemCollection).BindEvents();
            _groupTable.BuildTotals();
        }

        /// <summary>
        /// The sender is the GroupTableRow that raised Deleted; the row is removed only if the user
        /// confirms with Yes, while No or cancel leaves everything as it is.
        /// </summary>
        private void Delete_Click(object sender, EventArgs e)
        {
            new Android.App.AlertDialog.Builder(Context)
                .SetTitle("Delete record")
                .SetMessage("This record will be removed, do you wish to continue?")
                .SetIcon(Resource.Drawable.ic_dialog_alert)
                .SetCancelable(true)
                .SetNegativeButton("No", (s, se) => { return; })
                .SetPositiveButton("Yes", (s, se) =>
                {

                    DeleteRow(sender as GroupTableRow);

                })
            .Show();
        }

        /// <summary>
        /// Removes the row from the view, the model and _rows, then recomputes totals so the strip
        /// drops that row's values.
        /// </summary>
        private void DeleteRow(GroupTableRow gtr)
        {
            _table.RemoveView(gtr);
            _groupTable.DeleteRow(gtr.Row);
            _rows.Remove(gtr);
            // The row's holders no longer receive Clear or activity results.
            gtr.Items.ForEach(i => _items.Remove(i));
            CalculateTotals();
        }

        /// <summary>
        /// Every holder inherits this holder's Context, Editable state and Activity, fills its
        /// cell's width, gets 5px padding, and gets a fresh GUID string as its view Tag, so no two
        /// cells share a tag.
        /// </summary>
        public FormItemHolder CreateHolder(string itemTypeID, ViewGroup viewGroup)
        {
            var holder = FormItemHolderFactory.Create(itemTypeID, viewGroup);

            holder.Context = Context;
            holder.Editable = Editable;
            holder.Activity = Activity;

            holder.ItemView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            holder.ItemView.SetPadding(5, 5, 5, 5);
            holder.ItemView.Tag = System.Guid.NewGuid().ToString();

            return holder;
        }

        /// <summary>
        /// For each total column, sums that column's input value as a decimal over all rows whose
        /// model row holds items; for example, cells of 2 and 3.5 show "5.5".
        /// </summary>
        private void CalculateTotals()
        {
            if (!_calculateTotals) return;

            System.Console.WriteLine("calc totals");

            foreach (var item in _totals)
            {

                var total = 0m;

                foreach (var row in _rows)
                {

                    // Skips rows with no model row or an empty one, so indexing by column cannot
                    // fail on them.
                    if (row.Row == null || !row.Row.Items.Any()) continue;

                    var input = row.Row.Items[item.Key];
                    total += input.GetValue<decimal>();


                }


                // The text update is posted to the application's synchronization context, so the
                // label changes on the UI thread. Because total is declared per column, each
                // posted closure keeps its own sum.
                Android.App.Application.SynchronizationContext.Post(o =>
                {
                    item.Value.Text = total.ToString();

                }, null);

            }

        }
        /// <summary>
        /// Builds the totals strip below the table: one 25dp cell per column, with its width taken
        /// from _columnWidths, showing 0 for total columns and blank otherwise.
        /// </summary>
        private void ShowTotals()
        {
            var count = 0;

            var rect = new Rect();

            var totalRow = new GroupTableRow(Context);
            // Free-form table rows lead with a delete cell, so the totals strip adds one too to
            // stay aligned; ShowDelete is not called on it.
            if (_tableSetRows == 0)
            {
                totalRow.AddDelete();
            }
            totalRow.SetBackgroundColor(Color.ParseColor("#f5f5f5"));
            _totalsCollection.AddView(totalRow);

            foreach (var column in _groupTable.Columns)
            {
                var width = _columnWidths[count];
                var layoutParams = new LinearLayout.LayoutParams(width, (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Context.Resources.DisplayMetrics));

                var child = LayoutInflater.FromContext(Context).Inflate(Resource.Layout.item_total_column, totalRow, false);
                child.LayoutParameters = layoutParams;

                var childText = child.FindViewById<TextView>(Resource.Id.total);

                childText.Text = "";

                if (column.GetOption<bool>("total"))
                {
                    childText.Text = "0";
                    // Keyed by column index, which CalculateTotals uses to pick the same input out
                    // of each row's items.
                    _totals.Add(count, childText);
                }

                totalRow.AddView(child);

                count++;
            }

            var filler = LayoutInflater.FromContext(Context).Inflate(Resource.Layout.item_total_column, totalRow, false);
            filler.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            totalRow.AddView(filler);


        }

        /// <summary>
        /// Appends the blank trailing row; it joins the model only when one of its cells is first
        /// updated.
        /// </summary>
        private void AddRow()
        {
            var row = CreateRow();
            row.IsNew = true;
            row.AddDelete();

            // Child 0 of _table is the header, so ChildCount - 1 is this row's data index; with a
            // header and one stored row, the new row is index 1 and gets tinted.
            if ((_table.ChildCount - 1) % 2 != 0)
            {
                row.SetBackgroundColor(Color.ParseColor(_altRowColor));
            }

            _table.AddView(row);

            // On the first edit this adds the model row, rebinds events and calls Added on its
            // holders, which Added() skipped while the row was new. It then appends the next blank
            // row, which moves _newRow on.
            row.NewRow += (s, e) =>
            {
                _groupTable.AddRow(_newRow.Row);

                (_groupTable.ItemCollection as ObservableFormItemCollection).BindEvents();

                foreach (var i in _newRow.Items)
                {

                    i.Added();
                }

                AddRow();

            };

            // Set after the handler is attached; the handler reads _newRow when it fires, and that
            // is still this row because a row raises NewRow only once, before AddRow replaces it.
            _newRow = row;
            row.Deleted += Delete_Click;

            var groupRow = _groupTable.Build();
            _newRow.Row = groupRow;

            var columnIndex = 0;
            foreach (var column in _groupTable.Columns)
            {
                var input = FormItemCollection.GetInputFor(column.Question, null, false);

                var linearLayout = new LinearLayout(Context);
                linearLayout.LayoutParameters = new LinearLayout.LayoutParams(_columnWidths[columnIndex], ViewGroup.LayoutParams.MatchParent);
                row.AddView(linearLayout);

                var holder = CreateHolder(column.ItemTypeID, ItemView as ViewGroup);

                // AddItem hooks the holder's Updated event, so the first change takes the row out
                // of IsNew and raises NewRow.
                _newRow.AddItem(holder);

                groupRow.AddInput(input);

                // ValueChanged is assigned, not added to, so it replaces any handler already set
                // on the holder.
                holder.ValueChanged = (Input changedInput) =>
                {
                    CalculateTotals();
                };

                holder.Set(input);

                holder.Condense();

                linearLayout.AddView(holder.ItemView);

                _items.Add(holder);

                columnIndex++;
            }

            var filler = new LinearLayout(Context);
            filler.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            row.AddView(filler);

            _groupTable.BuildTotals();

            CalculateTotals();
        }

        /// <summary>
        /// Rows still marked IsNew are skipped; their holders get Added only once the row is
        /// committed in the NewRow handler.
        /// </summary>
        public override void Added()
        {
            base.Added();

            foreach (var row in _rows.Where(w => !w.IsNew))
            {
                row.Items.ForEach(i => i.Added());
            }
        }

        /// <summary>
        /// A LinearLayout row that pairs its model GroupRow with the holders drawn in it; it raises
        /// NewRow on the first edit of a new row and Deleted from its delete button.
        /// </summary>
        public class GroupTableRow : LinearLayout
        {
            public bool IsNew { get; set; }

            public bool IsUpdating { get; set; }

            public GroupRow Row { get; set; }

            public View Delete { get; set; }

            public List<FormItemHolder> Items { get; set; }

            public event EventHandler NewRow;

            public event EventHandler Deleted;

            public GroupTableRow(Android.Content.Context context) : base(context)
            {
                Items = new List<FormItemHolder>();
            }

            /// <summary>
            /// Constructor that Xamarin.Android calls when wrapping an existing Java instance.
            /// </summary>
            protected GroupTableRow(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
            {

            }

            /// <summary>
            /// Registers a holder and hooks its Updated event. Only the first update of a row still
            /// marked IsNew clears the flag, reveals delete and raises NewRow; later updates do
            /// nothing here.
            /// </summary>
            public void AddItem(FormItemHolder item)
            {
                item.Updated += (s, e) =>
                {
                    if (IsNew)
                    {
                        IsNew = false;
                        ShowDelete();
                        NewRow?.Invoke(this, EventArgs.Empty);
                    }
                };

                Items.Add(item);
            }

            /// <summary>
            /// Requires AddDelete first, since Delete is null until then.
            /// </summary>
            public void ShowDelete()
            {
                Delete.FindViewById(Resource.Id.deleteItem).Visibility = ViewStates.Visible;
            }

            /// <summary>
            /// Inflates the delete cell as the row's next child, so it must be called before the
            /// column cells are added for it to appear first; its button raises Deleted with the
            /// row as sender.
            /// </summary>
            public void AddDelete()
            {
                var view = LayoutInflater.FromContext(this.Context).Inflate(Resource.Layout.item_row_delete, this, false);

                view.FindViewById(Resource.Id.deleteItem).Click += (s, e) =>
                {
                    Deleted?.Invoke(this, EventArgs.Empty);
                };

                Delete = view;

                AddView(view);
            }
        }
    }
}
