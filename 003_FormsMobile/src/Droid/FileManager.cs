/*
 * Gives the shared data layer Android file access by wrapping System.IO calls. The assembly
 * attribute registers it with Xamarin.Forms DependencyService. The storage properties build folder
 * paths under the Xamarin.Essentials app data directory, and GetPictures lists one of them through
 * Java file APIs.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(Forms.Mobile.Droid.FileManager))]

namespace Forms.Mobile.Droid
{
    public class FileManager : Data.IFileHelper
    {
        public byte[] GetFile(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }

        public bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
                File.Delete(filePath);
        }

        public string GetLocalFilePath(string filename)
        {
            // Joins the name to the Personal special folder; the file need not exist yet.
            var docsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(docsPath, filename);
        }

        public string[] GetFilesInDirectory(string directory)
        {
            return Directory.GetFiles(directory);
        }

        public void CloneFileToPath(string sourceFile, string destFile)
        {
            string destDir = Path.GetDirectoryName(destFile);
            // Creates any missing parent folders and does nothing if they exist, so the write
            // below cannot fail for lack of a directory.
            Directory.CreateDirectory(destDir);
            byte[] data = File.ReadAllBytes(sourceFile);
            // Reads the whole source into memory; an existing destination is overwritten.
            File.WriteAllBytes(destFile, data);
        }

        public string GetFileName(string filePath)
        {
            return Path.GetFileName(filePath);
        }

        public string ImageStoragePath
        {
            // Pictures and Documents sit inside the PublicStoragePath folder.
            get { return Path.Combine(FileSystem.AppDataDirectory, "JaldeNo", "Pictures"); }
        }

        public string PublicStoragePath
        {
            get { return Path.Combine(FileSystem.AppDataDirectory, "JaldeNo"); }
        }

        public string DocumentStoragePath
        {
            get { return Path.Combine(FileSystem.AppDataDirectory, "JaldeNo", "Documents"); }
        }

        public string[] GetPictures()
        {
            try
            {
                var picDir = new Java.IO.File(ImageStoragePath);
                var pictures = picDir.ListFiles();
                // Stays null when ListFiles returns null, for example when the folder is missing,
                // so callers get null, not an empty array.
                string[] paths = null;
                if (pictures != null)
                    paths = pictures.Select(s => s.AbsolutePath).ToArray();
                return paths;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void CreateFile(string filePath, byte[] data)
        {
            // Unlike CloneFileToPath, this expects the parent folder to exist already.
            File.WriteAllBytes(filePath, data);
        }
    }
}
