/*
 * Lets the user capture a signature in SignatureActivity and shows it as a preview image. Tapping
 * the button builds a PNG path under the image storage directory and starts the activity, using
 * the input's ID as request code. OnActivityResult then either clears the preview and value, or
 * loads the returned file and stores its path. InputSet binds the SignatureItem and shows any
 * saved image, and Clear deletes the stored file.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.IO;
using System;
using System.IO;
using Android.Graphics;
using Android.App;
using Android.OS;
using Forms.Data;
using Forms.Mobile.Droid.Activities;
using Forms.Mobile.Components.FormItems.Inputs;
using Forms.Data.Services;
using Forms.Mobile.Droid.Extensions;

namespace Forms.Mobile.Droid.Core.FormItems
{
    public class SignatureHolder : FormItemHolder
    {
        private SignatureItem _input;

        public static SignatureHolder Create(ViewGroup vg)
        {
            var view = LayoutInflater.FromContext(vg.Context).Inflate(Resource.Layout.item_file, vg, false);
            return new SignatureHolder(view);
        }
        public SignatureHolder(View itemView) : base(itemView)
        {
            _signatureImage = itemView.FindViewById<ImageView>(Resource.Id.imageViewPreview);
            _signatureBtn = itemView.FindViewById<LinearLayout>(Resource.Id.smallLayout);

            _signatureBtn.Click += (s, e) =>
            {
                // Taps are ignored when the holder is not editable, even if the button is enabled.
                if (!Editable) return;

                var fileHelper = Xamarin.Forms.DependencyService.Get<IFileHelper>();

                var directory = new Java.IO.File(fileHelper.ImageStoragePath);

                // Creates the storage directory on first use so the activity has somewhere to
                // write its file.
                if (!directory.Exists()) directory.Mkdirs();

                Intent intent = new Intent(Context, typeof(SignatureActivity));
                // Reuses the stored file name when one exists; otherwise a new name is built from
                // a hyphen-free GUID and the local time, ending in ".png". If the stored value is
                // an absolute path, Path.Combine returns it unchanged.
                intent.PutExtra("filePath", System.IO.Path.Combine(directory.AbsolutePath, !string.IsNullOrEmpty(_input.GetValue()) ? _input.GetValue() : Guid.NewGuid().ToString("N") + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png"));
                // The holder's context may be a wrapper, so the hosting activity is found by
                // unwrapping it.
                var activity = ScanForActivity(Context);
                if (activity != null)
                {
                    // Marks this holder as the one awaiting a result, so OnActivityResult ignores
                    // results it did not start.
                    _signing = true;
                    activity.StartActivityForResult(intent, _input.ID);
                }
            };
        }

        public override void Condense()
        {
            base.Condense();
            ItemView.FindViewById(Resource.Id.filesHeading).SetPadding(0, 0, 0, 0);
        }

        /// <summary>
        /// Follows BaseContext through nested ContextWrapper layers until an Activity is found;
        /// returns null if the chain ends without one.
        /// </summary>
        private Activity ScanForActivity(Context context)
        {
            if (context is Activity)
                return context as Activity;
            else if (context is ContextWrapper)
                return ScanForActivity(((ContextWrapper)context).BaseContext);

            return null;
        }

        public override void OnActivityResult(int requestCode, [global::Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            // All three must hold: the request code is this input's ID, this holder started the
            // activity, and the user confirmed.
            if (requestCode == _input.ID && _signing && resultCode == Result.Ok)
            {
                _signing = false;
                // A missing cleared flag counts as cleared.
                var cleared = data.GetBooleanExtra("cleared", true);
                if (cleared)
                {
                    ClearImage();
                    _input.SetValue("");
                }
                else
                {
                    var file = data.GetStringExtra("file");
                    LoadImage(file);
                    _input.SetValue(file);
                }
            }
        }

        public override void InputSet()
        {
            _input = Input as SignatureItem;
            if (_input == null)
            {
                throw new ArgumentException("input must be of type TextInput.");
            }
            _input.OptionChanged = OptionChanged;

            if (!string.IsNullOrWhiteSpace(_input.GetValue()))
            {
                LoadImage(_input.GetValue());
            }

            SetStates();
        }

        public override void Clear()
        {
            // Deletes the signature file only when a path is stored; the item's value itself is
            // left as it is.
            if (!string.IsNullOrWhiteSpace(_input.GetValue()))
            {
                Xamarin.Forms.DependencyService.Get<IFileHelper>().DeleteFile(_input.GetValue());
            }
        }

        private void LoadImage(string filePath)
        {
            var decodedBitmap = global::Android.Graphics.BitmapFactory.DecodeFile(filePath);

            _signatureImage.SetImageBitmap(decodedBitmap);
        }

        public override void Added()
        {
            base.Added();
        }

        private void ClearImage()
        {
            _signatureImage.SetImageBitmap(null);
        }

        private void SetStates()
        {
            // Only IsEnabled is used here; the editable check happens in the click handler.
            _signatureBtn.Enabled = _input.IsEnabled;
            ItemView.Visibility = _input.IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }

        private void OptionChanged(string option)
        {
            Logger.Debug($"{_input.GetTitle()} [Signature] Option changed {option}");
            if (!option.Equals("value"))
            {
                SetStates();
            }
        }

        private ImageView _signatureImage;
        private LinearLayout _signatureBtn;
        private bool _signing;
        private bool _laidOut;
    }
}
