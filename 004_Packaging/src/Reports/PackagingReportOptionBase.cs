namespace DradaVia.ED.Gov.Packaging.Reports
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Base class for the packaging report options.
    /// </summary>
    public class PackagingReportOptionBase : IDisposable
    {
        /// <summary>
        /// Gets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public Image Icon
        {
            get { return null; }
        }

        /// <summary>
        /// Gets or sets where the report is to be printed to.
        /// </summary>
        /// <value>
        /// The output to.
        /// </value>
        public PrintingEnum.PrinterOutputOptions OutputTo
        {
            // Callers set this but only derived report options read it.
            protected get;
            set;
        }

        /// <summary>
        /// Gets or sets the report file.
        /// </summary>
        /// <value>
        /// The report file.
        /// </value>
        public string ReportFile
        {
            protected get;
            set;
        }

        /// <summary>
        /// Gets or sets the report password.
        /// </summary>
        /// <value>
        /// The report password.
        /// </value>
        public string ReportPassword
        {
            protected get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [disposed value].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disposed value]; otherwise, <c>false</c>.
        /// </value>
        protected bool DisposedValue
        {
            get;
            set;
        }

        /// <summary>
        /// Active state changed.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns>The state change.</returns>
        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            return true;
        }

        /// <summary>
        /// Shows the help of the Packaging reports for the report's options.
        /// </summary>
        public void DisplayHelp()
        {
            // A null interface is passed when the derived class does not implement IReportOptions.
            Genlib.ShowHelp((this as IReportOptions)?.GetInterface(), "P", (int)Module.ModuleNameCodeValueEnum.Packaging);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Reports the error.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SingleTypeCancelEventArgs{String}" /> instance containing the event data.</param>
        protected void Report_Error(object sender, SingleTypeCancelEventArgs<string> e)
        {
            // Derived options subscribe this to a report's error event to show the error text,
            // captioned with the product name.
            MessageBox.Show(e.Data,
                Application.ProductName);
        }

        /// <summary>
        /// Outputs the report.
        /// </summary>
        /// <param name="engine">The engine.</param>
        protected virtual void OutputReport(IReportEngine engine)
        {
            switch (this.OutputTo)
            {
                case PrintingEnum.PrinterOutputOptions.Printer:
                    engine.Print();
                    break;

                case PrintingEnum.PrinterOutputOptions.Screen:
                    // A new GUID per run keeps previews from overwriting each other's temp files.
                    // A split report is saved as a zip and anything else as a pdf.
                    string filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + (engine.IsSplit ? ".zip" : ".pdf"));

                    // Preview copies are saved with an empty password.
                    engine.Save(filename, "");
                    PackagingModule.Instance.ParentApplication.PrintPreview(filename);
                    break;

                case PrintingEnum.PrinterOutputOptions.File:
                    // A split report is written as a zip. The suggested name keeps the chosen
                    // folder and base name, so "C:\Out\Awards.pdf" becomes "C:\Out\Awards.zip".
                    if (engine.IsSplit)
                    {
                        using (FrmPromptForReportSplit frmPromptForReportSplit = new FrmPromptForReportSplit())
                        {
                            frmPromptForReportSplit.Filename = Path.Combine(Path.GetDirectoryName(this.ReportFile), string.Format("{0}.zip", Path.GetFileNameWithoutExtension(this.ReportFile)));

                            // ReportFile is cleared before the dialog so a cancel leaves it empty
                            // and the save below is skipped.
                            this.ReportFile = string.Empty;
                            // The last open form owns the dialog. At least one form must be open,
                            // or Last throws.
                            if (frmPromptForReportSplit.ShowDialog(Application.OpenForms.Cast<Form>().Last()) == DialogResult.OK)
                            {
                                this.ReportFile = frmPromptForReportSplit.Filename;
                            }
                        }
                    }

                    // An empty or null ReportFile means nothing is saved, whether from a cancel or
                    // because no file was set.
                    if (!string.IsNullOrEmpty(this.ReportFile))
                    {
                        engine.Save(this.ReportFile, this.ReportPassword);
                    }

                    break;

                // Any other output value produces no output.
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
            // This only marks the object disposed. Derived classes release their own resources
            // first and then call this base method.
            if (!this.DisposedValue)
            {
                this.DisposedValue = true;
            }
        }
    }
}
