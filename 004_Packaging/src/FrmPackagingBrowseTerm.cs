namespace DradaVia.ED.Gov.Packaging
{
	/// <summary>
	/// The terms of a packaging record (browse packaging, Term button).
	/// </summary>
	public class FrmPackagingBrowseTerm : FrmPackagingBrowseRecords
	{
		/// <summary>
		/// Gets the data dictionary ID of the window's caption.
		/// </summary>
		protected override string CaptionID
		{
			get { return "P.L.PKGBROWSETERM"; }
		}

		/// <summary>
		/// Gets the SQL reading the rows.
		/// </summary>
		protected override string Sql
		{
			// The three ? markers take the base Parameters: SSNOrig, NameID and TransNumber. Rows
			// come back in TERM order.
			get { return "SELECT TERM, TERMDESC, ENROLLDESC FROM tbl_P_StudentTermDef WHERE SSNORIG = ? AND NAMEID = ? AND TRANS = ? ORDER BY TERM"; }
		}

		/// <summary>
		/// Gets the tables whose data dictionary fields caption the columns.
		/// </summary>
		protected override string[] Tables
		{
			get { return new string[] { "tbl_P_StudentTermDef" }; }
		}
	}
}
