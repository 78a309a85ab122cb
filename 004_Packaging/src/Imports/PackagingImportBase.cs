using System;
using System.Collections.Concurrent;
using System.Data;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Imports
{
	/// <summary>
	/// PackagingImportBase class that is the foundation for the packaging imports.
	/// </summary>
	/// <typeparam name="C">Child import controller.</typeparam>
	/// <typeparam name="U">Child user interface.</typeparam>
	public abstract class PackagingImportBase<C, U> 
		where C : ImportControllerBase
		where U : UserControl
	{
		#region Gui Props

		/// <summary>
		/// Gets the value indicating whether the control should allow specifying a import filename.
		/// </summary>
		public virtual bool AllowImportFrom => true;

		/// <summary>
		/// Gets the value indicating whether the control should allow specifying a report password.
		/// </summary>
		public virtual bool AllowReportPassword => true;

		/// <summary>
		/// Gets the value indicating whether the control should allow specifying the report filename.
		/// </summary>
		public virtual bool AllowReportTo => true;

		/// <summary>
		/// Gets the value indicating whether the import file will be archived upon success.
		/// </summary>
		public virtual bool AllowArchive => true;

		/// <summary>
		/// Gets or sets the report file password.
		/// </summary>
		public virtual string ReportPassword { get; set; }

		/// <summary>
		/// Gets the default extension for files to be imported.
		/// </summary>
		public virtual string DefaultExtension => "DAT";

		/// <summary>
		/// Gets the file filter for the import file.
		/// </summary>
		public virtual string FileFilter => ApplicationObjects.DataDictionary.GetText("*.L.ImportFilterDat(2)");

		/// <summary>
		/// Gets or sets the type of file being imported.
		/// </summary>
		public virtual ImportEnums.FileType FileType { protected get; set; }

		/// <summary>
		/// Gets the icon for the import class.
		/// </summary>
		public virtual Image Icon => throw new InvalidOperationException();

		/// <summary>
		/// Gets the import file to be imported.
		/// </summary>
		public virtual string ImportFile { protected get; set; }

		/// <summary>
		/// Gets or sets whether the report should be sent to the printer, file or the preview window
		/// </summary>
		public PrintingEnum.PrinterOutputOptions OutputTo { protected get; set; }

		/// <summary>
		/// Gets the filename where the report should be saved.
		/// </summary>
		public string ReportFile { protected get; set; }

		#endregion

		#region Import Props

		/// <summary>
		/// Gets the message class for this import.
		/// </summary>
		public string MessageClass { get; protected set; }

		/// <summary>
		/// Gets or sets the stream used to read the file to be imported.
		/// </summary>
		protected StreamReader ImportStream { get; set; }

		/// <summary>
		/// Gets or sets the files that should be cleaned up on a successful import.
		/// </summary>
		protected ConcurrentBag<string> TemporaryFiles { get; set; } = new ConcurrentBag<string>();

		/// <summary>
		/// Gets or sets the import controller.
		/// </summary>
		protected C ImportController { get; set; }

		/// <summary>
		/// Gets or sets the user interface.
		/// </summary>
		protected U UserInterface { get; set; }

		/// <summary>
		/// Gets or sets the default import file pattern.
		/// </summary>
		protected string DefaultDirectory { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the form used to show progress.
		/// </summary>
		protected FrmProgressBar ProgressBar { get; set; }

		#endregion

		/// <inheritdoc/>
		public virtual bool Run()
		{
			// Handlers are attached before the import starts, so completion or errors raised
			// during StartImport reach this class.
			ImportController.ImportComplete += ImportController_ImportComplete;
			ImportController.ImportError += ImportController_ImportError;
			ProgressBar.Cancelled += ProgressBar_Cancelled;
			ProgressBar.FormClosed += ProgressBar_FormClosed;
			// This must precede StartImport, because it hands the open stream to the controller
			// through SetImportFile.
			InitImportStream();

			// The wait screen is shown first because its Progress object is read next. The
			// controller and the progress form share that one object.
			WaitController<FrmProgressBar>.ShowWaitScreen(ProgressBar);
			ImportController.Progress = WaitController<FrmProgressBar>.Progress;
			ProgressBar.HookProgress(WaitController<FrmProgressBar>.Progress);

			// start the import
			Task.Factory.StartNew(() => { ImportController.StartImport(); }).Wait();
			// StartImport is waited on, and then the UI thread pumps messages every 100 ms until
			// the progress form is gone. The handlers marshal back with Invoke and need this
			// pumping.
			while (ProgressBar != null && !ProgressBar.IsDisposed)
			{
				Thread.Sleep(100); Application.DoEvents();
			}
			WaitController<FrmProgressBar>.CloseForm();
			// The method returns false on every path.
			return false;
		}

		/// <inheritdoc/>
		public bool ActiveStateChanged(VisualComponentEnum.ActivationState state) => true;

		/// <inheritdoc/>
		public void DisplayHelp()
		{
			Genlib.ShowHelp(UserInterface, "P", 5254);
		}

		/// <summary>
		/// Method that should be overridden to verify the file contents.
		/// </summary>
		/// <param name="filename">File to verify.</param>
		/// <returns>true if the file contents are valid; otherwise false.</returns>
		public virtual bool VerifyFile(string filename) => true;

		/// <summary>
		/// Method fired when there is a critical error.
		/// </summary>
		/// <param name="sender">The sender of the task.</param>
		/// <param name="e">The event arguments.</param>
		protected void ImportController_ImportError(object sender, SingleTypeCancelEventArgs<string> e)
		{
			// Completion is unhooked before Cancel, so a completion raised while cancelling does
			// not print, archive or show results.
			ImportController.ImportComplete -= ImportController_ImportComplete;
			ImportController.Cancel();
			if (AllowImportFrom) ImportStream.Close();

			if (ProgressBar != null)
			{
				WaitController<FrmProgressBar>.MessageBox(e.Data, MessageBoxButtons.OK, MessageBoxIcon.Hand, false);
				// FormClosed is unhooked first, so closing the progress form on error skips
				// HideParent.
				ProgressBar.FormClosed -= ProgressBar_FormClosed;
				WaitController<FrmProgressBar>.CloseForm();
			}
			else
			{
				MessageBox.Show(e.Data, Application.ProductName);
			}
			// Temporary files are removed on the error path as well as on success.
			CleanupFiles();
		}

		/// <summary>
		/// Event fired when the cancel button is clicked on the progress bar.
		/// </summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">Event arguments.</param>
		protected void ProgressBar_Cancelled(object sender, System.EventArgs e)
		{
			ImportController.Cancel();
		}

		/// <summary>
		/// Event fired when the progress bar form has been closed.
		/// </summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">Event arguments.</param>
		protected void ProgressBar_FormClosed(object sender, FormClosedEventArgs e)
		{
			HideParent();
		}

		/// <summary>
		/// Method fired when the task has completed.
		/// </summary>
		/// <param name="sender">The sender of the task.</param>
		/// <param name="e">The event arguments.</param>
		protected void ImportController_ImportComplete(object sender, SingleTypeCancelEventArgs<string> e)
		{
			if (AllowImportFrom) ImportStream.Close();

			// get the summary and print the report if applicable
			DoReportSummary();
			// When the user interface is gone, the last open form is used to marshal the fallback
			// message and print calls.
			Control control = (UserInterface == null || UserInterface.IsDisposed) ? Application.OpenForms[System.Windows.Forms.Application.OpenForms.Count - 1] : UserInterface;
			IReportEngine engine = GetReportEngine();
			if (engine != null)
			{
				switch (OutputTo)
				{
					case PrintingEnum.PrinterOutputOptions.Printer:
						// With a progress form, printing runs through a blocking Invoke. Without
						// one it is only queued with BeginInvoke.
						if (ProgressBar != null)
							ProgressBar.Invoke(new Action(() => { engine.Print(); }));
						else
							control.BeginInvoke(new Action(() => { engine.Print(); }));
						break;
					case PrintingEnum.PrinterOutputOptions.Screen:
						// Preview output goes to a uniquely named temp PDF without a password.
						// Only file output uses ReportFile and ReportPassword.
						string filename = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString() + ".pdf");
						engine.Save(filename, "");
						PackagingModule.Instance.ParentApplication.PrintPreview(filename);
						break;
					case PrintingEnum.PrinterOutputOptions.File:
						engine.Save(ReportFile, ReportPassword);
						break;
				}
			}

			// show the results message
			if (ProgressBar != null)
				ProgressBar.Invoke(new Action(() => { ProgressBar.DisplayResults(e.Data); }));
			else
				control.BeginInvoke(new Action(() => { MessageBox.Show(e.Data, Application.ProductName); }));

			// move the import file to an archive folder
			if (AllowArchive && !ArchiveFile())
			{
				// An archive failure is only reported. Cleanup and closing still follow.
				if (ProgressBar != null)
					WaitController<FrmProgressBar>.MessageBox("*.M.UNABLETOARCHIVE", MessageBoxButtons.OK, MessageBoxIcon.None, true);
				else
					control.Invoke(new Action(() => { ApplicationObjects.DataDictionary.MessageBox("*.M.UNABLETOARCHIVE", MessageBoxButtons.OK, MessageBoxIcon.None); }));
			}
			CleanupFiles();

			// close the UserInterface control if it hasnt been closed already
			if (UserInterface != null && !UserInterface.IsDisposed)
			{
				// The parent dialog is closed here only when no progress form exists. Otherwise,
				// closing the progress form runs HideParent.
				UserInterface.BeginInvoke(new Action(() =>
				{
					if (ProgressBar == null)
					{
						UserInterface.ParentForm.DialogResult = DialogResult.OK;
						UserInterface.ParentForm.Close();
					}
				}));
			}	
		}

		#region Protected Methods

		/// <summary>
		/// Method to get the import stream and create a reader.
		/// </summary>
		protected virtual void InitImportStream()
		{
			// For an archived file the stream is extracted to a file. Only a FileStream-backed
			// stream is recorded in TemporaryFiles for deletion.
			if (FileType == ImportEnums.FileType.Archive)
			{
				var archive = new ImportFileArchive();
				ImportStream = archive.GetFileFromArchive(ImportFile);
				if (ImportStream != null && ImportStream.BaseStream is FileStream)
					TemporaryFiles.Add((ImportStream.BaseStream as FileStream).Name);
			}
			else
				ImportStream = new StreamReader(ImportFile);
			ImportController.SetImportFile(ImportStream, "");
		}

		/// <summary>
		/// Method that hides the parent form if possible.
		/// </summary>
		protected virtual void HideParent()
		{
			// Only a dialog hosting the import screen is closed: the desktop shows it on a page of its main window
			if (UserInterface != null)
			{
				if (UserInterface.ParentForm != null && UserInterface.ParentForm.Modal)
				{
					UserInterface.ParentForm.DialogResult = DialogResult.OK;
					UserInterface.ParentForm.Invoke(new Action(() => { UserInterface.ParentForm.Close(); }));
				}
			}
			else if (System.Windows.Forms.Application.OpenForms.Count > 0 && System.Windows.Forms.Application.OpenForms[System.Windows.Forms.Application.OpenForms.Count - 1].Modal)
			{
				System.Windows.Forms.Application.OpenForms[System.Windows.Forms.Application.OpenForms.Count - 1].DialogResult = DialogResult.OK;
				System.Windows.Forms.Application.OpenForms[System.Windows.Forms.Application.OpenForms.Count - 1].Invoke(new Action(() => { System.Windows.Forms.Application.OpenForms[System.Windows.Forms.Application.OpenForms.Count - 1].Close(); }));
			}
		}

		/// <summary>
		/// Method to archive the import file.
		/// </summary>
		/// <returns>True indicating whether or not the method succeeded.</returns>
		protected bool ArchiveFile()
		{
			bool success = false;
			try
			{
				var importFile = new ImportFileArchive();
				// New files are archived under MessageClass and the module identity code, and
				// archived files are re-imported. Any other file type leaves success false, so the
				// caller reports it as unable to archive.
				if (FileType == ImportEnums.FileType.NewFile)
					success = importFile.ArchiveFile(ImportFile, MessageClass, PackagingModule.Instance.IdentityCode);
				else if (FileType == ImportEnums.FileType.Archive)
					success = importFile.Reimport(ImportFile);
			}
			catch (Exception ex)
			{
				// Exceptions are logged and returned as failure rather than thrown to the
				// completion handler.
				ApplicationObjects.Logger.LogException(ex, false);
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Method to cleanup temorary import files.
		/// </summary>
		protected void CleanupFiles()
		{
			// TryTake empties the bag. A file that cannot be deleted is passed to TempFiles for
			// later removal instead of stopping the loop.
			while (TemporaryFiles.TryTake(out string filename))
			{
				try
				{
					File.Delete(filename);
				}
				catch (Exception ex)
				{
					ApplicationObjects.Logger.LogException(ex, false);
					ApplicationObjects.TempFiles.AddFile(filename, false);
				}
			}
		}

		/// <summary>
		/// Method to get the default import file pattern from the school database.
		/// </summary>
		/// <returns>The default import file pattern.</returns>
		protected string GetDefaultImportFile()
		{
			// The value is cached after the first successful read. If no DEFAULT row exists it
			// stays empty, so each call queries again and returns an empty string. Example:
			// FileDir C:\Imp with FileName ISIR gives C:\Imp\ISIR.*.
			if (string.IsNullOrEmpty(DefaultDirectory))
			{
				using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
				{
					conn.Open();
					using (IDbCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = "Select [FileDir], [FileName] from tbl_A_Filenames where Filetitle = 'DEFAULT' and filegroup = 'Imports'";
						var reader = cmd.ExecuteReader();
						if (reader.Read())
							DefaultDirectory = Path.Combine(reader.GetString(0), reader.GetString(1)) + @".*";
					}
				}
			}
			return DefaultDirectory;
		}

		/// <summary>
		/// Abstract method that returns the <see cref="IReportEngine"/> that generates the program summary report.
		/// </summary>
		/// <returns>The report engine used to print to the printer, save to a file or send to the preview window.</returns>
		protected abstract IReportEngine GetReportEngine();

		/// <summary>
		/// Virtual method that does the print summary.  
		/// </summary>
		protected virtual void DoReportSummary()
		{
			// load up the print record workers
			if (ImportController.GetWorker(999) is PrintRecordWorker worker)
				worker.PrintSummary(ImportController);
			else if (ImportController.GetWorker(999) is ISIRDataPrintRecordWorker isircontroller)
				isircontroller.PrintSummary(ImportController);
		}
		#endregion
	}
}
