using System.Drawing;

namespace DradaVia.ED.Gov
{
	/// <summary>
	/// Ways of starting a fixed-format report.
	/// </summary>
	public static class FixedFormatReportEngineExtensions
	{
		/// <summary>
		/// Starts a new report in the given monospaced font
		/// </summary>
		/// <param name="engine">The report engine</param>
		/// <param name="font">Font of the report</param>
		/// <returns>True if the report was started</returns>
		public static bool NewReport(this IFixedFormatReportEngine engine, ReportEngineEnum.FontEnum font)
		{
			engine.DefaultFontName = FontFamily.GenericMonospace.Name;
			// The enum's numeric value becomes the font size.
			engine.DefaultFontSize = (float)font;
			// Always numbers the first page 1.
			return engine.NewReport(1);
		}
	}
}
