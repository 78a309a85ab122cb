/*
 * Maps one fixed-length import line onto a student record: a 9-character SSN, 2-character NAMEID
 * and TRANS fields, a 5-character sequence number and ten 13-character fund slots, 148 characters
 * in all. FileHelpers skips the FieldHidden fields, so the names and both fund lists are filled
 * only from code. The converter worker adds validated pairs through AddFundAmount, and
 * FundAmountsProcessed feeds the controller's table of imported funds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FileHelpers;

namespace DradaVia.ED.Gov.Packaging.Imports {
	[FixedLengthRecord()]
	class AddFundAmountsRL : PackagingRecordLayoutBase {
		//These are here so we can pass along the student name for the report
		[FieldHidden]
		string lastName;
		[FieldHidden]
		string firstName;
		[FieldHidden]
		string middleName;

		[FieldFixedLength(9)]
		[FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.SSNORIG", true)]
		[DatabaseField("tbl_P_Student", "SSNORIG")]
		public string SSNORIG;

		[FieldFixedLength(2)]
		[FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.NAMEID", true)]
		[DatabaseField("tbl_P_Student", "NAMEID")]
		public string NAMEID;
		
		[FieldFixedLength(2)]
		[FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.TRANS", true)]
		[DatabaseField("tbl_P_Student", "TRANS")]
		public string TRANS;

		[FieldFixedLength(5)]
		[FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.AddFundImportSequence", true)]
		public int SequenceNumber;

		[FieldFixedLength(13)]
		[FieldArrayLength(10)]
		[FieldConverter(typeof(SubRecordConverter<AddFundRL>))]
		public AddFundRL[] AddFundFields;
		
		public string LastName {
			get { return this.lastName; }
			set { this.lastName = value; }
		}
		
		public string FirstName {
			get { return this.firstName; }
			set { this.firstName = value; }
		}
		
		public string MiddleName {
			get { return this.middleName; }
			set { this.middleName = value; }
		}

		[FieldHidden]
		List<Tuple<string, int>> fundAmountsAdded = new List<Tuple<string, int>>();
		[FieldHidden]
		List<Tuple<string, int>> fundAmountsProcessed = new List<Tuple<string, int>>();

		/// <summary>
		/// Both accessors return a new array on each call, so callers cannot change the underlying
		/// lists.
		/// </summary>
		public Tuple<string, int>[] FundAmountsAdded {
			get { return fundAmountsAdded.ToArray(); }
		}

		public Tuple<string, int>[] FundAmountsProcessed {
			get { return fundAmountsProcessed.ToArray(); }
		}


		public void AddFundAmount(string code, int value) {
			fundAmountsAdded.Add(new Tuple<string, int>(code, value));
		}

		public void AddFundAmountProcessed(string code, int value) {
			fundAmountsProcessed.Add(new Tuple<string, int>(code, value));
		}

		public override string[] GetReportData() {
			List<string> retVal = new List<string>();
			// A record-level error takes precedence over field errors. Otherwise each field error
			// gets its own SSN-and-name line, message line and blank line. A record with neither
			// returns an empty array.
			if (!string.IsNullOrEmpty(this.RecordError)) {
				retVal.Add(string.Format("{0}   {1}", Genlib.FormatSSN(this.SSNORIG), Genlib.FormatName(this.FirstName, this.MiddleName, this.LastName, string.IsNullOrWhiteSpace(this.LastName))));
				retVal.Add(this.RecordError);
				retVal.Add(string.Empty);
			}
			else if (this.FieldErrors.Count > 0) {
				foreach (var error in this.FieldErrors) {
					retVal.Add(string.Format("{0}   {1}", Genlib.FormatSSN(this.SSNORIG), Genlib.FormatName(this.FirstName, this.MiddleName, this.LastName, string.IsNullOrWhiteSpace(this.LastName))));
					retVal.Add(error.Message);
					retVal.Add(string.Empty);
				}
			}
			return retVal.ToArray();
		}
	}
}
