namespace DradaVia.ED.Gov.Packaging
{
	/// <summary>
	/// The funds awarded in a packaging record (browse packaging, Fund button).
	/// </summary>
	public class FrmPackagingBrowseFund : FrmPackagingBrowseRecords
	{
		/// <summary>
		/// Gets the data dictionary ID of the window's caption.
		/// </summary>
		protected override string CaptionID
		{
			get { return "P.L.PKGBROWSEFUND"; }
		}

		/// <summary>
		/// Gets the SQL reading the rows.
		/// </summary>
		protected override string Sql
		{
			// The LEFT JOIN keeps awarded funds that have no tbl_P_Fund row, with a null TITLE.
			// Ordering by CODE and then SPLIT keeps the split rows of one fund together.
			get { return "SELECT tbl_P_StudentFund.CODE, tbl_P_Fund.TITLE, tbl_P_StudentFund.AIDTYPE, tbl_P_StudentFund.DEC, tbl_P_StudentFund.CALC, tbl_P_StudentFund.REV, tbl_P_StudentFund.SPLIT, tbl_P_StudentFund.PREVTOTAL FROM tbl_P_StudentFund LEFT JOIN tbl_P_Fund ON tbl_P_StudentFund.CODE = tbl_P_Fund.CODE WHERE tbl_P_StudentFund.SSNORIG = ? AND tbl_P_StudentFund.NAMEID = ? AND tbl_P_StudentFund.TRANS = ? ORDER BY tbl_P_StudentFund.CODE, tbl_P_StudentFund.SPLIT"; }
		}

		/// <summary>
		/// Gets the tables whose data dictionary fields caption the columns.
		/// </summary>
		protected override string[] Tables
		{
			get { return new string[] { "tbl_P_StudentFund", "tbl_P_Fund" }; }
		}
	}
}
