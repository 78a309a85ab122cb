using FileHelpers;

namespace DradaVia.ED.Gov.Packaging.Imports {
	/// <summary>
	/// This sub layout contains address and phone information.
	/// </summary>
	[FixedLengthRecord()]
	public class AddressPhoneRL {
		/// <summary>
		/// The street address of the student.
		/// </summary>
		[FieldFixedLength(35)]
		[FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.LADDRESS")]
		[FieldNullValue((string)null)]
		public string ADDRESS;
		
		/// <summary>
		/// The city of the student.
		/// </summary>
		[FieldFixedLength(16)]
		[FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.LCITY")]
		[FieldNullValue((string)null)]
		public string CITY;

		/// <summary>
		/// The state of the student.
		/// </summary>
		[FieldFixedLength(2)]
		[FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.LSTATE")]
		[FieldNullValue((string)null)]
		public string STATE;

		/// <summary>
		/// The zip of the student.
		/// </summary>
		[FieldFixedLength(9)]
		[FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.LZIP")]
		[FieldNullValue((string)null)]
		public string ZIP;

		/// <summary>
		/// The Phone of the student.
		/// </summary>
		[FieldFixedLength(10)]
		[FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.LPHONE")]
		[FieldNullValue((string)null)]
		public string PHONE;
	}
}
