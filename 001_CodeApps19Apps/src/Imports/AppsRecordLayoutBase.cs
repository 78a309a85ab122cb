namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    /// <summary>
    /// Base of the record layouts of the Application Processing imports: each record gives the lines it adds to the import edit report.
    /// </summary>
    public abstract class AppsRecordLayoutBase : ImportRecordLayoutBase
    {
        /// <summary>
        /// Lines of the import edit report for the record
        /// </summary>
        /// <returns>The lines</returns>
        public abstract string[] GetReportData();
    }
}
