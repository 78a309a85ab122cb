namespace DradaVia.ED.Gov
{
	/// <summary>
	/// Free text added to the last section of a fixed-format report with <see cref="WriteToReport"/>.
	/// </summary>
	public interface IFixedFormatReportTextLayout
	{
		/// <summary>
		/// Adds a line of text
		/// </summary>
		void WriteLine(string text);

		/// <summary>
		/// Writes the text to the report
		/// </summary>
		void WriteToReport();
	}
}
