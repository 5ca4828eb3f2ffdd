/*
 * Describes an attached file. The byte content is excluded from the sqlite-net mapping, and
 * StoredFileName builds a per-document name.
 */
using System;
using System.IO;
using SQLite;

namespace Forms.Common.Forms
{
    public class DocumentModel
    {
        public Guid DocumentID { get; set; }
        public string Description { get; set; }
        public bool Required { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        [Ignore]
        public byte[] Document { get; set; }

        [Ignore]
        public string StoredFileName
        {
            get
            {
                // Inserts the GUID in brackets before the extension, so "plan.pdf" becomes
                // "plan[<DocumentID>].pdf" and two files with the same name get different stored
                // names.
                return string.Format("{0}[{1}]{2}", Path.GetFileNameWithoutExtension(FileName), DocumentID, Path.GetExtension(FileName));
            }
        }
    }
}
