using System;

namespace DradaVia.ED.Gov
{
	/// <summary>
	/// A report being built and its output: printer, file or split parts.
	/// </summary>
	public interface IReportEngine : IDisposable
	{
		/// <summary>
		/// True once the report has been split into parts
		/// </summary>
		bool IsSplit { get; }

		/// <summary>
		/// Gets or sets the name of the report: the PDF title and the name of its print job
		/// </summary>
		string Title { get; set; }

		/// <summary>
		/// Starts a new, empty report
		/// </summary>
		/// <param name="startPageNumber">Number of the first page</param>
		/// <returns>True if the report was started</returns>
		bool NewReport(int startPageNumber = 1);

		/// <summary>
		/// Sends the report to the printer
		/// </summary>
		/// <param name="documentname">Name of the print job; the report's title when empty</param>
		/// <returns>True if the printer took the report</returns>
		bool Print(string documentname = null);

		/// <summary>
		/// Writes the report as a PDF file, or a zip file of its parts when it is split
		/// </summary>
		/// <param name="filename">File to write</param>
		/// <param name="password">Password needed to open the PDF; none when empty</param>
		/// <returns>True if the file was written</returns>
		bool Save(string filename, string password = "");

		/// <summary>
		/// Closes the pages written so far as one part of the report and starts the next part
		/// </summary>
		/// <param name="reportname">Name of the report</param>
		/// <param name="first">Description of the first record in the part</param>
		/// <param name="last">Description of the last record in the part</param>
		/// <param name="outputto">Destination of the report; parts bound for the printer are printed as they build up</param>
		/// <param name="password">Password of the part's PDF</param>
		/// <param name="startPageNumber">Number of the first page of the next part</param>
		/// <param name="final">True for the last part: no next part is started</param>
		/// <returns>True if the part was written</returns>
		bool Split(string reportname, string first, string last, PrintingEnum.PrinterOutputOptions outputto, string password, int startPageNumber, bool final);
	}
}
