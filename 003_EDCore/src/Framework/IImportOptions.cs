using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// An import offered by ImportStandardInterface.
    /// </summary>
    public interface IImportOptions
    {
        /// <summary>
        /// Name shown for the import
        /// </summary>
        string Name { get; }

        /// <summary>
        /// True if the user chooses the file to import
        /// </summary>
        bool AllowImportFrom { get; }

        /// <summary>
        /// True if the report can be written to a file
        /// </summary>
        bool AllowReportTo { get; }

        /// <summary>
        /// True if the imported file is archived and archived files can be imported again
        /// </summary>
        bool AllowArchive { get; }

        /// <summary>
        /// True if the report file can have a password
        /// </summary>
        bool AllowReportPassword { get; }

        /// <summary>
        /// Default file to import
        /// </summary>
        string DefaultFileName { get; }

        /// <summary>
        /// Default extension of the import file
        /// </summary>
        string DefaultExtension { get; }

        /// <summary>
        /// Filter of the file dialog
        /// </summary>
        string FileFilter { get; }

        /// <summary>
        /// Class of the import's archived files
        /// </summary>
        string MessageClass { get; }

        /// <summary>
        /// Sets whether a new or an archived file is imported
        /// </summary>
        ImportEnums.FileType FileType { set; }

        /// <summary>
        /// Sets the file to import
        /// </summary>
        string ImportFile { set; }

        /// <summary>
        /// Sets where the report goes
        /// </summary>
        PrintingEnum.PrinterOutputOptions OutputTo { set; }

        /// <summary>
        /// Sets the file the report is written to
        /// </summary>
        string ReportFile { set; }

        /// <summary>
        /// Sets the password of the report file
        /// </summary>
        string ReportPassword { set; }

        /// <summary>
        /// The options of the import
        /// </summary>
        UserControl GetInterface();

        /// <summary>
        /// Checks that a file can be imported
        /// </summary>
        bool VerifyFile(string filename);

        /// <summary>
        /// Runs the import
        /// </summary>
        bool Run();
    }
}
