/*
 * Holds one error or warning record: a message, the field and table it concerns, optional current
 * and prior values, and a warning flag.
 */
namespace DradaVia.ED.Gov.Packaging
{
    internal class PkgError
    {
        public string Field { get; set; } = string.Empty;
        public string Error { get; set; } = string.Empty;
        /// <summary>
        /// The message comes before the field name, and PriorValue stays null unless set
        /// afterwards.
        /// </summary>
        public PkgError(string error, string field, string tablename, object value = null, bool iswarning=false)
        {
            IsWarning = iswarning;
            Field = field;
            TableName = tablename;
            Error = error;
            Value = value;
        }

        public string TableName { get; set; } = string.Empty;
        public bool IsWarning { get; set; }
        public object Value { get; set; }
        public object PriorValue {  get; set; }
    }
}
