using FileHelpers;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    /// <summary>
    /// Record of an application errors file (106 characters): one SAR item of a transaction that processing found in error.
    /// </summary>
    [FixedLengthRecord]
    public class AppErrorsImportRL : ImportRecordLayoutBase
    {
        /// <summary>
        /// Original SSN of the student
        /// </summary>
        [FieldFixedLength(9)]
        [FieldTrim(TrimMode.Both)]
        public string SSN;

        /// <summary>
        /// Name ID of the student
        /// </summary>
        [FieldFixedLength(2)]
        [FieldTrim(TrimMode.Both)]
        public string NameID;

        /// <summary>
        /// Transaction number
        /// </summary>
        [FieldFixedLength(2)]
        [FieldTrim(TrimMode.Both)]
        public string TransactionNumber;

        /// <summary>
        /// SAR item number of the field in error
        /// </summary>
        [FieldFixedLength(3)]
        [FieldTrim(TrimMode.Both)]
        public string SARItemNumber;

        /// <summary>
        /// Name of the field in error
        /// </summary>
        [FieldFixedLength(30)]
        [FieldTrim(TrimMode.Both)]
        public string SARField;

        /// <summary>
        /// What is wrong with the field
        /// </summary>
        [FieldFixedLength(60)]
        [FieldTrim(TrimMode.Both)]
        public string SARItemMessage;
    }
}
