using FileHelpers;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    /// <summary>
    /// First record of an ISIR file: the query that selected the ISIRs (e.g. from the ISIR Datamart), as long as a data record.
    /// </summary>
    [FixedLengthRecord]
    public class ISIRQueryHeaderRL : AppsRecordLayoutBase
    {
        /// <summary>
        /// Text of the query
        /// </summary>
        [FieldFixedLength(2476)]
        [FieldTrim(TrimMode.Both)]
        public string QueryHeader;

        /// <summary>
        /// The header adds its query to the report
        /// </summary>
        /// <returns>The query, if any</returns>
        public override string[] GetReportData()
        {
            // An empty or null query adds no line to the report, so the report shows nothing for
            // it.
            return string.IsNullOrEmpty(QueryHeader) ? new string[0] : new[] { QueryHeader };
        }
    }
}
