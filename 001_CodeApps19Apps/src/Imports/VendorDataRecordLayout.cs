using FileHelpers;
namespace DradaVia.ED.Gov.ApplicationProcessing.Imports {
	/// <summary>
	/// One more federal school code of an ISIR with its housing plan, written to tbl_E_Vendor.
	/// </summary>
	[FixedLengthRecord]
	class VendorDataRecordLayout {
		/// <summary>
		/// Six characters, trimmed on both sides. The housing code after it is one character and is
		/// not trimmed.
		/// </summary>
		[FieldFixedLength(6), DatabaseField("tbl_E_Vendor", "VENDOR"), FieldTrim(TrimMode.Both)]
		public string VENDOR;

		[FieldFixedLength(1), DatabaseField("tbl_E_Vendor", "HOUSINGCODE")]
		public string HOUSINGCODE;
	}
}
