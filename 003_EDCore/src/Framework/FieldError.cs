namespace DradaVia.ED.Gov
{
    /// <summary>
    /// An error or warning found in one field of an import record.
    /// </summary>
    public class FieldError
    {
        /// <summary>
        /// Caption of the field
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// Data dictionary item of the field
        /// </summary>
        public string FieldItem { get; set; }

        /// <summary>
        /// Value found
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// What is wrong
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// True if the record is accepted despite it
        /// </summary>
        public bool IsWarning { get; set; }
    }
}
