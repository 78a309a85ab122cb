/*
 * Describes one fixed-width TEACH record for FileHelpers: eleven fields read in declaration order
 * over 47 characters, each tagged with a table and column, with empty fields left null.
 */
using FileHelpers;
namespace DradaVia.ED.Gov.ApplicationProcessing.Imports {
	/// <summary>
	/// Moving or resizing any field shifts the positions of all fields after it.
	/// </summary>
	[FixedLengthRecord]
	class NSLDSTEACHDataRecordLayout {
		[FieldFixedLength(2), DatabaseField("tbl_E_NSLDSTEACH", "TEACHSEQUENCE"), FieldNullValue(null)]
		public string TEACHSEQUENCE;

		[FieldFixedLength(8), DatabaseField("tbl_E_NSLDSTEACH", "TEACHSCHOOL"), FieldNullValue(null)]
		public string TEACHSCHOOL;

		[FieldFixedLength(2), DatabaseField("tbl_E_NSLDSTEACH", "TEACHTRANS"), FieldNullValue(null)]
		public string TEACHTRANS;

		[FieldFixedLength(8), DatabaseField("tbl_E_NSLDSTEACH", "TEACHUPDT"), FieldNullValue(null)]
		public string TEACHUPDT;

		/// <summary>
		/// The three amount fields that follow are parsed as nullable ints, so their 6 characters
		/// must be digits or blank. The year and flag fields after them remain text.
		/// </summary>
		[FieldFixedLength(6), DatabaseField("tbl_E_NSLDSTEACH", "TEACHSCHAWARD"), FieldNullValue(null)]
		public int? TEACHSCHAWARD;

		[FieldFixedLength(6), DatabaseField("tbl_E_NSLDSTEACH", "TEACHAMTPAID"), FieldNullValue(null)]
		public int? TEACHAMTPAID;

		[FieldFixedLength(6), DatabaseField("tbl_E_NSLDSTEACH", "TEACHAWARDAMT"), FieldNullValue(null)]
		public int? TEACHAWARDAMT;

		[FieldFixedLength(1), DatabaseField("tbl_E_NSLDSTEACH", "TEACHYRSCH"), FieldNullValue(null)]
		public string TEACHYRSCH;

		[FieldFixedLength(3), DatabaseField("tbl_E_NSLDSTEACH", "TEACHSEQ"), FieldNullValue(null)]
		public string TEACHSEQ;

		[FieldFixedLength(4), DatabaseField("tbl_E_NSLDSTEACH", "TEACHAWARDYR"), FieldNullValue(null)]
		public string TEACHAWARDYR;

		[FieldFixedLength(1), DatabaseField("tbl_E_NSLDSTEACH", "TEACHLOANCON"), FieldNullValue(null)]
		public string TEACHLOANCON;
	}
}
