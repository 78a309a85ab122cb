/*
 * Describes one fixed-length external change record for FileHelpers. It holds the student keys
 * SSNORIG, NAMEID and TRANS, a sequence number, ten change slots and two email fields, with
 * DatabaseField attributes naming the columns each maps to. The converter worker fills its list of
 * table, column and value changes through AddFieldChange. GetReportData turns the record's field
 * errors, RecordError and status into edit report lines.
 */
using System;
using System.Collections.Generic;

using FileHelpers;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    [FixedLengthRecord]
    internal class ExternalChangeRL : PackagingRecordLayoutBase
    {
        /// <summary>
        /// Hidden from FileHelpers, so it is not part of the record text. It grows by one entry for
        /// each slot the converter worker stores, in slot order.
        /// </summary>
        [FieldHidden]
        private List<Tuple<string, string, object>> changedFields = new List<Tuple<string, string, object>>();

        /// <summary>
        /// The key fields map to both tbl_a_demographic and tbl_P_Student, while EMAIL and EMAIL2
        /// map to tbl_a_demographic only.
        /// </summary>
        [DatabaseField("tbl_a_demographic", "SSNORIG")]
        [DatabaseField("tbl_P_Student", "SSNORIG")]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.SSNORIG", true)]
        [FieldFixedLength(9)]
        public string SSNORIG;

        [DatabaseField("tbl_a_demographic", "NAMEID")]
        [DatabaseField("tbl_P_Student", "NAMEID")]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.NAMEID", true)]
        [FieldFixedLength(2)]
        public string NAMEID;

        [DatabaseField("tbl_a_demographic", "TRANS")]
        [DatabaseField("tbl_P_Student", "TRANS")]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.TRANS", true)]
        [FieldFixedLength(2)]
        public string TRANS;

        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.IMPORTSEQUENCE", true)]
        [FieldFixedLength(2)]
        public int SequenceNumber;

        /// <summary>
        /// Ten slots are read through SubRecordConverter. The 39-character length matches one
        /// ChangeFieldRL: 4 characters for the code plus 35 for the value.
        /// </summary>
        [FieldArrayLength(10)]
        [FieldConverter(typeof(SubRecordConverter<ChangeFieldRL>))]
        [FieldFixedLength(39)]
        public ChangeFieldRL[] ChangeFields;

        /// <summary>
        /// With FieldNullValue(null), an email field that is empty in the file is held as null.
        /// </summary>
        [DatabaseField("tbl_a_demographic", "EMAIL")]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.EMAIL")]
        [FieldFixedLength(50)]
        [FieldNullValue(null)]
        public string EMAIL;

        [DatabaseField("tbl_a_demographic", "EMAIL2")]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.EMAIL2")]
        [FieldFixedLength(50)]
        [FieldNullValue(null)]
        public string EMAIL2;

        /// <summary>
        /// The name parts are not read from the file; GetReportData prints them next to the SSN.
        /// </summary>
        [FieldHidden]
        private string lastName;

        [FieldHidden]
        private string firstName;

        [FieldHidden]
        private string middleName;

        public string LastName
        {
            get
            {
                return this.lastName;
            }
            set
            {
                this.lastName = value;
            }
        }

        public string FirstName
        {
            get
            {
                return this.firstName;
            }
            set
            {
                this.firstName = value;
            }
        }

        public string MiddleName
        {
            get
            {
                return this.middleName;
            }
            set
            {
                this.middleName = value;
            }
        }

        /// <summary>
        /// Each call returns a new array, so callers can't add to or reorder the record's own list
        /// through it.
        /// </summary>
        public Tuple<string, string, object>[] ChangedFields
        {
            get
            {
                return this.changedFields.ToArray();
            }
        }

        public void AddFieldChange(string table, string field, object value)
        {
            this.changedFields.Add(new Tuple<string, string, object>(table, field, value));
        }

        /// <summary>
        /// Builds the record's edit report lines: one block per field error, then RecordError lines
        /// chosen by status. The field error blocks are written whatever the status, so a record
        /// can show both kinds.
        /// </summary>
        public override string[] GetReportData()
        {
            var result = new List<string>();

            if (this.FieldErrors.Count > 0)
            {
                foreach (var error in this.FieldErrors)
                {
                    // The SSN and each name part fall back to empty text here. A blank last name
                    // is also passed as FormatName's last argument.
                    result.Add($"{Genlib.FormatSSN(this.SSNORIG ?? string.Empty)}   {Genlib.FormatName(this.FirstName ?? string.Empty, this.MiddleName ?? string.Empty, this.LastName ?? string.Empty, string.IsNullOrWhiteSpace(this.LastName))}");

                    // Values over 46 characters wrap: the first 45 follow the 50-wide field column
                    // and the rest go on a second line under it. A 60-character value prints 45
                    // and then 15, while a value of exactly 46 stays on one line.
                    if (error.Value.Length > 46)
                    {
                        result.Add($"{error.Field,-50}{error.Value.Substring(0, 45)}");
                        result.Add($"{string.Empty,-50}{error.Value.Substring(45, error.Value.Length - 45)}");
                    }
                    else
                        result.Add($"{error.Field,-50}{error.Value}");

                    if (error.IsWarning)
                        result.Add($"{ApplicationObjects.DataDictionary.GetText("*.L.RECORD_WARNING")} - {error.Message}");
                    else
                        result.Add($"{ApplicationObjects.DataDictionary.GetText("*.L.RECORD_REJECTED")} - {error.Message}");

                    result.Add(string.Empty);
                }
            }

            // For any status except Error or Warning, RecordError is printed here as a rejection.
            // Those two statuses get their own lines in the switch, so RecordError is printed once
            // at most.
            if (!string.IsNullOrEmpty(this.RecordError) && this.Status != ItemStatus.Error && this.Status != ItemStatus.Warning)
            {
                result.Add($"{Genlib.FormatSSN(this.SSNORIG)}   {Genlib.FormatName(this.FirstName, this.MiddleName, this.LastName, string.IsNullOrWhiteSpace(this.LastName))}");
                result.Add($"{ApplicationObjects.DataDictionary.GetText("*.L.RECORD_REJECTED")} - {this.RecordError}");
            }

            switch (this.Status)
            {
                case ItemStatus.Error:
                    if (!string.IsNullOrEmpty(this.RecordError))
                    {
                        result.Add($"{Genlib.FormatSSN(this.SSNORIG)}   {Genlib.FormatName(this.FirstName, this.MiddleName, this.LastName, string.IsNullOrWhiteSpace(this.LastName))}");
                        result.Add($"{ApplicationObjects.DataDictionary.GetText("*.L.RECORD_REJECTED")} - {this.RecordError}");
                    }

                    break;
                case ItemStatus.Warning:
                    if (!string.IsNullOrEmpty(this.RecordError))
                    {
                        result.Add($"{Genlib.FormatSSN(this.SSNORIG)}   {Genlib.FormatName(this.FirstName, this.MiddleName, this.LastName, string.IsNullOrWhiteSpace(this.LastName))}");
                        result.Add($"{ApplicationObjects.DataDictionary.GetText("*.L.RECORD_WARNING")} - {this.RecordError}");
                    }

                    break;

                // A Duplicate status is reported as rejected with the record-not-found text,
                // whether or not RecordError is set.
                case ItemStatus.Duplicate:
                    result.Add($"{Genlib.FormatSSN(this.SSNORIG)}   {Genlib.FormatName(this.FirstName, this.MiddleName, this.LastName, string.IsNullOrWhiteSpace(this.LastName))}");
                    result.Add($"{ApplicationObjects.DataDictionary.GetText("*.L.RECORD_REJECTED")} - {ApplicationObjects.DataDictionary.GetText("*.M.RECORD_NOT_FOUND")}");
                    break;
            }

            return result.ToArray();
        }
    }
}
