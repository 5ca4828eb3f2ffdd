/*
 * Stores, locates, lists and deletes documents on the device. Job files go under a "Jobs" folder
 * and form files under a "Forms" folder of the file helper's document storage path, with one
 * subfolder per numeric ID. Callers store bytes by ID and file name, then ask for a URI to hand to
 * other apps, or for the files in an ID's folder. Paths are rebuilt from the storage root on each
 * call, and the file helper is the only state held between calls.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using Forms.Data;
using Java.IO;
using Java.Nio;
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Forms.Mobile.Droid.DocumentManager))]

namespace Forms.Mobile.Droid
{
    public class DocumentManager : IDocumentManager
    {
        /// <summary>
        /// Resolved once when the manager is created; every method below reads its storage root or
        /// writes and lists files through it.
        /// </summary>
        IFileHelper _fm = DependencyService.Get<IFileHelper>();
        /// <summary>
        /// Recomputed on each access. With a root of R this gives R/Jobs, so job 42 with "a.pdf" is
        /// stored at R/Jobs/42/a.pdf.
        /// </summary>
        string _jobDocumentPath { get { return System.IO.Path.Combine(_fm.DocumentStoragePath, "Jobs"); } }
        string _formDocumentPath { get { return System.IO.Path.Combine(_fm.DocumentStoragePath, "Forms"); } }

        public void StoreJobDocument(int jobID, string fileName, byte[] data)
        {
            string path = System.IO.Path.Combine(_jobDocumentPath, jobID.ToString());
            // CreateDirectory does nothing when the folder already exists, so repeated stores for
            // the same job reuse the folder.
            Directory.CreateDirectory(path);
            _fm.CreateFile(System.IO.Path.Combine(path, fileName), data);
        }

        /// <summary>
        /// Builds the URI for a stored job file from its ID and name, without checking that the
        /// file exists.
        /// </summary>
        public Android.Net.Uri GetJobDocumentUrl(Context context, int jobID, string filename)
        {
            var path = System.IO.Path.Combine(_jobDocumentPath, jobID.ToString(), filename);
            Java.IO.File file = new Java.IO.File(path);

            if ((int)Build.VERSION.SdkInt > 23)
                return FileProvider.GetUriForFile(context, "com.triangle.form.fileprovider", file);
            else
                return Android.Net.Uri.FromFile(file);
        }

        public Android.Net.Uri GetFormDocumentUrl(Context context, int formID, string filename)
        {
            var path = System.IO.Path.Combine(_formDocumentPath, formID.ToString(), filename);
            Java.IO.File file = new Java.IO.File(path);

            if ((int)Build.VERSION.SdkInt > 23)
                return FileProvider.GetUriForFile(context, "com.triangle.form.fileprovider", file);
            else
                return Android.Net.Uri.FromFile(file);
        }

        public bool HasFormDocuments(int formID)
        {
            var path = System.IO.Path.Combine(_formDocumentPath, formID.ToString());

            // A form that never had a document stored has no folder, and that counts as having no
            // documents.
            if (!Directory.Exists(path))
            {
                return false;
            }

            return _fm.GetFilesInDirectory(path).Any();
        }

        public string[] FormDocuments(int formID)
        {
            var path = System.IO.Path.Combine(_formDocumentPath, formID.ToString());
            // Returns null rather than an empty array when the form's folder is missing, so
            // callers must check for null.
            if (!Directory.Exists(path))
            {
                return null;
            }

            return _fm.GetFilesInDirectory(path);
        }

        /// <summary>
        /// Removes only the files directly inside the job's folder. The folder itself and any
        /// subfolders stay in place, and a missing folder is not an error.
        /// </summary>
        public void DeleteJobDocuments(int jobID)
        {
            string path = System.IO.Path.Combine(_jobDocumentPath, jobID.ToString());
            if (!Directory.Exists(path))
            {
                return;
            }

            string[] files = Directory.GetFiles(path);
            foreach(string file in files)
            {
                // GetFiles returns full paths, and Path.Combine returns its second argument when
                // that argument is rooted, so each listed file itself is deleted.
                System.IO.File.Delete(System.IO.Path.Combine(path, file));
            }
        }

        public void StoreFormDocument(int formID, string fileName, byte[] data)
        {
            string path = System.IO.Path.Combine(_formDocumentPath, formID.ToString());
            Directory.CreateDirectory(path);
            _fm.CreateFile(System.IO.Path.Combine(path, fileName), data);
        }

        /// <summary>
        /// Works like DeleteJobDocuments, but on the form's folder under "Forms".
        /// </summary>
        public void DeleteFormDocuments(int formID)
        {
            string path = System.IO.Path.Combine(_formDocumentPath, formID.ToString());
            if (!Directory.Exists(path))
            {
                return;
            }

            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                System.IO.File.Delete(System.IO.Path.Combine(path, file));
            }
        }
    }
}
