using System.Data;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Base of an import record read from the database rather than from a file.
    /// </summary>
    public abstract class ImportDBRecordBase : ImportRecordLayoutBase
    {
        /// <summary>
        /// The row read
        /// </summary>
        public DataRow Data { get; set; }
    }
}
