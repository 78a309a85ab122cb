/*
 * Lays out one 13-character fund slot as an 8-character code and a 5-character amount, both kept
 * as text until the converter worker validates them.
 */
using FileHelpers;

namespace DradaVia.ED.Gov.Packaging.Imports {
	[FixedLengthRecord()]
	class AddFundRL {
		[FieldFixedLength(8)]
		[DatabaseField("tbl_P_StudentFund", "CODE")]
		[DatabaseField("tbl_P_StudentAwardTerms", "CODE")]
		public string FundCode;

		[FieldFixedLength(5)]
		[FieldNullValue(null)]
		[DatabaseField("tbl_P_StudentAwardTerms", "AMOUNT")]
		public string FundValue;
	}
}
