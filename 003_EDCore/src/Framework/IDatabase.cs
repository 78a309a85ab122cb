using System;
using System.Data;
using System.Data.Common;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A database the application reads and writes.
    /// </summary>
    public interface IDatabase
    {
        /// <summary>
        /// Emitted once a row has been updated in an update transaction.
        /// </summary>
        event EventHandler<RowUpdatedEventArgs> RowUpdated;

        /// <summary>
        /// Emitted when a row is about to update in an update transaction.
        /// </summary>
        event EventHandler<RowUpdatingEventArgs> RowUpdating;

        /// <summary>
        /// Creates a new connection, not yet open
        /// </summary>
        IDbConnection CreateConnection();

        /// <summary>
        /// Creates a connection that holds the database alone
        /// </summary>
        IDbConnection CreateExclusiveConnection();

        /// <summary>
        /// Ends the exclusive mode
        /// </summary>
        void ReleaseExclusiveMode();

        /// <summary>
        /// Creates a command on a connection
        /// </summary>
        IDbCommand CreateCommand(string sql, IDbConnection connection);

        /// <summary>
        /// Creates a data adapter
        /// </summary>
        IDbDataAdapter CreateDataAdapter();

        /// <summary>
        /// Creates a parameter
        /// </summary>
        IDbDataParameter CreateParameter(string name, object value, DbType? datatype = null, int size = -1, string sourcecolumn = null);

        /// <summary>
        /// Writes the changes of a table through an adapter
        /// </summary>
        int DataTableUpdate(IDbDataAdapter adapter, DataTable data, bool intransaction = false);

        /// <summary>
        /// Compacts the database
        /// </summary>
        bool CompactDB();
    }
}
