namespace DradaVia.ED.Gov
{
	/// <summary>
	/// Creates the report engines and holds the printer they print to.
	/// </summary>
	public static class ReportFactory
	{
		/// <summary>
		/// Kind of report engine
		/// </summary>
		public enum EngineType
		{
			/// <summary>
			/// Report of fixed-width text, tables and columns
			/// </summary>
			FixedFormat,

			/// <summary>
			/// Report printing the contents of a grid
			/// </summary>
			Grid
		}

		/// <summary>
		/// Gets or sets the printer the reports are sent to; set by the program
		/// </summary>
		public static IReportPrinter Printer { get; set; }

		/// <summary>
		/// Creates a report engine; the MigraDoc engine serves every kind
		/// </summary>
		/// <param name="type">Kind of engine wanted</param>
		/// <returns>The engine</returns>
		public static IFixedFormatReportEngine Create(EngineType type = EngineType.FixedFormat)
		{
			// The type is not used. Every call gets a new MigraDoc engine.
			return new MigraDocReportEngine();
		}
	}
}
