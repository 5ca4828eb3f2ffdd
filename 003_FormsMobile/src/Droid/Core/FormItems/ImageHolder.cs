/*
 * Shows an image form item as a row of thumbnails and passes capture and browsing to other
 * activities. A tap on the row opens a library activity when the item allows several images, or a
 * single-image viewer when it allows one. Either activity is started with the item's ID as request
 * code. OnActivityResult reads the returned paths into _images, writes them into the item as one
 * comma-joined string and redraws the row. InputSet splits that stored string back into _images.
 * On a background task it then waits for the row to be measured, works out how many square
 * thumbnails fit, and loads them on the main thread.
 */
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Forms.Data;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Mobile.Droid.Activities;
using Forms.Mobile.Droid.Extensions;
using Forms.Mobile.Droid.Utilities;
using Java.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using AndroidX.Core.Content;
using Forms.Data.Services;

namespace Forms.Mobile.Droid.Core.FormItems
{
	public class ImageHolder : FormItemHolder
	{
		LinearLayout _imageCollection;
		ImageButton _capture;
		ImageItem _input;
		FormImageFilter _filenameFilter;
		List<string> _images;
		IFileHelper _fileHelper;
		/// <summary>
		/// Number of thumbnail slots in the row, found as row width divided by row height; it stays
		/// 0 until the row has been measured.
		/// </summary>
		int _imageCount;
		/// <summary>
		/// Set by the tap handler so that OnActivityResult only accepts a result this holder asked
		/// for.
		/// </summary>
		bool _takingImage;
		string _photoPath;

		public static ImageHolder Create(ViewGroup vg)
		{
			var view = LayoutInflater.From(vg.Context).Inflate(Resource.Layout.FormItemImage, vg, false);
			return new ImageHolder(view);
		}

