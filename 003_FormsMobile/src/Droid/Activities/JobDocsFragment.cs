using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Forms.Common.Jobs;
using Forms.Data.Entities;
using Forms.Mobile.Droid.Adapters;

namespace Forms.Mobile.Droid.Activities
{
	/// <summary>
	/// Handles loading the JobDocsFragment within the JobActivity and loading the specified jobs documentation.
	/// Not to be confused with a forms files or submission PDF, job documents are a collection of docs that the employee of the
	/// company needs to read/sign off on before starting the job.
	/// </summary>
	public class JobDocsFragment : Fragment
	{
		private DocumentManager _documentManager;
		private int _scheduleID;
		private JobDocumentAdapter _docAdapter;
		private RecyclerView _list;
		private View _empty;
		private JobEntity _job;

		public static JobDocsFragment CreateInstance(int scheduleID)
		{
			var fragment = new JobDocsFragment();
			var bundle = new Bundle();
			bundle.PutInt("ScheduleID", scheduleID);
			fragment.Arguments = bundle;
			return fragment;
		}

		/// <summary>
		/// This is async void, so _job may still be null if an item is clicked before the load
		/// finishes; a click reads the job from its document instead.
		/// </summary>
		public override async void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			_documentManager = new DocumentManager();
			_scheduleID = Arguments.GetInt("ScheduleID", 0);

			_docAdapter = new JobDocumentAdapter(_scheduleID);
			// Adding the handler here, before OnCreateView attaches the adapter, means each click
			// opens the file and marks it read.
			_docAdapter.ItemClick += async (s, e) =>
			{
				await LoadDocument(e.Document);
			};

			_job = await JobEntity.GetForScheduleAsync(_scheduleID);
			
		}

		private async System.Threading.Tasks.Task LoadDocument(JobDocumentOVModel doc)
		{
			var url = _documentManager.GetJobDocumentUrl(Activity, doc.JobID, doc.StoredFileName);
			var extension = Path.GetExtension(url.Path);
			// Drops the leading dot, for example ".pdf" becomes "pdf"; a path with no extension
			// gives "".
			extension = extension.TrimStart('.');
			string mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
			var intent = new Intent(Intent.ActionView);
			intent.SetDataAndType(url, mimeType);
			// NoHistory keeps the viewer off the back stack. The read grant lets the viewer open
			// the file URI.
			intent.AddFlags(ActivityFlags.NoHistory);
			intent.AddFlags(ActivityFlags.GrantReadUriPermission);
			Activity.StartActivity(intent);

			// The document is recorded as read once the viewer is launched, not after it is
			// closed. This is what the Start check depends on.
			await JobEntity.ReadDocumentAsync(_scheduleID, doc.FileName);
		}

		public override async void OnResume()
		{
			base.OnResume();

			// Reloaded on each resume so the read state and the empty view stay current.
			await _docAdapter.LoadDocumentsForScheduleAsync();

			// show the empty view when there are no documents
			_empty.Visibility = _docAdapter.Documents.Any() ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
		}

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_job_docs, container, false);

			_list = view.FindViewById<RecyclerView>(Resource.Id.list);
			_list.SetLayoutManager(new LinearLayoutManager(Context));
			_list.SetAdapter(_docAdapter);

			_empty = view.FindViewById(Resource.Id.empty);

			return view;
		}

		
	}
}
