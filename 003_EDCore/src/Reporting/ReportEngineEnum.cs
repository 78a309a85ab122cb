namespace DradaVia
{
	/// <summary>
	/// Enumerations used by the report engines.
	/// </summary>
	public static class ReportEngineEnum
	{
		/// <summary>
		/// Report fonts; the value is the size in points of the monospaced font
		/// </summary>
		public enum FontEnum
		{
			/// <summary>
			/// The value is the font's size in points, so a new font needs its point size as its
			/// value.
			/// </summary>
			Courier12 = 12
		}
	}
}
