/*
 * Describes a fixed-length block of six NSLDS fields. FileHelpers reads the fields in declaration
 * order: 6+6+6+1+1+1, so 21 characters. Each field is tagged with the table and column it maps to.
 */
using FileHelpers;
namespace DradaVia.ED.Gov.ApplicationProcessing.Imports {
	/// <summary>
	/// NSLDS summary of an ISIR: aggregate loan balances into tbl_E_NSLDS, Direct Loan MPN flags into tbl_A_Demographic.
	/// </summary>
	[FixedLengthRecord]
	class NSLDSDataRecordLayout {
		/// <summary>
		/// The three 6-character amounts are kept as text. An empty field reads as null rather than
		/// an empty string.
		/// </summary>
		[FieldFixedLength(6), DatabaseField("tbl_E_NSLDS", "AGGSUBTOT"), FieldNullValue(null)]
		public string AGGSUBTOT;

		[FieldFixedLength(6), DatabaseField("tbl_E_NSLDS", "AGGUNSUBTOT"), FieldNullValue(null)]
		public string AGGUNSUBTOT;

		[FieldFixedLength(6), DatabaseField("tbl_E_NSLDS", "PERKCUMAMT"), FieldNullValue(null)]
		public string PERKCUMAMT;

		/// <summary>
		/// The single-character flags map by their attributes, since the first two field names
		/// differ from their columns.
		/// </summary>
		[FieldFixedLength(1), DatabaseField("tbl_A_Demographic", "ISIRDLMPN"), FieldNullValue(null)]
		public string DLMPN;

		[FieldFixedLength(1), DatabaseField("tbl_A_Demographic", "ISIRDLPLUSMPN"), FieldNullValue(null)]
		public string DLPLUSMPN;

		[FieldFixedLength(1), DatabaseField("tbl_A_Demographic", "ISIRDLGRADMPN"), FieldNullValue(null)]
		public string ISIRDLGRADMPN;
	}
}
