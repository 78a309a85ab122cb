using System.Collections.Generic;
using System.Linq;
using FileHelpers;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Base of every import record: the state the import workers keep beside the record's fields.
    /// </summary>
    public abstract class ImportRecordLayoutBase
    {
        /// <summary>
        /// Status of the record (see ItemStatus)
        /// </summary>
        [FieldHidden]
        public int Status = 999;

        /// <summary>
        /// Errors and warnings found in the fields
        /// </summary>
        [FieldHidden]
        public List<FieldError> FieldErrors = new List<FieldError>();

        /// <summary>
        /// Error of the whole record
        /// </summary>
        [FieldHidden]
        public string RecordError;

        /// <summary>
        /// True if the record has an error
        /// </summary>
        public bool HasErrors
        {
            get
            {
                return !string.IsNullOrEmpty(RecordError) || FieldErrors.Any(e => !e.IsWarning);
            }
        }
    }
}
