/*
 * Edits one photo path. OnCreate either starts the camera at once, when the capture extra is set,
 * or shows the file at imagePath. Each capture, first or retake, writes to the file kept in
 * _capture. OnActivityResult then either adopts that file and returns, or deletes it. Return hands
 * back the current path with a delete flag, so the caller decides what happens to the file.
 */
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
    /// The photo of a single-image question: takes it with the camera, shows it, and when editable
    /// retakes or deletes it. The result carries the photo's path and whether to delete it.
    /// </summary>
    [Activity(Label = "Image", Theme = "@style/AppTheme")]
    public class ImageViewer : AppCompatActivity
    {
        private IFileHelper _fileHelper;
        private string _imagePath;
        /// <summary>
        /// The file from the latest ImageManager.Capture call, replaced on each retake.
        /// </summary>
        private Java.IO.File _capture;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.image_viewer);

            _fileHelper = DependencyService.Get<IFileHelper>();
            _imagePath = Intent.GetStringExtra("imagePath");

            FindViewById<TextView>(Resource.Id.description).Text = Intent.GetStringExtra("description");

            var editable = Intent.GetBooleanExtra("editable", false) ? ViewStates.Visible : ViewStates.Gone;
            var retake = FindViewById(Resource.Id.retake);
            var delete = FindViewById(Resource.Id.delete);
            retake.Visibility = editable;
            delete.Visibility = editable;
            retake.Click += (s, e) => _capture = ImageManager.Capture(this, _fileHelper);
            // Delete removes no file here; it returns the current path with delete set to true.
            delete.Click += (s, e) => Return(true);

            if (Intent.GetBooleanExtra("capture", false))
            {
                _capture = ImageManager.Capture(this, _fileHelper);
            }
            else
            {
                FindViewById<ImageView>(Resource.Id.image).SetImageBitmap(BitmapFactory.DecodeFile(_imagePath));
            }
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                // A retaken photo replaces the old one, whose file is no longer needed.
                if (_imagePath != null)
                {
                    _fileHelper.DeleteFile(_imagePath);
                }

                _imagePath = _capture.AbsolutePath;
                Return(false);
                return;
            }

            // A cancelled capture's file is unused, so it is deleted, and the earlier photo, if
            // there is one, stays.
            _fileHelper.DeleteFile(_capture.AbsolutePath);

            // With no earlier photo, as after cancelling the first capture, the activity closes
            // without setting a result. Otherwise the old photo stays on screen.
            if (_imagePath == null)
            {
                Finish();
            }
        }

        private void Return(bool delete)
        {
            var data = new Intent();
            data.PutExtra("imagePath", _imagePath);
            data.PutExtra("delete", delete);
            SetResult(Result.Ok, data);
            Finish();
        }
    }
}
