namespace DradaVia.ED.Gov
{
	/// <summary>
	/// Two columns of text in a fixed-format report, a left and a right one, written with <see cref="WriteToReport"/>.
	/// </summary>
	public interface IFixedFormatNewspaper
	{
		/// <summary>
		/// Adds a line
		/// </summary>
		/// <param name="left">Text of the left column</param>
		/// <param name="right">Text of the right column</param>
		void AddLine(string left, string right);

		/// <summary>
		/// Writes the columns to the report
		/// </summary>
		void WriteToReport();
	}
}
