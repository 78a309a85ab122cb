using System;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
	/// <summary>
	/// A report offered to the user: its options, where it may go, and running it.
	/// </summary>
	public interface IReportOptions : IDisposable
	{
		/// <summary>
		/// Gets whether the report can run for several students
		/// </summary>
		bool AllowMultiple { get; }

		/// <summary>
		/// Gets whether the records can be chosen by selection criteria
		/// </summary>
		bool AllowSelectionCriteria { get; }

		/// <summary>
		/// Gets whether the report can run for one student
		/// </summary>
		bool AllowSingle { get; }

		/// <summary>
		/// Gets whether the students can be read from a file of SSNs
		/// </summary>
		bool AllowSSN { get; }

		/// <summary>
		/// Gets the name of the report
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets the destinations the report allows
		/// </summary>
		PrintingEnum.PrinterOutputOptions OutputOptions { get; }

		/// <summary>
		/// Sets where the report goes
		/// </summary>
		PrintingEnum.PrinterOutputOptions OutputTo { set; }

		/// <summary>
		/// Sets the file the report is written to
		/// </summary>
		string ReportFile { set; }

		/// <summary>
		/// Sets the password of the report file
		/// </summary>
		string ReportPassword { set; }

		/// <summary>
		/// Lets the user build a file of SSNs
		/// </summary>
		/// <returns>True if a file was built</returns>
		bool BuildSSNFile();

		/// <summary>
		/// The options of the report
		/// </summary>
		UserControl GetInterface();

		/// <summary>
		/// Tells the options whether one student or several are reported
		/// </summary>
		void OnSingleMultipleChange(bool issingle);

		/// <summary>
		/// Runs the report to its destination
		/// </summary>
		bool Run();

		/// <summary>
		/// Lets the user choose the records by selection criteria
		/// </summary>
		void ShowSelectionCriteria();

		/// <summary>
		/// Checks the options before the report runs
		/// </summary>
		bool ValidateOptions();

		/// <summary>
		/// Checks a file of SSNs
		/// </summary>
		bool ValidateSSNFile(string filename);
	}
}
