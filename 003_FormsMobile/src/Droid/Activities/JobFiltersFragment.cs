/*
 * Shows the current user's job filters in a bottom sheet and saves any edits when the sheet
 * closes. OnViewCreated sizes the sheet and wires the close and add buttons. It then loads headers
 * and saved filters from the database into a JobFilterAdapter, and only afterwards attaches that
 * adapter to the list. The loaded filters stay in _filters as a baseline, which OnDismiss compares
 * by JobFilterID with the adapter's current list before raising Dismissed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Forms.Data;
using Forms.Data.Entities.Models;
using Forms.Data.Services;
using Google.Android.Material.BottomSheet;
using Xamarin.Essentials;

namespace Forms.Mobile.Droid.Activities
{
    public class JobFiltersFragment : BottomSheetDialogFragment
    {
        private JobFilterAdapter _filterAdapter;
        /// <summary>
        /// Filters as loaded from the database, used by OnDismiss as the baseline for its
        /// comparison.
        /// </summary>
        private List<JobFilterModel> _filters;
        /// <summary>
        /// Headers that can be filtered on; the add button checks this field before doing anything.
        /// </summary>
        private List<JobDetailsHeaderModel> _headers;
        /// <summary>
        /// Raised last in OnDismiss, after every delete and save has been awaited.
        /// </summary>
        public Action Dismissed { get; set; }


        public override void OnCreate(Bundle savedInstanceState)
        {
            
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) =>
            inflater.Inflate(Resource.Layout.FragmentJobFilters, container, false);

        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Two thirds of the display height in pixels, truncated; for example, a 1920 px
            // display gives 1267.
            int sheetHeight = (int) (DeviceDisplay.MainDisplayInfo.Height * .66);
            var layoutParams = new CoordinatorLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, sheetHeight);
            var container = view.FindViewById<LinearLayout>(Resource.Id.dialogContainer);
            container.LayoutParameters = layoutParams;

            view.FindViewById(Resource.Id.closeButton).Click += (s, e) => Dismiss();
            view.FindViewById(Resource.Id.addFilterButton).Click += (s, e) =>
            {
                // _headers is assigned only after the awaited loads below, so a tap before those
                // loads have finished is ignored.
                if (_headers == null)
                {
                    return;
                }

                // An empty header list shows an alert instead of adding a filter row.
                if (!_headers.Any())
                {
                    new AlertDialog.Builder(Context)
                        .SetMessage("No Job Details available to filter.")
                        .SetTitle("Apply Filter")
                        .Show();
                    
                    return;
                }
                    
                _filterAdapter.AddFilter();
            };

            var rv = view.FindViewById<RecyclerView>(Resource.Id.rv);
            rv.SetLayoutManager(new LinearLayoutManager(Context));
            _filterAdapter = new JobFilterAdapter();
            // After the filter count changes, the list scrolls to the last row; for example, a
            // count of 3 scrolls to position 2.
            _filterAdapter.FilterCountUpdated = cnt => rv.ScrollToPosition(cnt - 1);

            var headers = await DatabaseManager.Database.Jobs.GetAvailableJobDetailHeadersFor(Identity.Current.UserID);
            _filterAdapter.SetHeaders(headers.Select(s => s.Header));

            _filters = await DatabaseManager.Database.Jobs.GetFiltersForAsync(Identity.Current.UserID);
            _filterAdapter.SetFilters(_filters);

            _headers = await DatabaseManager.Database.Jobs.GetAvailableJobDetailHeadersFor(Identity.Current.UserID);

            // The adapter is attached only after its headers and filters are set, so the list
            // first appears already filled.
            rv.SetAdapter(_filterAdapter);
        }

        public override async void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);

            List<JobFilterModel> newFilters = _filterAdapter.GetFilters();

            // Dismissed before the load in OnViewCreated finished: nothing was loaded, so nothing
            // is deleted or replaced.
            if (_filters == null)
            {
                _filters = new List<JobFilterModel>();
            }

            // Example: loaded IDs {1, 2} and adapter IDs {2, 5} give 1 to delete, 2 to update and
            // 5 to create.
            var filtersToDelete = _filters.Where(a => !newFilters.Any(nf => nf.JobFilterID == a.JobFilterID));
            var filtersToUpdate = _filters.Where(a => newFilters.Any(nf => nf.JobFilterID == a.JobFilterID));
            var filtersToCreate = newFilters.Where(a => !_filters.Any(f => f.JobFilterID == a.JobFilterID));

            foreach (JobFilterModel filter in filtersToDelete)
                await DatabaseManager.Database.Jobs.DeleteFilterAsync(filter);

            // Updates and creations both use InsertOrReplaceFilterAsync. The update set holds the
            // objects from _filters, not the adapter's, so what is written for an existing ID is
            // what that object holds at this point.
            foreach (JobFilterModel filter in filtersToUpdate.Concat(filtersToCreate))
                await DatabaseManager.Database.Jobs.InsertOrReplaceFilterAsync(filter);

            Dismissed?.Invoke();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);

            dialog.ShowEvent += (s, e) =>
            {
                // BottomSheetDialogFragment builds a BottomSheetDialog, which exposes the Behavior
                // used below.
                var bottomSheetDialog = dialog as BottomSheetDialog;
                
                
                // Skipping the collapsed state, together with the expanded state below, makes the
                // sheet open at full height and close without stopping at a collapsed height.
                bottomSheetDialog.Behavior.SkipCollapsed = true;
                bottomSheetDialog.Behavior.State = BottomSheetBehavior.StateExpanded;
            };

            return dialog;
        }
    }
}
