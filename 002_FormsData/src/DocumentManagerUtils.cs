using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Forms.Data
{
    public static class DocumentManagerUtils
    {
        /// <summary>
        /// The description is Base64 encoded with padding stripped, "/" and "+" written as "_" and
        /// "-" so the name holds no path separator, and wrapped in brackets before the extension,
        /// e.g. "a.jpg" with "Hi" becomes "a[SGk].jpg".
        /// </summary>
        public static string BuildFormFileName(string fileName, string description)
        {
            var base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(description)).Replace("=", "").Replace('/', '_').Replace('+', '-');
            return System.IO.Path.GetFileNameWithoutExtension(fileName) + "[" + base64 + "]" + System.IO.Path.GetExtension(fileName);
        }

        public static (string fileName, string fileDescription) ParseFormFileNameAndDescription(string fileName)
        {
            // Greedy match: everything from the first "[" to the last "]" is removed, so file
            // names containing brackets of their own lose more than the tag.
            var actualFileName = Regex.Replace(fileName, @"\[.*\]", "");

            string fileDescription = "";
            // The description comes back still Base64 encoded without padding and with "_" and
            // "-" for "/" and "+"; callers must undo both before decoding. With no brackets the
            // group is empty and "" is returned.
            var match = Regex.Match(fileName, @"^.*\[(?<des>.*)\].*$");
            var group = match.Groups["des"];
            if (group.Value != null)
            {
                fileDescription = group.Value;
            }

            return (actualFileName, fileDescription);
        }
    }
}
