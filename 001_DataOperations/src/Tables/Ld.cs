/*
 * Gives file-backed tables a shared base: the constructor makes sure the backing file and its
 * folder exist, then stores the path. Subclasses share the separator, the date format and the
 * string hooks.
 */
namespace DataOperations.Tables
{
    using Containers;
    using Logs;
    using System.IO;
    using Utils;
    using Exceptions;

    public class Ld
    {
        protected readonly FileInfo File;
        protected readonly string FileFullPath;
        protected const char StorageSeparator = '|';
        // Dates are written and read in this one format, whatever the machine's culture.
        protected const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        public Ld(FileInfo file)
        {
            File = file;
            Checkfile(File);
            FileFullPath = File.DirectoryName + "/" + File.Name;
        }
        protected void Checkfile(FileInfo file)
        {
            if (file.Exists) {
                return; 
            } 
            if (file.Directory != null && !file.Directory.Exists)
            {
                file.Directory.Create();
            }
            // Create returns an open stream. Disposing it at once leaves an empty file, and
            // Refresh updates Exists.
            using (file.Create())  { }
            file.Refresh();
        }

        /// <summary>
        /// Identity hooks: text is stored exactly as given.
        /// </summary>
        protected string Encode(string str)
        {
            return str;
        }

        protected string Decode(string str)
        {
            return str;
        }
    }
}
