/*
 * Describes one fixed-width loan record for FileHelpers to parse. Each public field takes the next
 * run of characters in declaration order, sized by its FieldFixedLength, so a full record is 102
 * characters wide. Each field also carries a table and column name in DatabaseField, and
 * FieldNullValue(null) leaves it null when its characters are empty.
 */
using FileHelpers;
namespace DradaVia.ED.Gov.ApplicationProcessing.Imports {
	/// <summary>
	/// FileHelpers maps fields by their order in the class, so inserting, removing or resizing a
	/// field shifts the position of every field after it.
	/// </summary>
	[FixedLengthRecord]
	class NSLDSLoanDataRecordLayout {
		[FieldFixedLength(2), DatabaseField("tbl_E_NSLDSLoan", "SEQUENCE"), FieldNullValue(null)]
		public string SEQUENCE;

		[FieldFixedLength(1), DatabaseField("tbl_E_NSLDSLoan", "TYPECODE"), FieldNullValue(null)]
		public string TYPECODE;

		[FieldFixedLength(1), DatabaseField("tbl_E_NSLDSLoan", "CHANGEFLAG"), FieldNullValue(null)]
		public string CHANGEFLAG;

		[FieldFixedLength(2), DatabaseField("tbl_E_NSLDSLoan", "PROGCODE"), FieldNullValue(null)]
		public string PROGCODE;

		/// <summary>
		/// NETAMT is the one field here parsed as a number, so its 6 characters must hold an
		/// integer or be blank. Every other field stays as raw text, including the other amounts
		/// and the 8-character dates.
		/// </summary>
		[FieldFixedLength(6), DatabaseField("tbl_E_NSLDSLoan", "NETAMT"), FieldNullValue(null)]
		public int? NETAMT;

		[FieldFixedLength(2), DatabaseField("tbl_E_NSLDSLoan", "STATUSCODE"), FieldNullValue(null)]
		public string STATUSCODE;

		[FieldFixedLength(8), DatabaseField("tbl_E_NSLDSLoan", "STATUSDATE"), FieldNullValue(null)]
		public string STATUSDATE;

		[FieldFixedLength(6), DatabaseField("tbl_E_NSLDSLoan", "BALANCE"), FieldNullValue(null)]
		public string BALANCE;

		[FieldFixedLength(8), DatabaseField("tbl_E_NSLDSLoan", "OBALDATE"), FieldNullValue(null)]
		public string OBALDATE;

		[FieldFixedLength(8), DatabaseField("tbl_E_NSLDSLoan", "BEGINDATE"), FieldNullValue(null)]
		public string BEGINDATE;

		[FieldFixedLength(8), DatabaseField("tbl_E_NSLDSLoan", "ENDDATE"), FieldNullValue(null)]
		public string ENDDATE;

		[FieldFixedLength(3), DatabaseField("tbl_E_NSLDSLoan", "GACODE"), FieldNullValue(null)]
		public string GACODE;

		[FieldFixedLength(3), DatabaseField("tbl_E_NSLDSLoan", "REGIONCODE"), FieldNullValue(null)]
		public string REGIONCODE;

		[FieldFixedLength(8), DatabaseField("tbl_E_NSLDSLoan", "INSTITUTION"), FieldNullValue(null)]
		public string INSTITUTION;

		[FieldFixedLength(8), DatabaseField("tbl_E_NSLDSLoan", "CONTACTCODE"), FieldNullValue(null)]
		public string CONTACTCODE;

		[FieldFixedLength(3), DatabaseField("tbl_E_NSLDSLoan", "GRADELVL"), FieldNullValue(null)]
		public string GRADELVL;

		[FieldFixedLength(1), DatabaseField("tbl_E_NSLDSLoan", "XUNSUB"), FieldNullValue(null)]
		public string XUNSUB;

		[FieldFixedLength(1), DatabaseField("tbl_E_NSLDSLoan", "CAPINTEREST"), FieldNullValue(null)]
		public string CAPINTEREST;

		[FieldFixedLength(6), DatabaseField("tbl_E_NSLDSLoan", "DISBAMT"), FieldNullValue(null)]
		public string DISBAMT;

		[FieldFixedLength(8), DatabaseField("tbl_E_NSLDSLoan", "DISBDATE"), FieldNullValue(null)]
		public string DISBDATE;

		[FieldFixedLength(1), DatabaseField("tbl_E_NSLDSLoan", "SUBSTAT"), FieldNullValue(null)]
		public string SUBSTAT;

		/// <summary>
		/// Last field, covering characters 95 to 102 of the record.
		/// </summary>
		[FieldFixedLength(8), DatabaseField("tbl_E_NSLDSLoan", "SUBSTATDISBDATE"), FieldNullValue(null)]
		public string SUBSTATDISBDATE;

	}
}
