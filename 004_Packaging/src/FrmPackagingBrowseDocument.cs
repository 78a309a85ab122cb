namespace DradaVia.ED.Gov.Packaging
{
	/// <summary>
	/// The documents tracked for the student of a packaging record (browse packaging, Document button).
	/// </summary>
	public class FrmPackagingBrowseDocument : FrmPackagingBrowseRecords
	{
		/// <summary>
		/// Gets the data dictionary ID of the window's caption.
		/// </summary>
		protected override string CaptionID
		{
			get { return "P.L.PKGBROWSEDOCUMENT"; }
		}

		/// <summary>
		/// Gets the SQL reading the rows.
		/// </summary>
		protected override string Sql
		{
			// The LEFT JOIN keeps tracked documents that have no tbl_A_Document row, and their
			// TITLE comes back null. The query has only one ? marker, which matches the single
			// value in Parameters.
			get { return "SELECT tbl_A_DocTracking.DOCCODE, tbl_A_Document.TITLE, tbl_A_DocTracking.DOCSTATUS, tbl_A_DocTracking.RECDATE, tbl_A_DocTracking.DOCDTADD, tbl_A_DocTracking.DOCVERREQ, tbl_A_DocTracking.DOCPKGREQ FROM tbl_A_DocTracking LEFT JOIN tbl_A_Document ON tbl_A_DocTracking.DOCCODE = tbl_A_Document.CODE WHERE tbl_A_DocTracking.SSNORIG = ? ORDER BY tbl_A_DocTracking.DOCCODE"; }
		}

		/// <summary>
		/// Gets the values of the SQL parameters: documents are tracked per student.
		/// </summary>
		protected override object[] Parameters
		{
			// This must hold exactly one value for each ? in Sql. NameID and TransNumber are left
			// out because the query has no marker for them.
			get { return new object[] { SSNOrig }; }
		}

		/// <summary>
		/// Gets the module of the data dictionary fields of the columns.
		/// </summary>
		protected override string FieldModule
		{
			// The columns come from the B tables, so their fields are looked up under module B
			// rather than the base default P.
			get { return "B"; }
		}

		/// <summary>
		/// Gets the tables whose data dictionary fields caption the columns.
		/// </summary>
		protected override string[] Tables
		{
			get { return new string[] { "tbl_A_DocTracking", "tbl_A_Document" }; }
		}
	}
}
