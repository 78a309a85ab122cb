/*
 * Exports packaging data either to a plain text file or, when a Password is set, to a
 * password-protected zip archive. GetDefaultFileName reads a target folder and base name once from
 * tbl_A_FileNames and picks the first unused file name; InitSaveDialog sets up the save dialog
 * from that same state. Run checks the screen, builds a PackagingDataCtl that writes either
 * straight to ExportFile or to an in-memory stream, and shows a progress form. The controller's
 * completion and error events and the progress form's cancel and close events then zip the stream,
 * show results and close the parent dialog. Password and ExportFile must be set before Run.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Exports
{
    class PackagingData : IExportOptions, IVisualComponent, IDisposable
    {
        private PackagingDataUI userInterface;
        private PackagingDataCtl exportController;
        private FrmProgressBar progressBar;
        /// <summary>
        /// Holds the exported text in memory for password exports only; Controller_ExportComplete
        /// rewinds it and copies it into the zip, and its being non-null is how that handler tells
        /// the two modes apart.
        /// </summary>
        private MemoryStream archiveFile;
        private bool disposedValue;
        /// <summary>
        /// These four fields are cached per instance; messageClass also serves as the marker that
        /// the database lookup has already found a row.
        /// </summary>
        string defaultFileName = string.Empty;
        string defaultZipFileName = string.Empty;
        string defaultPath = string.Empty;
        string messageClass = string.Empty;

        public bool AllowPassword
        {
            get
            {
                return true;
            }
        }

        public string ExportFile
        {
            protected get;
            set;
        }

        public Image Icon
        {
            get
            {
                return null;
            }
        }

        public string Name
        {
            get
            {
                return ApplicationObjects.DataDictionary.GetText("P.L.PackagingData");
            }
            set
            {
            }
        }

        public string Password
        {
            protected get;
            set;
        }

        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            return true;
        }

        public void DisplayHelp()
        {
        }

        public string GetDefaultFileName()
        {

            // If the query finds no row, messageClass stays empty, so the next call queries again
            // and the names fall back to ".DAT" and ".zip" in defaultPath.
            if (string.IsNullOrEmpty(messageClass))
            {
                using (var connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT FileDir, FileName from tbl_A_FileNames where FileTitle = ?";
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("FileTitle", "DEFPKEX"));
                        var reader = command.ExecuteReader();
                        if (reader.Read())
                        {
                            defaultPath = reader.GetString(0);
                            messageClass = Path.GetFileNameWithoutExtension(reader.GetString(1));
                        }
                    }
                }
            }

            // Both names are chosen only once per instance, so later calls return the cached names
            // even if those files have since been created.
            if (string.IsNullOrEmpty(defaultFileName))
            {
                // Example: FileDir C:\Ex and FileName OUT.txt give messageClass OUT, so the first
                // candidates are C:\Ex\OUT.DAT and C:\Ex\OUT.zip.
                defaultFileName = Path.Combine(defaultPath, string.Format("{0}.DAT", messageClass));
                defaultZipFileName = Path.Combine(defaultPath, string.Format("{0}.zip", messageClass));
                var count = 1;
                while (File.Exists(defaultFileName)) // continously trying name.001, name.002, ... until it no longer exists.
                {
                    // The numbered form replaces the .DAT extension, so with OUT.DAT and OUT.001
                    // both present the result is OUT.002.
                    defaultFileName = Path.Combine(defaultPath, string.Format("{0}.{1:D3}", messageClass, count));
                    count++;
                }
                count = 1;
                while (File.Exists(defaultZipFileName)) // continously trying name001.zip, name002.zip, ... until it no longer exists.
                {
                    defaultZipFileName = Path.Combine(defaultPath, string.Format("{0}{1:D3}.zip", messageClass, count));
                    count++;
                }
            }
            // The Password picks which cached name is returned; both names are always computed.
            if (!string.IsNullOrEmpty(Password))
            {
                return defaultZipFileName;
            }
            return defaultFileName;
        }

        public UserControl GetInterface()
        {
            if (userInterface == null)
            {
                userInterface = new PackagingDataUI();
            }
            return userInterface;
        }

        public void InitSaveDialog(SaveFileDialog sfd)
        {
            // The filter covers both OUT.DAT and the numbered names OUT.001 and onward that
            // GetDefaultFileName can produce; it depends on messageClass having been loaded by an
            // earlier GetDefaultFileName call.
            if (string.IsNullOrEmpty(Password))
            {
                sfd.AddExtension = false;
                sfd.Filter = string.Format("{0} (*.DAT)|*.DAT;{1}.???|All Files (*.*)|*.*", Name, messageClass);
            }
            else
            {
                // A temporary archive object only supplies the zip extension and filter text and
                // is disposed straight away.
                using (var archive = new ZipArchive())
                {
                    sfd.DefaultExt = archive.ArchiveFileExtension;
                    sfd.Filter = archive.FileFilter;
                }
            }

            if (Directory.Exists(defaultPath))
            {
                sfd.InitialDirectory = defaultPath;
            }
        }        

        public bool Run()
        {
            var results = false;
            if (ValidateUserInterface())
            {
                // The using block disposes the controller when RunExport returns, but the field
                // still points at it, so later events that call Cancel reach a disposed
                // controller.
                using (exportController = new PackagingDataCtl(userInterface.ExportStatus, userInterface.FormatCode,
                    userInterface.IsFixedLength, userInterface.GetDelimiter(), userInterface.Filter))
                {
                    progressBar = new FrmProgressBar(true, Name);
                    exportController.ExportFileName = ExportFile;
                    exportController.ExportComplete += Controller_ExportComplete;
                    progressBar.HookProgress(exportController.Progress);
                    exportController.ExportError += Controller_ExportError;
                    progressBar.Cancelled += ProgressBar_Cancelled;
                    progressBar.FormClosed += ProgressBar_FormClosed;
                    if (!string.IsNullOrEmpty(Password))
                    {
                        // The leaveOpen argument (true) keeps archiveFile open after the writer is
                        // closed, so the completion handler can still read it.
                        archiveFile = new MemoryStream();
                        exportController.ExportStream = new StreamWriter(archiveFile, Encoding.ASCII, 1024, true);
                    }
                    else
                    {
                        exportController.ExportStream = new StreamWriter(ExportFile, false);
                    }
                    progressBar.Show();
                    results = exportController.RunExport();
                }
            }
            // When validation fails or RunExport returns false, ExportFile is passed to
            // ApplicationObjects.TempFiles.
            if (!results)
            {
                ApplicationObjects.TempFiles.AddFile(ExportFile, true);
            }
            return results;
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
        }

        protected void Controller_ExportError(object sender, SingleTypeCancelEventArgs<string> e)
        {
            // ExportComplete is unhooked before Cancel so that no completion handling, such as
            // zipping or showing results, runs for an export that has failed.
            exportController.ExportComplete -= Controller_ExportComplete;
            exportController.Cancel();
            MessageBox.Show(e.Data, Application.ProductName);
            if (progressBar != null)
            {
                // The event may arrive on a worker thread, so the progress form is closed through
                // BeginInvoke on its own thread.
                if (progressBar.InvokeRequired)
                {
                    progressBar.BeginInvoke((Action)(() =>
                    {
                        // FormClosed is removed before Close so that closing after an error does
                        // not run HideParent; the export screen stays open.
                        progressBar.FormClosed -= ProgressBar_FormClosed;
                        progressBar.Close();
                        progressBar.Dispose();
                        progressBar = null;
                    }));
                }
                else
                {
                    progressBar.FormClosed -= ProgressBar_FormClosed;
                    progressBar.Close();
                    progressBar.Dispose();
                    progressBar = null;
                }
            }
        }

        protected void ProgressBar_Cancelled(object sender, EventArgs e)
        {
            exportController.Cancel();
        }

        protected void ProgressBar_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing the progress form, whether the export finished or was cancelled, closes the
            // parent dialog with DialogResult.OK.
            HideParent();
        }
        
        protected void Controller_ExportComplete(object sender, SingleTypeCancelEventArgs<string> e)
        {
            if (archiveFile != null)
            {
                var archive = new ZipArchive();
                // The archive file is opened at ExportFile using the Password;
                // ValidateUserInterface has already deleted any older file at that path.
                archive.Open(ExportFile, Password, true);
                archive.BeginTransactions();
                // The writer left the stream positioned at its end, so it is rewound before being
                // copied in.
                archiveFile.Position = 0;
                // The entry name comes from the default name, for example C:\Ex\OUT.zip gives the
                // entry OUT.dat, even when the user chose another zip path.
                archive.AddStream(archiveFile, Path.GetFileNameWithoutExtension(GetDefaultFileName()) + ".dat", false);
                archive.Commit();
                archive.Close();
            }

            // An empty result message means nothing is displayed and, in this handler, the parent
            // dialog is left open.
            if (!string.IsNullOrEmpty(e.Data))
            {
                if (progressBar != null)
                {
                    if (progressBar.InvokeRequired)
                    {
                        progressBar.BeginInvoke((Action)(()=>{ progressBar.DisplayResults(e.Data); }));
                    }
                    else
                    {
                        progressBar.DisplayResults(e.Data);
                    }
                }
                else
                {
                    // With no progress form, the message is shown on the UI thread of the export
                    // screen, or of the last open form, before the parent dialog is closed.
                    Control activeControl;
                    if (userInterface != null)
                    {
                        activeControl = userInterface;
                    }
                    else
                    {
                        activeControl = Application.OpenForms[Application.OpenForms.Count - 1];
                    }
                    activeControl.Invoke((Action)(() =>{ MessageBox.Show(e.Data, Application.ProductName); }));
                    HideParent();
                }
            }
        }

        protected virtual void HideParent()
        {
            // Without a built export screen, the most recently opened form is treated as the
            // parent dialog.
            if (userInterface == null)
            {
                Application.OpenForms[Application.OpenForms.Count - 1].DialogResult = DialogResult.OK;
                Application.OpenForms[Application.OpenForms.Count - 1].Close();
            }
            else
            {
                userInterface.ParentForm.DialogResult = DialogResult.OK;
                userInterface.ParentForm.Close();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    userInterface?.Dispose();
                    userInterface = null;
                    exportController?.Dispose();
                    exportController = null;
                    progressBar?.Dispose();
                    progressBar = null;
                    archiveFile?.Dispose();
                    archiveFile = null;
                }
                disposedValue = true;
            }
        }

        private bool ValidateUserInterface()
        {
            var results = userInterface.ValidateScreen();
            // For password exports, an existing file at ExportFile must first be deleted; if it
            // cannot be deleted, validation fails and Run does not export.
            if (results && !string.IsNullOrEmpty(Password) && File.Exists(ExportFile))
            {
                if (!Genlib.TryFileDelete(ExportFile))
                {
                    results = false;
                }
            }
            return results;
        }
        #endregion
    }
}
