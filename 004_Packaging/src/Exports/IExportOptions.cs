using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Exports
{
    /// <summary>
    /// An export offered by ExportStandardInterface.
    /// </summary>
    public interface IExportOptions
    {
        /// <summary>
        /// Name shown for the export
        /// </summary>
        string Name { get; }

        /// <summary>
        /// True if the export can be written to a password protected archive
        /// </summary>
        bool AllowPassword { get; }

        /// <summary>
        /// Sets the file the export is written to
        /// </summary>
        string ExportFile { set; }

        /// <summary>
        /// Sets the password of the archive; empty for a plain file
        /// </summary>
        string Password { set; }

        /// <summary>
        /// Returns the file the export is written to unless the user chooses another
        /// </summary>
        string GetDefaultFileName();

        /// <summary>
        /// Sets the filter, extension and folder of the dialog choosing the export file
        /// </summary>
        void InitSaveDialog(SaveFileDialog sfd);

        /// <summary>
        /// The options of the export
        /// </summary>
        UserControl GetInterface();

        /// <summary>
        /// Runs the export
        /// </summary>
        /// <returns>True if the export was written</returns>
        bool Run();
    }
}
