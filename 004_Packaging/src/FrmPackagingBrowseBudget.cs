namespace DradaVia.ED.Gov.Packaging
{
	/// <summary>
	/// The budget items of a packaging record (browse packaging, Budget button).
	/// </summary>
	public class FrmPackagingBrowseBudget : FrmPackagingBrowseRecords
	{
		/// <summary>
		/// Gets the data dictionary ID of the window's caption.
		/// </summary>
		protected override string CaptionID
		{
			get { return "P.L.PKGBROWSEBUDGET"; }
		}

		/// <summary>
		/// Gets the SQL reading the rows.
		/// </summary>
		protected override string Sql
		{
			// The three ? markers take SSNOrig, NameID and TransNumber, in that order, from the
			// base Parameters. ORDER BY SEQNUM keeps the budget items in their stored sequence.
			get { return "SELECT SEQNUM, CODE, [DESCRIPTION], AMOUNT FROM tbl_P_StudentBudget WHERE SSNORIG = ? AND NAMEID = ? AND TRANS = ? ORDER BY SEQNUM"; }
		}

		/// <summary>
		/// Gets the tables whose data dictionary fields caption the columns.
		/// </summary>
		protected override string[] Tables
		{
			get { return new string[] { "tbl_P_StudentBudget" }; }
		}
	}
}