		public ImageHolder(View itemView) : base(itemView)
		{
			_images = new List<string>();

			_imageCollection = itemView.FindViewById<LinearLayout>(Resource.Id.imageItemCollection);
			// Both branches reuse the item's ID as the request code, which OnActivityResult checks
			// against.
			_imageCollection.Click += delegate
			{
				_takingImage = true;
				_photoPath = null;

				if (_input.Multiple)
				{

					var intent = new Intent(Context, typeof(ImageLibraryActivity));
					intent.PutExtra("editable", Editable);
					intent.PutExtra("description", _input.GetTitle());
					intent.PutExtra("imageCount", _input.MaxImages);
					// The library activity gets the current path list and the maximum image count,
					// and returns the edited list under the same "images" key.
					intent.PutStringArrayListExtra("images", _images);

					Activity.StartActivityForResult(intent, _input.ID);
				}
				else
				{

					// The single-image viewer opens only if camera permission is already granted;
					// otherwise the tap does nothing.
					if (ContextCompat.CheckSelfPermission(Context, Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted)
					{
						var intent = new Intent(Context, typeof(ImageViewer));
						intent.PutExtra("description", _input.GetTitle());

						if (_images.Any())
							intent.PutExtra("imagePath", _images[0]);

						// A read-only item with no image opens nothing; "capture" is true only
						// when there is no image yet to show.
						if (_images.Any() || Editable)
						{

							intent.PutExtra("capture", !_images.Any());
							intent.PutExtra("editable", Editable);

							Activity.StartActivityForResult(intent, _input.ID);
						}
					}
				}
			};

			_fileHelper = Xamarin.Forms.DependencyService.Get<IFileHelper>();
		}

		public override void InputSet()
		{
			_input = Input as ImageItem;

			if (_input == null)
				throw new ArgumentException();

			_input.OptionChanged = OptionChanged;

			// An empty or blank value leaves _images as it was, which is the empty list from the
			// constructor.
			if (!string.IsNullOrWhiteSpace(_input.GetValue()))
				_images = _input.GetValue().Split(',').ToList();


			// This runs off the main thread because the wait below is a spinning loop that would
			// otherwise block layout.
			System.Threading.Tasks.Task.Run(async () =>
			{
				//There is an issue on the renderer to get the size of the parent view correctly.  Wait for it to be set correctly
				if (_imageCount == 0)
				{
					var stopwatch = new System.Diagnostics.Stopwatch();
					stopwatch.Start();
					// Spins for up to 2000 ms until the row has a non-zero width and height.
					while (_imageCollection.Width == 0 || _imageCollection.Height == 0)
					{
						if (stopwatch.ElapsedMilliseconds >= 2000)
							break;
					}
					stopwatch.Stop();

					if (_imageCollection.Height > 0)
						_imageCount = Math.Max(1, _imageCollection.Width / _imageCollection.Height);
				}

				// View changes must happen on the main thread, so loading is posted back there.
				MainThread.BeginInvokeOnMainThread(() => LoadImages());
			});

			SetStates();
		}

		public override void Condense()
		{
			ItemView.FindViewById(Resource.Id.formItemCard).SetPadding(0, 0, 0, 0);
			var layout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			layout.SetMargins(0, 0, 0, 0);

			ItemView.LayoutParameters = layout;
			ItemView.FindViewById(Resource.Id.formItemCard).LayoutParameters = layout;
			base.Condense();
		}

		Java.IO.File ImageStorage()
			=> new Java.IO.File(_fileHelper.ImageStoragePath);

		void LoadImages()
		{
			_imageCollection.RemoveAllViews();
			// A full row is centred; a partly filled row is only centred vertically.
			_imageCollection.SetGravity(_images.Count >= _imageCount ? GravityFlags.Center : GravityFlags.CenterVertical);

			var count = 0;
			foreach (var item in _images)
			{
				// count only counts images that loaded, so a missing file gives its slot to the
				// next path.
				if (count == _imageCount)
					break;

				// Example: 5 paths and 3 slots give expand true for each image, and the third
				// loaded image gets the count overlay.
				var success = LoadImage(item, _images.Count >= _imageCount, (count == _imageCount - 1 && _images.Count > _imageCount));

				if (success)
					count += 1;
			}

			// The capture placeholder appears only when there are no paths; if every file is
			// missing, the row stays blank.
			if (!_images.Any())
				ShowTakePhotoIcon();
		}

		void ShowTakePhotoIcon()
		{
			var layout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			layout.SetMargins(5, 5, 5, 5);

			var icon = new global::Android.Widget.TextView(Context)
			{
				LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
				Text = "\uF030", //camera_enhance
				TextSize = 30
			};
			icon.Typeface = Context.Resources.GetFont(Resource.Font.material_icons_outlined);

			var text = new global::Android.Widget.TextView(Context)
			{
				LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
				Text = "Capture",
				TextSize = 16
			};

			var linearLayout = new LinearLayout(Context)
			{
				LayoutParameters = layout,
				Orientation = Android.Widget.Orientation.Vertical
			};

			linearLayout.SetGravity(GravityFlags.Center);
			linearLayout.AddView(icon);
			linearLayout.AddView(text);

			_imageCollection.AddView(linearLayout);
		}

		bool LoadImage(string filePath, bool expand = false, bool showCount = false)
		{
			var file = new Java.IO.File(filePath);

			if (!file.Exists())
				return false;

			//For image loading - https://developer.android.com/topic/performance/graphics/load-bitmap
			var options = new BitmapFactory.Options() { InSampleSize = 8 };

			// 100 dp in pixels; for example, density 2.0 gives 200 px, used for the height and for
			// the width of unexpanded thumbnails.
			var size = (int)Math.Round(100f * Context.Resources.DisplayMetrics.Density);
			var bitmap = BitmapFactory.DecodeFile(file.AbsolutePath, options);
			var exif = new ExifInterface(file.AbsolutePath);
			// Applies the EXIF orientation so photos appear upright; a photo without the tag gives
			// 0 and is left as it is.
			int.TryParse(exif.GetAttribute(ExifInterface.TagOrientation), out var rotation);
			bitmap = BitmapUtil.RotateBitmap(bitmap, (Android.Media.Orientation)rotation);

			// When expanded, weight 1 lets the thumbnails share the row width equally; otherwise
			// each one is a fixed square.
			var layout = new LinearLayout.LayoutParams(expand ? ViewGroup.LayoutParams.MatchParent : size, size);
			layout.RightMargin = (int)Math.Round(3f * Context.Resources.DisplayMetrics.Density);
			layout.LeftMargin = (int)Math.Round(3f * Context.Resources.DisplayMetrics.Density);

			if (expand)
				layout.Weight = 1;

			var imageView = new ImageView(Context)
			{
				LayoutParameters = layout
			};
			imageView.SetImageBitmap(bitmap);
			imageView.SetScaleType(ImageView.ScaleType.CenterCrop);
			imageView.Tag = file.AbsolutePath;

			if (showCount)
			{
				// The last visible slot is wrapped in a RelativeLayout and covered by a
				// semi-transparent white layer that holds the overflow count.
				var relativeLayout = new RelativeLayout(Context);
				relativeLayout.LayoutParameters = layout;
				relativeLayout.AddView(imageView);

				var transparent = new RelativeLayout(Context);
				transparent.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
				transparent.SetGravity(GravityFlags.Center);
				transparent.SetBackgroundColor(Color.ParseColor("#aaffffff"));
				relativeLayout.AddView(transparent);

				var text = new TextView(Context);
				// Example: 5 images and 3 slots give "2+", which counts the images beyond the
				// visible slots.
				text.Text = $"{_images.Count - _imageCount}+";
				text.TextSize = 50;
				transparent.AddView(text);

				_imageCollection.AddView(relativeLayout);
			}
			else
			{
				_imageCollection.AddView(imageView);
			}

			return true;
		}

		public override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
		{
			// A result with another request code, one this holder did not start, or a cancelled
			// result skips the update, but the flag is still reset and the row redrawn.
			if (requestCode == _input.ID && _takingImage && resultCode == Android.App.Result.Ok)
			{
				if (_input.Multiple)
				{
					var images = data.GetStringArrayListExtra("images");
					// A missing list from the library activity is treated as no images.
					_images = images?.ToList() ?? new List<string>();
				}
				else
				{
					var image = data.GetStringExtra("imagePath");
					// A single item holds at most one path; on "delete" the returned file is
					// removed from storage and the list stays empty.
					_images.Clear();

					if (data.GetBooleanExtra("delete", false))
					{
						_fileHelper.DeleteFile(image);
					}
					else
					{
						_images.Add(image);
					}
				}

				UpdateImageReferences();
			}

			_takingImage = false;
			LoadImages();
		}

		void UpdateImageReferences()
		{
			if (_images == null || !_images.Any())
			{
				_input.SetValue("");
				return;
			}

			// Joins the paths with commas, the form that InputSet splits back apart.
			_input.SetValue(_images.Aggregate((a, b) => $"{a},{b}"));
		}

		public override void Clear()
		{
			// Deletes every stored image file; the path list and the item's value are left as they
			// are.
			_images.ForEach(i => _fileHelper.DeleteFile(i));
		}

		private void SetStates()
		{
			ItemView.Visibility = _input.IsVisible ? ViewStates.Visible : ViewStates.Gone;
		}

		private void OptionChanged(string option)
		{
			Logger.Debug($"{_input.GetTitle()} [Image] Option changed {option}");
			// Value changes are ignored here; other option changes only refresh visibility.
			if (!option.Equals("value"))
			{
				SetStates();
			}
		}
	}

	public class FormImageFilter : Java.Lang.Object, IFilenameFilter
	{
		readonly int _formID;
		readonly int _questionID;

		public FormImageFilter(int formID, int questionID)
		{
			_formID = formID;
			_questionID = questionID;
		}

		/// <summary>
		/// Prefix test on the upper-cased name; for form 12 and question 3 it accepts "f12_q3.jpg",
		/// and also "F12_Q30.jpg".
		/// </summary>
		public bool Accept(File dir, string name)
		{
			return name.ToUpper().StartsWith($"F{_formID}_Q{_questionID}");
		}
	}
}
