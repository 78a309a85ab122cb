/*
 * Builds a report as a MigraDoc document and writes it to a PDF file or the printer, either whole
 * or as split parts. Split renders the current document to a numbered PDF in a temporary folder,
 * may print it, then starts a fresh document that keeps the previous page layout, header and
 * footer. Once any part exists, Save zips every part into the target file and Print sends any
 * unprinted parts, each first closing out the content still held in Report. The parts list, the
 * printed-parts counter and the temporary folder are shared by these paths, and Dispose deletes
 * that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;

namespace DradaVia.ED.Gov
{
	/// <summary>
	/// Holds the MigraDoc document of a report and writes it out: PDF file, printer, split parts.
	/// </summary>
	public abstract class MigraDocEngineBase : IGridReportEngine
	{
		#region Fields
		/// <summary>
		/// Paths of the rendered part PDFs, in the order they were made.
		/// </summary>
		private readonly List<string> parts = new List<string>();
		/// <summary>
		/// Index of the next part in parts to send to the printer, so each part is printed once.
		/// </summary>
		private int printedParts;
		/// <summary>
		/// Created on the first AddPart; null means no part files exist yet.
		/// </summary>
		private string partsFolder;
		#endregion

		#region CTOR
		static MigraDocEngineBase()
		{
			// The font resolver is global to PdfSharpCore and is set once, before any engine
			// renders.
			GlobalFontSettings.FontResolver = new ReportFontResolver();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the document being built
		/// </summary>
		protected Document Report { get; set; }

		/// <summary>
		/// Gets or sets whether the engine has been disposed
		/// </summary>
		protected bool DisposedValue { get; set; }

		/// <inheritdoc/>
		public bool IsSplit
		{
			get { return this.parts.Count > 0; }
		}

		/// <summary>
		/// Gets or sets how many parts bound for the printer are held before they are printed
		/// </summary>
		public int MaximumSplitBacklog { get; set; } = 1;

		/// <inheritdoc/>
		public string Title { get; set; }
		#endregion

		#region Methods
		/// <inheritdoc/>
		public abstract bool NewReport(int startPageNumber = 1);

		/// <inheritdoc/>
		public bool Save(string filename, string password = "")
		{
			bool success = false;
			try
			{
				if (this.IsSplit)
				{
					this.CloseRemainingPart(password);
					// ZipArchiveMode.Create needs a new file, so any existing file is removed
					// first.
					File.Delete(filename);
					using (ZipArchive zip = ZipFile.Open(filename, ZipArchiveMode.Create))
					{
						foreach (string part in this.parts)
						{
							zip.CreateEntryFromFile(part, Path.GetFileName(part));
						}
					}
				}
				else
				{
					this.Render(this.Report, filename, password);
				}
				success = true;
			}
			catch (Exception ex)
			{
				ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Error);
			}
			return success;
		}

		/// <inheritdoc/>
		public bool Print(string documentname = null)
		{
			bool success = false;
			try
			{
				if (this.IsSplit)
				{
					// Content added after the last Split becomes one more part before the parts
					// are printed.
					this.CloseRemainingPart(string.Empty);
					success = this.PrintParts();
				}
				else
				{
					string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".pdf");
					this.Render(this.Report, file, string.Empty);
					// The job is named, in order of choice, by documentname, then Title, then
					// "Report".
					success = this.SendToPrinter(file, string.IsNullOrEmpty(documentname) ? this.Title ?? "Report" : documentname);
					File.Delete(file);
				}
			}
			catch (Exception ex)
			{
				ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Error);
			}
			return success;
		}

		/// <inheritdoc/>
		public bool Split(string reportname, string first, string last, PrintingEnum.PrinterOutputOptions outputto, string password, int startPageNumber, bool final)
		{
			bool success = false;
			try
			{
				// For example, reportname "Roster" with first "Adams" and last "Moore" gives a
				// part named "Roster Adams - Moore".
				this.AddPart(string.Format("{0} {1} - {2}", reportname, first, last), password);
				success = true;
				// With MaximumSplitBacklog 1, each part prints as soon as it is rendered; with 3,
				// unprinted parts are sent in groups of three, and the final part flushes the
				// remainder.
				if ((outputto & PrintingEnum.PrinterOutputOptions.Printer) == PrintingEnum.PrinterOutputOptions.Printer &&
					(final || this.parts.Count - this.printedParts >= this.MaximumSplitBacklog))
				{
					success = this.PrintParts();
				}

				Section previous = this.Report.LastSection;
				if (final)
				{
					// Clearing Report stops CloseRemainingPart from adding this content a second
					// time.
					this.Report = null;
				}
				else if (this.NewReport(startPageNumber))
				{
					// the next part keeps the pages' layout, header and footer
					Section next = this.Report.LastSection;
					next.PageSetup = previous.PageSetup.Clone();
					// A startPageNumber of zero or less keeps the StartingNumber copied from the
					// previous section.
					if (startPageNumber > 0)
					{
						next.PageSetup.StartingNumber = startPageNumber;
					}
					next.Headers = previous.Headers.Clone();
					next.Footers = previous.Footers.Clone();
				}
			}
			catch (Exception ex)
			{
				ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Error);
			}
			return success;
		}

		/// <inheritdoc/>
		public void WriteGrid(DataGridView grid)
		{
			// Only visible columns are printed, in the order the user sees them.
			DataGridViewColumn[] columns = grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToArray();
			Section section = this.Report.LastSection;
			double width = section.PageSetup.PageWidth.Point - section.PageSetup.LeftMargin.Point - section.PageSetup.RightMargin.Point;
			// Column widths are shares of the printable width: with 468 points between the
			// margins, grid columns of 100 and 300 pixels become 117 and 351 points. The minimum
			// of 1 avoids dividing by zero when the widths sum to zero.
			double gridwidth = Math.Max(1, columns.Sum(c => c.Width));

			Table table = section.AddTable();
			table.Borders.Width = 0.5;
			foreach (DataGridViewColumn column in columns)
			{
				table.AddColumn(Unit.FromPoint(width * column.Width / gridwidth));
			}

			Row row = table.AddRow();
			// A heading row is repeated at the top of each page the table spans.
			row.HeadingFormat = true;
			row.Format.Font.Bold = true;
			for (int c = 0; c < columns.Length; c++)
			{
				row.Cells[c].AddParagraph(columns[c].HeaderText ?? string.Empty);
			}

			foreach (DataGridViewRow gridrow in grid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible && !r.IsNewRow))
			{
				row = table.AddRow();
				for (int c = 0; c < columns.Length; c++)
				{
					// Cells are read by the column's Index, not its DisplayIndex, because columns
					// was sorted by display order.
					row.Cells[c].AddParagraph(Convert.ToString(gridrow.Cells[columns[c].Index].FormattedValue) ?? string.Empty);
				}
			}
		}

		/// <summary>
		/// Removes the files of the split parts
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// Removes the files of the split parts
		/// </summary>
		/// <param name="disposing">True when called from <see cref="Dispose()"/></param>
		protected virtual void Dispose(bool disposing)
		{
			if (!this.DisposedValue)
			{
				if (disposing && this.partsFolder != null && Directory.Exists(this.partsFolder))
				{
					Directory.Delete(this.partsFolder, true);
				}
				this.DisposedValue = true;
			}
		}

		/// <summary>
		/// A drawing context for measuring text in points
		/// </summary>
		protected static XGraphics CreateMeasureContext()
		{
			// The measuring surface is 612 by 792 points, a US Letter page.
			return XGraphics.CreateMeasureContext(new XSize(612, 792), XGraphicsUnit.Point, XPageDirection.Downwards);
		}

		/// <summary>
		/// Renders a document to a PDF file
		/// </summary>
		/// <param name="document">The document</param>
		/// <param name="filename">The PDF file</param>
		/// <param name="password">Password needed to open the file; none when empty</param>
		protected void Render(Document document, string filename, string password)
		{
			PdfDocumentRenderer renderer = new PdfDocumentRenderer(false);
			// A clone is rendered, so Report is left as it was.
			renderer.Document = document.Clone();
			renderer.RenderDocument();
			renderer.PdfDocument.Info.Title = this.Title ?? string.Empty;
			if (!string.IsNullOrEmpty(password))
			{
				renderer.PdfDocument.SecuritySettings.UserPassword = password;
				// The same password is used both to open the file and as the owner password.
				renderer.PdfDocument.SecuritySettings.OwnerPassword = password;
			}
			renderer.PdfDocument.Save(filename);
		}

		private void AddPart(string name, string password)
		{
			if (this.partsFolder == null)
			{
				this.partsFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
				Directory.CreateDirectory(this.partsFolder);
			}
			// Splitting on the invalid file name characters and joining the pieces drops those
			// characters.
			name = string.Concat(name.Split(Path.GetInvalidFileNameChars()));
			// The three-digit sequence prefix, like "002 Roster Adams - Moore.pdf", keeps the
			// parts in order; PrintParts strips it again to name the print job.
			string file = Path.Combine(this.partsFolder, string.Format("{0:000} {1}.pdf", this.parts.Count + 1, name));
			this.Render(this.Report, file, password);
			this.parts.Add(file);
		}

		private void CloseRemainingPart(string password)
		{
			// Only a document with content in some section becomes a part; otherwise nothing is
			// added.
			if (this.Report != null && this.Report.Sections.Cast<Section>().Any(s => s.Elements.Count > 0))
			{
				this.AddPart(this.Title ?? "Report", password);
				this.Report = null;
			}
		}

		private bool PrintParts()
		{
			bool success = true;
			for (; this.printedParts < this.parts.Count; this.printedParts++)
			{
				string part = this.parts[this.printedParts];
				// The print call comes before "&& success", so a failed part doesn't stop later
				// parts from printing, but the result stays false.
				success = this.SendToPrinter(part, Path.GetFileNameWithoutExtension(part).Substring(4)) && success;
			}
			return success;
		}

		private bool SendToPrinter(string pdffile, string documentname)
		{
			// With no printer set by the program, the job is logged and reported as failed.
			if (ReportFactory.Printer == null)
			{
				ApplicationObjects.Logger.LogCustomException(string.Format("No printer is set up: {0} was not printed", documentname), false, ExceptionLoggingEnum.ExceptionType.Error);
				return false;
			}
			return ReportFactory.Printer.Print(pdffile, documentname);
		}
		#endregion
	}
}
