namespace DradaVia.ED.Gov
{
	/// <summary>
	/// A report of fixed-width text: lines, list headers, tables and columns laid out in characters.
	/// </summary>
	public interface IFixedFormatReportEngine : IReportEngine
	{
		/// <summary>
		/// Gets or sets the font of new reports
		/// </summary>
		string DefaultFontName { get; set; }

		/// <summary>
		/// Gets or sets the font size of new reports
		/// </summary>
		float DefaultFontSize { get; set; }

		/// <summary>
		/// Gets or sets whether the lines written go under the list header
		/// </summary>
		bool ListHeaderOn { get; set; }

		/// <summary>
		/// Gets or sets how many parts bound for the printer are held before they are printed
		/// </summary>
		int MaximumSplitBacklog { get; set; }

		/// <summary>
		/// Adds a table to the page header
		/// </summary>
		IFixedFormatReportTable AddHeaderTable(int columns);

		/// <summary>
		/// Removes the list header
		/// </summary>
		void ClearListHeader();

		/// <summary>
		/// A line of the given character across the page
		/// </summary>
		string GetRule(char c = '*');

		/// <summary>
		/// Writes the standard page header: date, time, page, module, title, query, sort and privacy statement
		/// </summary>
		void InitStandardHeader(string module, string title, string query = "", string sort = "", bool printPrivacyStatement = true);

		/// <summary>
		/// Starts columns of text written line by line
		/// </summary>
		IFixedFormatReportColumns InsertColumns(int columns);

		/// <summary>
		/// Starts two columns of text: a left one and a right one, with the rest of the line between them
		/// </summary>
		/// <param name="column1width">Width of the left column in characters</param>
		/// <param name="column2width">Width of the right column in characters</param>
		IFixedFormatNewspaper InsertNewspaper(int column1width, int column2width = 15);

		/// <summary>
		/// Starts a report whose sections are added to this one by <see cref="WriteSubReportToReport"/>
		/// </summary>
		IFixedFormatReportEngine InsertSubReport(bool resetpagenumbering, string bookmarkname = "");

		/// <summary>
		/// Starts a table
		/// </summary>
		IFixedFormatReportTable InsertTable(int columns);

		/// <summary>
		/// Keeps the lines that follow together on one page
		/// </summary>
		void MarkGroup();

		/// <summary>
		/// Writes empty lines
		/// </summary>
		void NextLine(int linesToSkip = 1);

		/// <summary>
		/// Starts a new page
		/// </summary>
		void NextPage(bool outputheader = true, bool outputfooter = true);

		/// <summary>
		/// Starts a new section, without header and footer
		/// </summary>
		void SectionBreak(bool resetpagenumbering);

		/// <summary>
		/// Sets a line of the list header
		/// </summary>
		void SetListHeader(int lineNum, string line);

		/// <summary>
		/// Ends the group started by <see cref="MarkGroup"/>
		/// </summary>
		void StopGroup();

		/// <summary>
		/// Writes a line
		/// </summary>
		void WriteLine(string data);

		/// <summary>
		/// Writes text wrapped at the page width
		/// </summary>
		/// <returns>The number of lines written</returns>
		int WriteLineWrap(string data);

		/// <summary>
		/// Adds the sub-report to the report it was inserted into
		/// </summary>
		void WriteSubReportToReport();
	}
}
