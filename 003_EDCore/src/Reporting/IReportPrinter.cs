namespace DradaVia.ED.Gov
{
	/// <summary>
	/// The printer the reports are sent to; the program supplies it through <see cref="ReportFactory.Printer"/>.
	/// </summary>
	public interface IReportPrinter
	{
		/// <summary>
		/// Prints a PDF file
		/// </summary>
		/// <param name="pdffile">The PDF file to print</param>
		/// <param name="documentname">Name of the print job</param>
		/// <returns>True if the document was printed</returns>
		bool Print(string pdffile, string documentname);
	}
}
