namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Keeps the temporary files of the application.
    /// </summary>
    public interface ITempFileManager
    {
        /// <summary>
        /// Registers a temporary file
        /// </summary>
        /// <param name="filename">Path of the file</param>
        /// <param name="deletenow">True to try deleting the file now; a file that can't be deleted yet is deleted when the application ends</param>
        void AddFile(string filename, bool deletenow);
    }
}
