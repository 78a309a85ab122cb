using System;
using System.Data;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    /// <summary>
    /// Base of the Application Processing imports offered on the Import page: runs the import controller with a progress
    /// window showing its results, then prints, previews or saves the edit report and archives the file imported.
    /// </summary>
    public abstract class AppsImportBase : IImportOptions
    {
        /// <summary>
        /// These are set by the controller's events, which may come from the import thread. They
        /// are read only after the progress window is gone.
        /// </summary>
        private bool completed;
        private bool failed;

        /// <summary>
        /// Name of the import
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// The import reads a file
        /// </summary>
        public bool AllowImportFrom => true;

        /// <summary>
        /// The edit report may go to a file
        /// </summary>
        public bool AllowReportTo => true;

        /// <summary>
        /// The file imported is archived, and an archived file may be imported again
        /// </summary>
        public bool AllowArchive => true;

        /// <summary>
        /// A report saved to a file may have a password
        /// </summary>
        public bool AllowReportPassword => true;

        /// <summary>
        /// File offered to import: the import folder and the file name set up for the import (tbl_A_Filenames, title = message class)
        /// </summary>
        public string DefaultFileName => GetDefaultImportFile();

        /// <summary>
        /// Extension of the files imported
        /// </summary>
        public string DefaultExtension => "DAT";

        /// <summary>
        /// Filter of the file dialog
        /// </summary>
        public string FileFilter => ApplicationObjects.DataDictionary.GetText("*.L.ImportFilterDat(2)");

        /// <summary>
        /// Message class of the files imported, under which they are archived
        /// </summary>
        public string MessageClass { get; protected set; }

        /// <summary>
        /// A new file, or one from the archive
        /// </summary>
        public ImportEnums.FileType FileType { protected get; set; }

        /// <summary>
        /// The file to import (the archive file for an archived one)
        /// </summary>
        public string ImportFile { protected get; set; }

        /// <summary>
        /// Where the edit report goes
        /// </summary>
        public PrintingEnum.PrinterOutputOptions OutputTo { protected get; set; }

        /// <summary>
        /// File the edit report is saved to
        /// </summary>
        public string ReportFile { protected get; set; }

        /// <summary>
        /// Password of the report file
        /// </summary>
        public string ReportPassword { protected get; set; }

        /// <summary>
        /// Controls of the import's own options
        /// </summary>
        /// <returns>The controls, or null when the import has none</returns>
        public abstract UserControl GetInterface();

        /// <summary>
        /// Checks that a file holds whole records of the import
        /// </summary>
        /// <param name="filename">The file</param>
        /// <returns>True if the file can be imported</returns>
        public abstract bool VerifyFile(string filename);

        /// <summary>
        /// Imports the file, shows the results, outputs the edit report and archives the file
        /// </summary>
        /// <returns>True if the import ran to its end</returns>
        public bool Run()
        {
            // Both flags are reset so a second Run of the same object starts clean.
            completed = false;
            failed = false;
            string extracted = null;

            using (ImportControllerBase controller = CreateController())
            {
                StreamReader stream;
                if (FileType == ImportEnums.FileType.Archive)
                {
                    stream = new ImportFileArchive().GetFileFromArchive(ImportFile);
                    // This is the name of the extracted temporary file, handed to TempFiles once
                    // the import is over. It is null if the stream is not a FileStream.
                    extracted = (stream.BaseStream as FileStream)?.Name;
                    // An archived file passes no file name to the controller.
                    controller.SetImportFile(stream, string.Empty);
                }
                else
                {
                    stream = new StreamReader(ImportFile);
                    controller.SetImportFile(stream, ImportFile);
                }

                FrmProgressBar progressBar = new FrmProgressBar(true, Name);
                controller.ImportComplete += (sender, e) => Controller_ImportComplete(progressBar, e.Data);
                controller.ImportError += (sender, e) => Controller_ImportError(controller, e.Data);
                progressBar.Cancelled += (sender, e) => controller.Cancel();

                WaitController<FrmProgressBar>.ShowWaitScreen(progressBar);
                controller.Progress = WaitController<FrmProgressBar>.Progress;
                progressBar.HookProgress(controller.Progress);

                // This waits only until StartImport returns. The loop below keeps messages flowing
                // until the progress window is disposed, either by the user after the results or
                // by an import error.
                Task.Factory.StartNew(controller.StartImport).Wait();
                while (!progressBar.IsDisposed)
                {
                    Thread.Sleep(100);
                    // DoEvents lets the window repaint and run the Invoke calls from the import
                    // while this thread loops.
                    Application.DoEvents();
                }

                WaitController<FrmProgressBar>.CloseForm();
                // The file is released only once the import is over, whether it completed, failed
                // or was cancelled.
                stream.Close();

                // After an import error there is no report and no archiving. A completed import
                // that was cancelled or unsuccessful still outputs its report, but only a
                // successful one is archived.
                if (completed && !failed)
                {
                    OutputReport(FinishReport(controller));

                    if (controller.ImportResult && !controller.CancelSource.IsCancellationRequested && !ArchiveFile())
                    {
                        ApplicationObjects.DataDictionary.MessageBox("*.M.UNABLETOARCHIVE", MessageBoxButtons.OK, MessageBoxIcon.None);
                    }
                }

                if (extracted != null)
                {
                    // This runs whatever the outcome, so the extracted copy is always handed to
                    // TempFiles.
                    ApplicationObjects.TempFiles.AddFile(extracted, true);
                }

                // Returns true only when the import completed with no error event, succeeded and
                // was not cancelled.
                return completed && !failed && controller.ImportResult && !controller.CancelSource.IsCancellationRequested;
            }
        }

        /// <summary>
        /// Creates the controller of the import, with the options chosen
        /// </summary>
        /// <returns>The controller</returns>
        protected abstract ImportControllerBase CreateController();

        /// <summary>
        /// Adds the totals to the edit report once the import is over
        /// </summary>
        /// <param name="controller">The controller that ran the import</param>
        /// <returns>The report, or null when none was started</returns>
        protected abstract IReportEngine FinishReport(ImportControllerBase controller);

        /// <summary>
        /// Checks that each line of a file is as long as one of the record layouts of the import
        /// </summary>
        /// <param name="filename">The file</param>
        /// <param name="recordlayouts">The layouts</param>
        /// <returns>True if every line fits a layout</returns>
        protected static bool FitsRecordLayouts(string filename, params Type[] recordlayouts)
        {
            int invalidLength = 0;
            int records = 0;
            using (StreamReader file = new StreamReader(filename))
            {
                // The selector always returns the first layout, so every line is measured against
                // it alone. An empty file fails through records > 0.
                return new FixedLengthMuliRecordFileReader(file, recordlayouts, line => recordlayouts[0]).ValidateFile(ref invalidLength, ref records) && records > 0;
            }
        }

        private void Controller_ImportComplete(FrmProgressBar progressBar, string results)
        {
            // This is set even after an error; failed then keeps the results out of the window and
            // stops the report from being output.
            completed = true;
            if (!failed && !progressBar.IsDisposed)
            {
                // Invoke runs DisplayResults on the window's thread, because the event is raised
                // by the import.
                progressBar.Invoke(new Action(() => progressBar.DisplayResults(results)));
            }
        }

        private void Controller_ImportError(ImportControllerBase controller, string message)
        {
            // The flag is set before anything else, so an ImportComplete raised meanwhile shows no
            // results.
            failed = true;
            controller.Cancel();
            WaitController<FrmProgressBar>.MessageBox(message, MessageBoxButtons.OK, MessageBoxIcon.Hand, false);
            // Closing the window ends the wait loop in Run.
            WaitController<FrmProgressBar>.CloseForm();
        }

        private void OutputReport(IReportEngine engine)
        {
            if (engine == null)
            {
                return;
            }

            switch (OutputTo)
            {
                case PrintingEnum.PrinterOutputOptions.Printer:
                    engine.Print(Name);
                    break;
                case PrintingEnum.PrinterOutputOptions.Screen:
                    // A new GUID name keeps each preview apart from one still open.
                    string filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".pdf");
                    // Preview files are saved without a password.
                    engine.Save(filename, string.Empty);
                    ApplicationObjects.TempFiles.AddFile(filename, false);
                    ApplicationProcessingModule.Instance.ParentApplication.PrintPreview(filename);
                    break;
                case PrintingEnum.PrinterOutputOptions.File:
                    engine.Save(ReportFile, ReportPassword);
                    break;
            }
        }

        private bool ArchiveFile()
        {
            bool success;
            try
            {
                ImportFileArchive archive = new ImportFileArchive();
                // A file imported from the archive goes through Reimport instead of being archived
                // a second time.
                success = FileType == ImportEnums.FileType.Archive ? archive.Reimport(ImportFile) : archive.ArchiveFile(ImportFile, MessageClass, ApplicationProcessingModule.Instance.IdentityCode);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // Only file-system errors are logged and turned into a false result; any other
                // exception leaves Run.
                ApplicationObjects.Logger.LogException(ex);
                success = false;
            }

            return success;
        }

        private string GetDefaultImportFile()
        {
            string filename = string.Empty;
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // Only the first matching row is read.
                    cmd.CommandText = "SELECT FILEDIR, FILENAME FROM tbl_A_Filenames WHERE FILETITLE = ? AND FILEGROUP = 'Imports'";
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("FILETITLE", MessageClass));
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // A null folder or name leaves the default empty, so no file is offered.
                        if (reader.Read() && !reader.IsDBNull(0) && !reader.IsDBNull(1))
                        {
                            filename = Path.Combine(reader.GetString(0), reader.GetString(1));
                        }
                    }
                }
            }

            return filename;
        }
    }
}
