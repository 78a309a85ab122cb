using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Names a database column an import record field is written to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class DatabaseFieldAttribute : Attribute
    {
        /// <summary>
        /// Names the column
        /// </summary>
        /// <param name="table">Table of the column</param>
        /// <param name="field">Name of the column</param>
        public DatabaseFieldAttribute(string table, string field)
        {
            Table = table;
            Field = field;
        }

        /// <summary>
        /// Table of the column
        /// </summary>
        public string Table { get; }

        /// <summary>
        /// Name of the column
        /// </summary>
        public string Field { get; }
    }
}
