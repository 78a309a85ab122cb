using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
	/// <summary>
	/// A report engine that prints the contents of a grid.
	/// </summary>
	public interface IGridReportEngine : IReportEngine
	{
		/// <summary>
		/// Writes the visible columns and rows of a grid to the report
		/// </summary>
		/// <param name="grid">The grid to write</param>
		void WriteGrid(DataGridView grid);
	}
}
