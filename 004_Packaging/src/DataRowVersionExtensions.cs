using System;
using System.Data;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Helpers that compare the versions of a data row.
    /// </summary>
    internal static class DataRowVersionExtensions
    {
        /// <summary>
        /// True if a column holds different values in two versions of the row
        /// </summary>
        /// <param name="row">The row</param>
        /// <param name="column">The column name</param>
        /// <param name="first">The first version, e.g. the original one</param>
        /// <param name="second">The second version, e.g. the default one</param>
        /// <returns>True when both versions exist and their values differ</returns>
        public static bool ColumnChanged(this DataRow row, string column, DataRowVersion first, DataRowVersion second)
        {
            // Reading a version the row lacks throws, as with Original on an added row, so a
            // missing version counts as no change.
            if (!row.HasVersion(first) || !row.HasVersion(second))
            {
                return false;
            }

            object before = row[column, first];
            object after = row[column, second];
            if (DBNull.Value.Equals(before) || DBNull.Value.Equals(after))
            {
                // A null on one side only is a change; nulls on both sides are not.
                return !(DBNull.Value.Equals(before) && DBNull.Value.Equals(after));
            }

            return !before.Equals(after);
        }
    }
}
