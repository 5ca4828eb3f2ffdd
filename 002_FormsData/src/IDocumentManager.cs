namespace Forms.Data
{
    /// <summary>
    /// Interface to handle the storage and removing of job and form documents.
    /// </summary>
    public interface IDocumentManager
    {
        /// <summary>
        /// Documents are grouped per job, so DeleteJobDocuments removes them all at once.
        /// </summary>
        void StoreJobDocument(int jobID, string fileName, byte[] data);
        void DeleteJobDocuments(int jobID);

        /// <summary>
        /// Form documents are grouped the same way by form ID.
        /// </summary>
        void StoreFormDocument(int formID, string fileName, byte[] data);
        void DeleteFormDocuments(int formID);
    }
}
