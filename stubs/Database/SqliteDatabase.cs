// Stands in for the Access (Jet/ACE) engine, which does not exist outside Windows: a database the
// application reads and writes, held in a SQLite file and spoken to in Jet SQL.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace DradaVia.ED.Gov.Stubs
{
    /// <summary>
    /// An <see cref="IDatabase"/> over a SQLite file, in place of an Access database. Commands take Jet SQL
    /// (? parameters by position, Yes/No, IIF, Now(), DateValue, DELETE *, joined UPDATEs, TOP, @@IDENTITY...)
    /// and return Jet's types. Tables are made by running Jet CREATE TABLE / CREATE INDEX statements.
    /// </summary>
    public class SqliteDatabase : IDatabase
    {
        /// <summary>Connection string of the file</summary>
        private readonly string connectionString;

        /// <summary>Guards the schema</summary>
        private readonly object schemaLock = new object();

        /// <summary>Declared types of the columns by table, read when first needed</summary>
        private Dictionary<string, Dictionary<string, string>> schema;

        /// <summary>Registers the Jet functions SQLite lacks</summary>
        static SqliteDatabase()
        {
            JetSqlTranslator.RegisterFunctions();
        }

        /// <summary>
        /// Opens a database file, creating an empty one when missing
        /// </summary>
        /// <param name="database">Path to the file</param>
        public SqliteDatabase(string database)
        {
            Database = Path.GetFullPath(database);
            // A missing file is made empty in this stub, where the Access engine fails to open a
            // database file that does not exist.
            if (!File.Exists(Database))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Database));
                SqliteConnection.CreateFile(Database);
            }

            // Write-ahead log: readers and a writer on different connections don't block each other, as in Jet
            connectionString = new SqliteConnectionStringBuilder { DataSource = Database, DefaultTimeout = 30 }.ConnectionString + ";Journal Mode=WAL";
        }

        /// <inheritdoc/>
        public event EventHandler<RowUpdatedEventArgs> RowUpdated;

        /// <inheritdoc/>
        public event EventHandler<RowUpdatingEventArgs> RowUpdating;

        /// <summary>
        /// Gets the path of the database file
        /// </summary>
        public string Database { get; }

        /// <summary>
        /// Gets a value indicating whether an exclusive connection was handed out and not yet released
        /// </summary>
        public bool IsExclusiveMode { get; private set; }

        /// <inheritdoc/>
        public IDbConnection CreateConnection()
        {
            return new JetConnection(this, connectionString);
        }

        /// <summary>
        /// Creates a connection for work that holds the database alone
        /// </summary>
        /// <returns>The connection</returns>
        public IDbConnection CreateExclusiveConnection()
        {
            IsExclusiveMode = true;
            return CreateConnection();
        }

        /// <inheritdoc/>
        public void ReleaseExclusiveMode()
        {
            IsExclusiveMode = false;
        }

        /// <inheritdoc/>
        public IDbCommand CreateCommand(string sql, IDbConnection connection)
        {
            IDbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        /// <inheritdoc/>
        public IDbDataAdapter CreateDataAdapter()
        {
            return new JetDataAdapter();
        }

        /// <summary>
        /// Creates a parameter; parameters bind to the ? markers by position, whatever their names
        /// </summary>
        /// <param name="name">Name of the parameter</param>
        /// <param name="value">Value</param>
        /// <param name="datatype">Overridden data type</param>
        /// <param name="size">Size of the data element</param>
        /// <param name="sourcecolumn">Column of the adapter's table the value comes from</param>
        /// <returns>The parameter</returns>
        public IDbDataParameter CreateParameter(string name, object value, DbType? datatype = null, int size = -1, string sourcecolumn = null)
        {
            SqliteParameter result = new SqliteParameter(name, value);

            if (datatype.HasValue)
            {
                result.DbType = datatype.Value;
            }

            if (size > -1)
            {
                result.Size = size;
            }

            if (!string.IsNullOrEmpty(sourcecolumn))
            {
                result.SourceColumn = sourcecolumn;
            }

            return result;
        }

        /// <summary>
        /// Writes the changes of a table through the adapter's commands, in a transaction unless the caller holds one,
        /// raising RowUpdating and RowUpdated for each row
        /// </summary>
        /// <param name="adapter">Adapter made by this database, with its commands set</param>
        /// <param name="data">Table with changes</param>
        /// <param name="intransaction">True if the caller handles the transaction</param>
        /// <returns>Number of rows written</returns>
        public int DataTableUpdate(IDbDataAdapter adapter, DataTable data, bool intransaction = false)
        {
            int result = 0;
            JetDataAdapter helper = adapter as JetDataAdapter;

            if (data != null && helper != null)
            {
                DbTransaction transaction = null;
                if (!intransaction)
                {
                    DbConnection connection = (helper.InsertCommand ?? helper.UpdateCommand ?? helper.DeleteCommand).Connection;
                    transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    foreach (DbCommand command in new[] { helper.InsertCommand, helper.UpdateCommand, helper.DeleteCommand })
                    {
                        if (command != null)
                        {
                            command.Transaction = transaction;
                        }
                    }
                }

                helper.RowUpdating += Adapter_RowUpdating;
                helper.RowUpdated += Adapter_RowUpdated;
                try
                {
                    result = helper.Update(data);
                    transaction?.Commit();
                }
                catch (Exception)
                {
                    transaction?.Rollback();
                    throw;
                }
                finally
                {
                    helper.RowUpdating -= Adapter_RowUpdating;
                    helper.RowUpdated -= Adapter_RowUpdated;
                    transaction?.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Compacts the database file
        /// </summary>
        /// <returns>True if the file was compacted</returns>
        public bool CompactDB()
        {
            try
            {
                using (SqliteConnection connection = new SqliteConnection(connectionString))
                {
                    connection.Open();
                    using (SqliteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "VACUUM";
                        command.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch (SqliteException)
            {
                return false;
            }
        }

        /// <summary>
        /// Gives the Jet type of a column
        /// </summary>
        /// <param name="connection">An open connection to the file</param>
        /// <param name="table">The table, or null (or an alias) to look in every table</param>
        /// <param name="column">The column</param>
        /// <returns>The type, or null if no table has the column</returns>
        internal Type ColumnType(SqliteConnection connection, string table, string column)
        {
            Dictionary<string, string> columns;
            string declared = null;

            lock (schemaLock)
            {
                if (schema == null)
                {
                    schema = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
                    using (SqliteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT m.name, p.name, p.type FROM sqlite_master m INNER JOIN pragma_table_info(m.name) p WHERE m.type = 'table'";
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                if (!schema.TryGetValue(reader.GetString(0), out columns))
                                {
                                    schema[reader.GetString(0)] = columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                                }

                                columns[reader.GetString(1)] = reader.GetString(2);
                            }
                        }
                    }
                }

                foreach (Dictionary<string, string> candidate in (table != null && schema.TryGetValue(table, out columns)) ? new[] { columns } : schema.Values.ToArray())
                {
                    if (candidate.TryGetValue(column, out declared))
                    {
                        break;
                    }
                }
            }

            return declared == null ? null : JetSqlTranslator.DeclaredType(declared) ?? typeof(object);
        }

        /// <summary>Forgets the schema after a statement changed it</summary>
        internal void SchemaChanged()
        {
            lock (schemaLock)
            {
                schema = null;
            }
        }

        /// <summary>Re-emits the adapter's RowUpdated</summary>
        private void Adapter_RowUpdated(object sender, RowUpdatedEventArgs e) => RowUpdated?.Invoke(sender, e);

        /// <summary>Re-emits the adapter's RowUpdating</summary>
        private void Adapter_RowUpdating(object sender, RowUpdatingEventArgs e) => RowUpdating?.Invoke(sender, e);
    }
}
