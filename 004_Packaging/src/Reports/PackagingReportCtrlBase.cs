namespace DradaVia.ED.Gov.Packaging.Reports
{
    /// <summary>
    /// Base class for the packaging report controllers.
    /// </summary>
    public abstract class PackagingReportCtrlBase : ReportControllerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PackagingReportCtrlBase" /> class.
        /// </summary>
        protected PackagingReportCtrlBase()
        {
        }
    }
}
