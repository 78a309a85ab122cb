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
        /// <param name="deleteonexit">True to delete the file when the application ends</param>
        void AddFile(string filename, bool deleteonexit);
    }
}
