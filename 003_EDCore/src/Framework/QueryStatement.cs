namespace DradaVia.ED.Gov
{
    /// <summary>
    /// One statement of a saved query's criteria.
    /// </summary>
    public class QueryStatement
    {
        /// <summary>
        /// Position of the statement in the query
        /// </summary>
        public uint ID { get; set; }

        /// <summary>
        /// Caption of the field compared
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// Query field identifier of the field compared
        /// </summary>
        public int FieldID { get; set; }

        /// <summary>
        /// Comparison operator
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// Value compared with
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// True if the value names another field
        /// </summary>
        public bool IsValueField { get; set; }

        /// <summary>
        /// True if the value is asked for when the query runs
        /// </summary>
        public bool IsValueParameter { get; set; }

        /// <summary>
        /// True if the value is a keyword such as @Today
        /// </summary>
        public bool IsValueKeyword { get; set; }

        /// <summary>
        /// Number of parentheses opened before the statement
        /// </summary>
        public int NumberOfBeginParen { get; set; }

        /// <summary>
        /// Number of parentheses closed after the statement
        /// </summary>
        public int NumberOfEndParen { get; set; }

        /// <summary>
        /// Join (And, Or) to the next statement
        /// </summary>
        public string StatementJoin { get; set; }
    }
}
