using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// Base class for the global report options: where the report goes and its output.
    /// </summary>
    public class GlobalReportOptionBase : IDisposable
    {
        /// <summary>
        /// Gets the icon: the reports have none.
        /// </summary>
        public Image Icon
        {
            get { return null; }
        }

        /// <summary>
        /// Gets or sets where the report is to be printed to.
        /// </summary>
        public PrintingEnum.PrinterOutputOptions OutputTo
        {
            protected get;
            set;
        }

        /// <summary>
        /// Gets or sets the file the report is written to.
        /// </summary>
        public string ReportFile
        {
            protected get;
            set;
        }

        /// <summary>
        /// Gets or sets the password of the report file.
        /// </summary>
        public string ReportPassword
        {
            protected get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the options have been disposed.
        /// </summary>
        protected bool DisposedValue
        {
            get;
            set;
        }

        /// <summary>
        /// Active state changed: the options may always change state.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns>True: the change is allowed.</returns>
        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            return true;
        }

        /// <summary>
        /// Shows the help of the global reports.
        /// </summary>
        public void DisplayHelp()
        {
            Genlib.ShowHelp(Form.ActiveForm, GlobalModule.Instance.IdentityCode);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Shows the error of a report.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SingleTypeCancelEventArgs{String}" /> instance containing the message.</param>
        protected void Report_Error(object sender, SingleTypeCancelEventArgs<string> e)
        {
            ApplicationObjects.DataDictionary.MessageBox(e.Data, MessageBoxButtons.OK, MessageBoxIcon.None, false);
        }

        /// <summary>
        /// Sends the report where <see cref="OutputTo"/> says: the printer, the screen (a temporary PDF shown by the
        /// desktop's preview) or the report file (with its password); a report split into parts is written as a zip file.
        /// Letters sent by e-mail have been mailed by their controller.
        /// </summary>
        /// <param name="engine">The engine holding the report.</param>
        protected virtual void OutputReport(IReportEngine engine)
        {
            switch (this.OutputTo)
            {
                case PrintingEnum.PrinterOutputOptions.Printer:
                    engine.Print();
                    break;

                case PrintingEnum.PrinterOutputOptions.Screen:
                    string filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + (engine.IsSplit ? ".zip" : ".pdf"));

                    engine.Save(filename, string.Empty);
                    ApplicationObjects.TempFiles?.AddFile(filename, false);
                    GlobalModule.Instance.ParentApplication.PrintPreview(filename);
                    break;

                case PrintingEnum.PrinterOutputOptions.File:
                    if (!string.IsNullOrEmpty(this.ReportFile))
                    {
                        string reportfile = this.ReportFile;
                        if (engine.IsSplit)
                        {
                            reportfile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(reportfile)), string.Format("{0}.zip", Path.GetFileNameWithoutExtension(reportfile)));
                        }

                        engine.Save(reportfile, this.ReportPassword);
                    }

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.DisposedValue)
            {
                this.DisposedValue = true;
            }
        }
    }
}
