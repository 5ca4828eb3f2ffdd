/*
 * Abstracts file storage so that platform code can supply it through DependencyService.
 */
namespace Forms.Data
{
    public interface IFileHelper
    {
        string ImageStoragePath { get; }
        string DocumentStoragePath { get; }
        string PublicStoragePath { get; }

        string GetLocalFilePath(string filename);

        byte[] GetFile(string filePath);
        /// <summary>
        /// SubmissionModel calls this once for each comma-separated media path. It catches and logs
        /// any exception thrown here, so one failure does not stop the other deletes.
        /// </summary>
        void DeleteFile(string filePath);

        string GetFileName(string filePath);

        void CreateFile(string filePath, byte[] data);

        string[] GetFilesInDirectory(string directory);

        string[] GetPictures();

        bool FileExists(string filePath);

        void CloneFileToPath(string sourceFile, string destFile);

    }
}
