/*
 * Describes one line of the external add file as FileHelpers fixed-length fields. Each field is
 * read through a data dictionary converter and tagged with the demographic or student table column
 * it belongs to. The controller sets a hidden print flag on each record, and the print worker
 * calls GetReportData to turn the record's field errors and final status into report lines. Field
 * order is the file's column order, so moving a field shifts every field after it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using FileHelpers;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    /// <summary>
    /// VerifyFile and the reader both take this type as the layout to check against, so changing
    /// any width changes which files are accepted.
    /// </summary>
    [FixedLengthRecord]
    class ExternalAddRL : PackagingRecordLayoutBase
    {
        /// <summary>
        /// FieldHidden keeps this flag out of the fixed-length layout, so it takes up no columns.
        /// The controller sets it on each record after processing, and GetReportData reads it to
        /// decide whether to print a success line.
        /// </summary>
        [FieldHidden]
        private bool printAddedRecords;
        public bool PrintAdded { get => printAddedRecords; set => printAddedRecords = value; }

        /// <summary>
        /// SSNORIG, NAMEID and TRANS map to both tables, and SSNORIG and NAMEID are also the key
        /// columns of the controller's lookup table.
        /// </summary>
        [FieldFixedLength(9)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.SSNORIG", true)]
        [DatabaseField("tbl_a_demographic", "SSNORIG")]
        [DatabaseField("tbl_P_Student", "SSNORIG")]
        public string SSNORIG;

        [FieldFixedLength(2)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.NAMEID", true)]
        [DatabaseField("tbl_a_demographic", "NAMEID")]
        [DatabaseField("tbl_P_Student", "NAMEID")]
        public string NAMEID;

        [FieldFixedLength(2)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.TRANS", true)]
        [DatabaseField("tbl_a_demographic", "TRANS")]
        [DatabaseField("tbl_P_Student", "TRANS")]
        public string TRANS;

        /// <summary>
        /// Fields marked FieldNullValue(null) come through as null when the column is empty. Fields
        /// without it, such as EFC, PC or the two dates, have no such fallback in this layout.
        /// </summary>
        [FieldFixedLength(9)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.SSNCURR")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_a_demographic", "SSNCURR")]
        public string SSNCURR;

        [FieldFixedLength(16)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.NAMEL")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_a_demographic", "NAMEL")]
        public string NAMEL;

        [FieldFixedLength(12)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.NAMEF")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_a_demographic", "NAMEF")]
        public string NAMEF;

        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.NAMEM")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_a_demographic", "NAMEM")]
        public string NAMEM;

        /// <summary>
        /// Two address-and-phone sub-records, each parsed by SubRecordConverter. This field has no
        /// DatabaseField, so this layout maps no column for it.
        /// </summary>
        [FieldFixedLength(72)]
        [FieldArrayLength(2)]
        [FieldConverter(typeof(SubRecordConverter<AddressPhoneRL>))]
        public AddressPhoneRL[] ADDRESS;

        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.YRCOLL(1)")]
        [DatabaseField("tbl_P_Student", "YRCOLL")]
        public short? YRCOLL;

        [FieldFixedLength(4)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.AYPROFILE", true, "", "", true)]
        [DatabaseField("tbl_P_Student", "AYPROFILE")]
        public string AYPROFILE;

        /// <summary>
        /// The file column is named MODEL but is stored in the demographic DEPENDENCYSTATUS column.
        /// </summary>
        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.DEPENDENCYSTATUS")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_a_demographic", "DEPENDENCYSTATUS")]
        public string MODEL;

        [FieldFixedLength(4)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.BUDCODE", true, "", "", true)]
        [DatabaseField("tbl_P_Student", "BUDCODE")]
        public string BUDCODE;

        /// <summary>
        /// EFC and PELLEFC are six-character fields read into non-nullable ints, unlike PELLCOA,
        /// which allows null.
        /// </summary>
        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.EFC(1)", true)]
        [DatabaseField("tbl_P_Student", "EFC")]
        public int EFC;

        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.PELLSTAT")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_a_demographic", "PELLSTAT")]
        public string PELLSTAT;

        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.VERTYPE")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_P_Student", "VERTYPE")]
        public string VERTYPE;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.PC", true, "", "", true)]
        [DatabaseField("tbl_P_Student", "PC")]
        public int PC;

        [FieldFixedLength(9)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.TI", true, "", "", true)]
        [DatabaseField("tbl_P_Student", "TI")]
        public int TI;

        /// <summary>
        /// Five one-character enrollment status values. They have no DatabaseField, so this layout
        /// ties them to no single column.
        /// </summary>
        [FieldFixedLength(1)]
        [FieldArrayLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.ENROLLSTATUS_IMPORT", false, "", "", true)]
        public string[] ENROLLSTAT;

        /// <summary>
        /// Stored in the student HOUSEPLAN column, not a column named HOUSE.
        /// </summary>
        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.HOUSE")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_P_Student", "HOUSEPLAN")]
        public short? HOUSE;

        [FieldFixedLength(2)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.SAP", false, "", "", true)]
        [FieldNullValue(null)]
        [DatabaseField("tbl_P_Student", "SAP")]
        public string SAP;

        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.DEFAULTSTATUS")]
        [DatabaseField("tbl_P_Student", "DEFAULTSTATUS")]
        public string DEFAULT;

        /// <summary>
        /// INTWORK and INTLOAN, like the other one-character flags typed bool?, fall back to null
        /// when the column is empty.
        /// </summary>
        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.INTWORKSTUDY")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_P_Student", "INTWORKSTUDY")]
        public bool? INTWORK;

        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.INTLOAN")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_P_Student", "INTLOAN")]
        public bool? INTLOAN;

        [FieldFixedLength(2)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.STATELEGAL")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_a_demographic", "STATELEGAL")]
        public string STATELEGAL;

        [FieldFixedLength(2)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.PARSTLEGAL(1)")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_P_Student", "PARSTLEGAL")]
        public string PARSTLEGAL;

        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.BARRBASED")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_P_Student", "BARRBASED")]
        public bool? BARRBASED;

        /// <summary>
        /// ENDDATE and RECDATE are parsed from eight characters in yyyyMMdd order into non-nullable
        /// DateTime values.
        /// </summary>
        [FieldFixedLength(8)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.ENDDATE", true, "yyyyMMdd", "", true)]
        [DatabaseField("tbl_P_Student", "ENDDATE")]
        public DateTime ENDDATE;

        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.SIMPNEEDS")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_P_Student", "SIMPNEEDS")]
        public bool? SIMPNEEDS;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.STUDENTPELLCOA")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_P_Student", "PELLCOA")]
        public int? PELLCOA;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.PELLEFC", true)]
        [DatabaseField("tbl_P_Student", "PELLEFC")]
        public int PELLEFC;

        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.AUTOZERO")]
        [FieldNullValue(null)]
        [DatabaseField("tbl_P_Student", "AUTOZERO")]
        public bool? AUTOZERO;

        /// <summary>
        /// UPDATEDEMO has a converter but no DatabaseField, so it is read from the file without a
        /// column of its own.
        /// </summary>
        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.L.ExternalAdd_UpdateDemo", false, "", "", true)]
        public bool? UPDATEDEMO;

        [FieldFixedLength(1)]
        [FieldNullValue(null)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.DEGREE")]
        [DatabaseField("tbl_P_Student", "DEGREE")]
        public bool? DEGREE;

        [FieldFixedLength(1)]
        [FieldNullValue(null)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.PELL_ELIGIBLE")]
        [DatabaseField("tbl_P_Student", "PELL_ELIGIBLE")]
        public bool? PELL_ELIGIBLE;

        [FieldFixedLength(8)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.RECDATE", true, "yyyyMMdd", "", true)]
        [DatabaseField("tbl_P_Student", "RECDATE")]
        public DateTime RECDATE;

        /// <summary>
        /// FieldValueDiscarded makes FileHelpers read and then drop this column, so its only role
        /// is to keep the following fields in position.
        /// </summary>
        [FieldFixedLength(1)]
        [FieldNullValue(null)]
        [FieldValueDiscarded]
        public int? LOWTUITION;

        /// <summary>
        /// The three aggregate amounts are six characters each and are stored in student columns of
        /// the same names.
        /// </summary>
        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.AGGSUB", true, "", "", true)]
        [DatabaseField("tbl_P_Student", "AGGSUB")]
        public int AGGSUB;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.AGGUNSUB", true, "", "", true)]
        [DatabaseField("tbl_P_Student", "AGGUNSUB")]
        public int AGGUNSUB;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.AGGPERKINS", true, "", "", true)]
        [DatabaseField("tbl_P_Student", "AGGPERKINS")]
        public int AGGPERKINS;

        [FieldFixedLength(50)]
        [FieldNullValue(null)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.EMAIL")]
        [DatabaseField("tbl_a_demographic", "EMAIL")]
        public string EMAIL;

        [FieldFixedLength(50)]
        [FieldNullValue(null)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.EMAIL2")]
        [DatabaseField("tbl_a_demographic", "EMAIL2")]
        public string EMAIL2;

        /// <summary>
        /// Builds the lines printed for this record. Each field error produces an SSN and name
        /// line, then the field name padded to 50 columns with its value, then a warning or
        /// rejected line with the message, then a blank separator. After that, the record's status
        /// may add further lines.
        /// </summary>
        public override string[] GetReportData()
        {
            List<string> results = new List<string>();
            if (FieldErrors.Count > 0)
            {
                foreach (FieldError error in FieldErrors)
                {
                    // The null fallbacks hand the formatters empty strings when SSNORIG or a name
                    // part was left unset.
                    results.Add(string.Format("{0}   {1}", Genlib.FormatSSN(SSNORIG ?? string.Empty), Genlib.FormatName(NAMEF ?? string.Empty, NAMEM ?? string.Empty, NAMEL ?? string.Empty, string.IsNullOrWhiteSpace(NAMEL))));
                    // Values longer than 46 characters are split at 45. A 60-character value
                    // prints 45 characters beside the field name and the last 15 on a line whose
                    // name column is 50 blanks. A 46-character value stays on one line.
                    if (error.Value.Length > 46)
                    {
                        results.Add(string.Format("{0,-50}{1}", error.Field, error.Value.Substring(0, 45)));
                        results.Add(string.Format("{0,-50}{1}", string.Empty, error.Value.Substring(45, error.Value.Length - 45)));
                    }
                    else
                    {
                        results.Add(string.Format("{0,-50}{1}", error.Field, error.Value));
                    }
                    if (error.IsWarning)
                    {
                        results.Add(string.Format("{0} - {1}", ApplicationObjects.DataDictionary.GetText("*.L.RECORD_WARNING"), error.Message));
                    }
                    else
                    {
                        results.Add(string.Format("{0} - {1}", ApplicationObjects.DataDictionary.GetText("*.L.RECORD_REJECTED"), error.Message));
                    }
                    results.Add(string.Empty);
                }
            }
            // Duplicate always adds a skip line. Error and Warning add a rejected line only when
            // RecordError has text. Success adds an ADDED line only when PrintAdded is set. Any
            // other status adds nothing here.
            switch (Status)
            {
                case ItemStatus.Duplicate:
                    results.Add(string.Format("{0}   {1}", Genlib.FormatSSN(SSNORIG), Genlib.FormatName(NAMEF, NAMEM, NAMEL, string.IsNullOrWhiteSpace(NAMEL))));
                    results.Add(ApplicationObjects.DataDictionary.GetText("*.L.DUPLICATESKIP"));
                    break;
                case ItemStatus.Error:
                    if (!string.IsNullOrEmpty(RecordError))
                    {
                        results.Add(string.Format("{0}   {1}", Genlib.FormatSSN(SSNORIG), Genlib.FormatName(NAMEF, NAMEM, NAMEL, string.IsNullOrWhiteSpace(NAMEL))));
                        results.Add(string.Format("{0} - {1}", ApplicationObjects.DataDictionary.GetText("*.L.RECORD_REJECTED"), RecordError));
                    }
                    break;
                case ItemStatus.Success:
                    if (PrintAdded)
                    {
                        results.Add(string.Format("{0}   {1} ADDED", Genlib.FormatSSN(SSNORIG), Genlib.FormatName(NAMEF, NAMEM, NAMEL, string.IsNullOrWhiteSpace(NAMEL))));
                    }
                    break;
                case ItemStatus.Warning:
                    if (!string.IsNullOrEmpty(RecordError))
                    {
                        results.Add(string.Format("{0}   {1}", Genlib.FormatSSN(SSNORIG), Genlib.FormatName(NAMEF, NAMEM, NAMEL, string.IsNullOrWhiteSpace(NAMEL))));
                        results.Add(string.Format("{0} - {1}", ApplicationObjects.DataDictionary.GetText("*.L.RECORD_REJECTED"), RecordError));
                    }
                    break;
            }
            return results.ToArray();
        }
    }
}
