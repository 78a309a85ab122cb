// Stands in for the Access (Jet/ACE) engine, which does not exist outside Windows: a connection to the
// SQLite file that holds an Access database's tables, whose commands speak Jet SQL.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace DradaVia.ED.Gov.Stubs
{
    /// <summary>
    /// Connection to a database held by <see cref="SqliteDatabase"/>
    /// </summary>
    public sealed class JetConnection : DbConnection
    {
        /// <summary>
        /// Creates a connection, not yet open
        /// </summary>
        /// <param name="owner">The database</param>
        /// <param name="connectionstring">SQLite connection string of the file</param>
        internal JetConnection(SqliteDatabase owner, string connectionstring)
        {
            Owner = owner;
            Inner = new SqliteConnection(connectionstring);
        }

        /// <inheritdoc/>
        public override string ConnectionString
        {
            get { return Inner.ConnectionString; }
            set { Inner.ConnectionString = value; }
        }

        /// <inheritdoc/>
        public override string Database => Inner.Database;

        /// <inheritdoc/>
        public override string DataSource => Inner.DataSource;

        /// <inheritdoc/>
        public override string ServerVersion => Inner.ServerVersion;

        /// <inheritdoc/>
        public override ConnectionState State => Inner.State;

        /// <summary>Gets the database the connection belongs to</summary>
        internal SqliteDatabase Owner { get; }

        /// <summary>Gets the SQLite connection</summary>
        internal SqliteConnection Inner { get; }

        /// <inheritdoc/>
        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);

        /// <inheritdoc/>
        public override void Close() => Inner.Close();

        /// <inheritdoc/>
        public override void Open()
        {
            Inner.Open();

            // Relationships cascade their updates and deletes, as the Access relationships do
            using (SqliteCommand pragma = Inner.CreateCommand())
            {
                pragma.CommandText = "PRAGMA foreign_keys = ON";
                pragma.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Starts a transaction. As in Jet, it locks nothing until it writes, so other connections may write meanwhile.
        /// </summary>
        /// <param name="isolationLevel">The level asked for</param>
        /// <returns>The transaction</returns>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new JetTransaction(this, Inner.BeginTransaction(IsolationLevel.ReadCommitted), isolationLevel);
        }

        /// <inheritdoc/>
        protected override DbCommand CreateDbCommand() => new JetCommand { Connection = this };

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
