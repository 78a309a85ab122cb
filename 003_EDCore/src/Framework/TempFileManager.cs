using System;
using System.Collections.Generic;
using System.IO;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Deletes the temporary files of the application, at once or when the application ends.
    /// </summary>
    public class TempFileManager : ITempFileManager, IDisposable
    {
        /// <summary>
        /// Files still to delete
        /// </summary>
        private readonly List<string> files = new List<string>();

        /// <summary>
        /// Registers a temporary file
        /// </summary>
        public void AddFile(string filename, bool deletenow)
        {
            lock (files)
            {
                if (!(deletenow && Delete(filename)) && !files.Contains(filename))
                {
                    files.Add(filename);
                }
            }
        }

        /// <summary>
        /// Deletes every registered file that still exists
        /// </summary>
        public void Dispose()
        {
            lock (files)
            {
                files.RemoveAll(Delete);
            }
        }

        /// <summary>
        /// Deletes a file if it exists
        /// </summary>
        /// <param name="filename">Path of the file</param>
        /// <returns>True if the file is gone</returns>
        private static bool Delete(string filename)
        {
            try
            {
                File.Delete(filename);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

            return !File.Exists(filename);
        }
    }
}
