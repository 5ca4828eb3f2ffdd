/*
 * Keeps the working list of photo paths in _images, and LoadImages rebuilds the image strip from
 * it after every add or removal. The add button starts a capture that writes to the file held in
 * _capture. OnActivityResult then either appends that path or deletes the unused file. Removed
 * paths are only collected in _removed until Done, which deletes their files and returns the
 * remaining list as the images extra.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Forms.Data;
using Xamarin.Forms;

namespace Forms.Mobile.Droid.Activities
{
    /// <summary>
    /// The photos of a multi-image question: when editable, photos are taken up to the question's
    /// maximum (none means no limit) and removed with a tap. Done returns the whole list and deletes
    /// the files of removed photos.
    /// </summary>
    [Activity(Label = "Images", Theme = "@style/AppTheme")]
    public class ImageLibraryActivity : AppCompatActivity
    {
        private IFileHelper _fileHelper;
        private List<string> _images;
        /// <summary>
        /// These paths are off the list, but their files stay on disk until Done, so leaving the
        /// screen another way keeps them.
        /// </summary>
        private readonly List<string> _removed = new List<string>();
        private int _imageCount;
        private bool _editable;
        /// <summary>
        /// The file handed back by ImageManager.Capture, read in OnActivityResult to add or delete
        /// the photo.
        /// </summary>
        private Java.IO.File _capture;
        private LinearLayout _imageList;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.image_library);

            _fileHelper = DependencyService.Get<IFileHelper>();
            _images = Intent.GetStringArrayListExtra("images")?.ToList() ?? new List<string>();
            _imageCount = Intent.GetIntExtra("imageCount", 0);
            _editable = Intent.GetBooleanExtra("editable", false);
            _imageList = FindViewById<LinearLayout>(Resource.Id.images);

            FindViewById<TextView>(Resource.Id.description).Text = Intent.GetStringExtra("description");

            var add = FindViewById(Resource.Id.add);
            add.Visibility = _editable ? ViewStates.Visible : ViewStates.Gone;
            add.Click += (s, e) => Capture();

            FindViewById(Resource.Id.accept).Click += (s, e) =>
            {
                _removed.ForEach(f => _fileHelper.DeleteFile(f));

                var data = new Intent();
                data.PutStringArrayListExtra("images", _images);
                SetResult(Result.Ok, data);
                Finish();
            };

            LoadImages();
        }

        private void Capture()
        {
            // With imageCount 3 and three photos listed, the toast shows and no camera starts.
            // With imageCount 0 the first test fails, so any number may be taken.
            if (_imageCount > 0 && _images.Count >= _imageCount)
            {
                Toast.MakeText(this, $"No more than {_imageCount} images.", ToastLength.Short).Show();
                return;
            }

            _capture = ImageManager.Capture(this, _fileHelper);
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                // Only the result code decides here: a successful capture's path is added and the
                // strip is redrawn.
                _images.Add(_capture.AbsolutePath);
                LoadImages();
            }
            else
            {
                // A cancelled or failed capture leaves a file that is not in the list, so it is
                // deleted here.
                _fileHelper.DeleteFile(_capture.AbsolutePath);
            }
        }

        private void LoadImages()
        {
            // Every view is cleared and rebuilt, decoding each file again, so the strip's order
            // follows _images.
            _imageList.RemoveAllViews();

            foreach (var image in _images)
            {
                var view = new ImageView(this) { Id = Resource.Id.image };
                view.SetImageBitmap(BitmapFactory.DecodeFile(image));

                if (_editable)
                {
                    // Each tap handler holds its own path. Remove drops the first equal entry, and
                    // then the strip is rebuilt.
                    view.Click += (s, e) =>
                    {
                        _images.Remove(image);
                        _removed.Add(image);
                        LoadImages();
                    };
                }

                _imageList.AddView(view);
            }
        }
    }
}
