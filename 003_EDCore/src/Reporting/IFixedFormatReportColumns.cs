namespace DradaVia.ED.Gov
{
	/// <summary>
	/// Columns of text in a fixed-format report, filled line by line and written with <see cref="WriteToReport"/>.
	/// </summary>
	public interface IFixedFormatReportColumns
	{
		/// <summary>
		/// Starts or ends a group of lines kept together on one page
		/// </summary>
		/// <param name="row">First line of the group, or its last when <paramref name="start"/> is false</param>
		/// <param name="start">True to start the group, false to end it</param>
		void MarkGroup(int row, bool start = true);

		/// <summary>
		/// Sets the width in characters, alignment, left padding in characters and wrapping of a column
		/// </summary>
		void SetColumnStats(int column, int width, PrintingEnum.Justification justification, int padding = 0, PrintingEnum.WrappingMode wrapping = PrintingEnum.WrappingMode.WordWrap);

		/// <summary>
		/// Sets the text of a column on a line
		/// </summary>
		void SetText(int row, int column, object text);

		/// <summary>
		/// Writes the columns to the report
		/// </summary>
		void WriteToReport();
	}
}
