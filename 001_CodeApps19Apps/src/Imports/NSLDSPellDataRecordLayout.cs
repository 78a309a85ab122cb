/*
 * Describes one fixed-width Pell record for FileHelpers, read field by field in declaration order
 * over 62 characters, with each field tagged with a table and column. The numeric fields parse to
 * nullable int, and empty fields stay null.
 */
using FileHelpers;
namespace DradaVia.ED.Gov.ApplicationProcessing.Imports {
	[FixedLengthRecord]
	class NSLDSPellDataRecordLayout {

		[FieldFixedLength(2), DatabaseField("tbl_E_NSLDSPell", "PELLSEQUENCE"), FieldNullValue(null)]
		public string PELLSEQUENCE;

		[FieldFixedLength(3), DatabaseField("tbl_E_NSLDSPell", "PELLVERIFFLAG"), FieldNullValue(null)]
		public string PELLVERIFFLAG;

		[FieldFixedLength(6), DatabaseField("tbl_E_NSLDSPell", "NSLDSEFC"), FieldNullValue(null)]
		public int? NSLDSEFC;

		[FieldFixedLength(8), DatabaseField("tbl_E_NSLDSPell", "PELLSCHOOL"), FieldNullValue(null)]
		public string PELLSCHOOL;

		[FieldFixedLength(2), DatabaseField("tbl_E_NSLDSPell", "PELLTRANS"), FieldNullValue(null)]
		public string PELLTRANS;

		[FieldFixedLength(8), DatabaseField("tbl_E_NSLDSPell", "PELLUPDT"), FieldNullValue(null)]
		public string PELLUPDT;

		[FieldFixedLength(6), DatabaseField("tbl_E_NSLDSPell", "PELLSCHAMT"), FieldNullValue(null)]
		public int? PELLSCHAMT;

		[FieldFixedLength(6), DatabaseField("tbl_E_NSLDSPell", "PELLAMTPAID"), FieldNullValue(null)]
		public int? PELLAMTPAID;

		/// <summary>
		/// Unlike the amount fields around it, this 7-character field stays text, so parsing does
		/// not check it as a number.
		/// </summary>
		[FieldFixedLength(7), DatabaseField("tbl_E_NSLDSPell", "PELLSCHEDAWD"), FieldNullValue(null)]
		public string PELLSCHEDAWD;

		[FieldFixedLength(6), DatabaseField("tbl_E_NSLDSPell", "PELLAWARDAMT"), FieldNullValue(null)]
		public int? PELLAWARDAMT;

		/// <summary>
		/// The DatabaseField column is PELLAEI while the C# field is PELLAEI1. The column comes
		/// from the attribute, not from the field name.
		/// </summary>
		[FieldFixedLength(1), DatabaseField("tbl_E_NSLDSPell", "PELLAEI"), FieldNullValue(null)]
		public string PELLAEI1;

		[FieldFixedLength(3), DatabaseField("tbl_E_NSLDSPell", "PELLSEQ"), FieldNullValue(null)]
		public string PELLSEQ;

		//not used - fillers
		[FieldFixedLength(4), FieldNullValue(null), FieldValueDiscarded]
		public string Filler;
	}
}
