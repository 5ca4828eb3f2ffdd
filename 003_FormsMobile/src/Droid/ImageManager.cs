/*
 * Creates empty, uniquely named JPEG files in the file helper's image storage folder and starts
 * the camera to fill one. Capture creates the file first, passes its content URI as the camera's
 * output, and returns the file so the caller can read it when the activity result arrives.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Provider;
using AndroidX.Core.Content;
using Forms.Data;
using Java.IO;
using System;

namespace Forms.Mobile.Droid
{
    public class ImageManager
    {
        static File ImageStorage(IFileHelper fileHelper)
        {
            return new File(fileHelper.ImageStoragePath);
        }

        public static File NewImageFile(Context context, IFileHelper fileHelper)
        {
            File path = ImageStorage(fileHelper);
            if (!path.Exists())
            {
                // Mkdirs also creates any missing parent folders of the storage path.
                path.Mkdirs();
            }

            var hasPermissionRead = ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted;
            var hasPermissionWrite = ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted;

            // The name joins a 32-hex-digit GUID with local time as yyyyMMdd_HHmmss, so two
            // captures in the same second still get different names.
            File file = new File(path.AbsolutePath, $"{Guid.NewGuid().ToString("N")}_{DateTime.Now.ToString("yyyyMMdd_HHmmss")}.jpg");
            file.CreateNewFile();
            return file;
        }

        /// <summary>
        /// Starts the camera on a new image file, which it fills when the activity's result is OK.
        /// </summary>
        public static File Capture(Activity activity, IFileHelper fileHelper)
        {
            var file = NewImageFile(activity, fileHelper);

            var intent = new Intent(MediaStore.ActionImageCapture);
            // The authority is the package name plus ".fileprovider" and must match the provider
            // declared for the app. Request code 1 identifies this capture in OnActivityResult.
            intent.PutExtra(MediaStore.ExtraOutput, FileProvider.GetUriForFile(activity, activity.PackageName + ".fileprovider", file));
            activity.StartActivityForResult(intent, 1);
            return file;
        }
    }
}
