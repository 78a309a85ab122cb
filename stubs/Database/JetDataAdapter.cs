// Stands in for the Access (Jet/ACE) engine, which does not exist outside Windows: fills tables from and
// writes their changes to the SQLite file through Jet SQL commands.
using System;
using System.Data.Common;

namespace DradaVia.ED.Gov.Stubs
{
    /// <summary>
    /// Data adapter whose commands are <see cref="JetCommand"/>s
    /// </summary>
    public sealed class JetDataAdapter : DbDataAdapter
    {
        /// <summary>
        /// Emitted when a row is about to be written
        /// </summary>
        public event EventHandler<RowUpdatingEventArgs> RowUpdating;

        /// <summary>
        /// Emitted once a row has been written
        /// </summary>
        public event EventHandler<RowUpdatedEventArgs> RowUpdated;

        /// <summary>
        /// Raises RowUpdating
        /// </summary>
        /// <param name="value">The row, its command and statement type</param>
        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            RowUpdating?.Invoke(this, value);
        }

        /// <summary>
        /// Raises RowUpdated
        /// </summary>
        /// <param name="value">The row, its command, statement type and status</param>
        protected override void OnRowUpdated(RowUpdatedEventArgs value)
        {
            RowUpdated?.Invoke(this, value);
        }
    }
}
