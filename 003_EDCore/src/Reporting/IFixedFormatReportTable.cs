namespace DradaVia.ED.Gov
{
	/// <summary>
	/// A table of a fixed-format report, filled cell by cell and written with <see cref="WriteToReport"/>.
	/// </summary>
	public interface IFixedFormatReportTable
	{
		/// <summary>
		/// Gets the number of rows
		/// </summary>
		int RowCount { get; }

		/// <summary>
		/// Sets the text of a cell
		/// </summary>
		void InsertText(int row, int column, object text);

		/// <summary>
		/// Puts a line of dashes across a row
		/// </summary>
		void InsertSeparatorLine(int row);

		/// <summary>
		/// Starts a table in the first cell of the row after the last one
		/// </summary>
		IFixedFormatReportTable InsertTable(int columns);

		/// <summary>
		/// Starts a table in a cell
		/// </summary>
		IFixedFormatReportTable InsertTable(int row, int column, int columns);

		/// <summary>
		/// Joins a cell with the cells to its right
		/// </summary>
		/// <param name="count">How many cells to the right are joined</param>
		void MergeCells(int row, int column, int count);

		/// <summary>
		/// Sets the alignment of one cell
		/// </summary>
		void SetCellJustification(int row, int column, PrintingEnum.Justification justification);

		/// <summary>
		/// Sets the width in characters, alignment, left padding in characters and wrapping of a column
		/// </summary>
		void SetColumnStats(int column, int width, PrintingEnum.Justification justification, int padding = 0, PrintingEnum.WrappingMode wrapping = PrintingEnum.WrappingMode.WordWrap);

		/// <summary>
		/// Makes a row a heading row, repeated at the top of each page the table runs onto
		/// </summary>
		void SetRowHeader(int row, bool isheader);

		/// <summary>
		/// Writes the table to the report
		/// </summary>
		void WriteToReport();
	}
}
