using System.Data;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// See the IDbCommand interface
    /// </summary>
    public class AccessCommand : IDbCommand
    {
        /// <summary>
        /// Access database command
        /// </summary>
        public AccessCommand()
        {
            RawObject = new System.Data.OleDb.OleDbCommand();
        }

        /// <summary>
        /// Access database command
        /// </summary>
        /// <param name="cmd">requires an OleDbCommand command</param>
        public AccessCommand(System.Data.OleDb.OleDbCommand cmd)
        {
            // The given command is wrapped, not copied, so disposing this wrapper disposes it. It
            // must not be null, because every member uses RawObject without a check.
            RawObject = cmd;
        }

        /// <summary>
        /// Returns the encapsulated database object
        /// </summary>
        public System.Data.OleDb.OleDbCommand RawObject
        {
            get;
            private set;
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public string CommandText
        {
            set
            {
                RawObject.CommandText = value;
            }

            get
            {
                return RawObject.CommandText;
            }
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public int CommandTimeout
        {
            set
            {
                RawObject.CommandTimeout = value;
            }

            get
            {
                return RawObject.CommandTimeout;
            }
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public System.Data.CommandType CommandType
        {
            set
            {
                RawObject.CommandType = value;
            }

            get
            {
                return RawObject.CommandType;
            }
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public System.Data.IDbConnection Connection
        {
            set
            {
                // An AccessConnection is unwrapped to its OleDbConnection. Any other type that is
                // not an OleDbConnection becomes null through the as cast, so the command loses
                // its connection instead of throwing.
                if (value is AccessConnection)
                {
                    RawObject.Connection = (value as AccessConnection).RawConnection;
                    return;
                }

                RawObject.Connection = value as System.Data.OleDb.OleDbConnection;
            }

            get
            {
                // Returns the inner OleDbConnection, not the AccessConnection that was assigned,
                // so comparing the result with the assigned object by reference fails.
                return RawObject.Connection;
            }
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public System.Data.IDataParameterCollection Parameters
        {
            get
            {
                // OleDb binds parameters by position, not by name, so they must be added in the
                // order their placeholders appear in CommandText.
                return RawObject.Parameters;
            }
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public System.Data.IDbTransaction Transaction
        {
            set
            {
                // Only an OleDbTransaction is kept, and anything else is stored as null.
                // Transactions from AccessConnection.BeginTransaction are OleDbTransaction objects
                // and pass through.
                RawObject.Transaction = value as System.Data.OleDb.OleDbTransaction;
            }

            get
            {
                return RawObject.Transaction;
            }
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public System.Data.UpdateRowSource UpdatedRowSource
        {
            set
            {
                RawObject.UpdatedRowSource = value;
            }

            get
            {
                return RawObject.UpdatedRowSource;
            }
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public void Cancel()
        {
            RawObject.Cancel();
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public System.Data.IDbDataParameter CreateParameter()
        {
            return RawObject.CreateParameter();
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public int ExecuteNonQuery()
        {
            return RawObject.ExecuteNonQuery();
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public System.Data.IDataReader ExecuteReader()
        {
            return RawObject.ExecuteReader();
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public System.Data.IDataReader ExecuteReader(CommandBehavior behavior)
        {
            return RawObject.ExecuteReader(behavior);
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public object ExecuteScalar()
        {
            return RawObject.ExecuteScalar();
        }

        /// <summary>
        /// See IDbCommand
        /// </summary>
        public void Prepare()
        {
            RawObject.Prepare();
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Dispose of Access command
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose of Access command
        /// </summary>
        /// <param name="disposing">to dispose appropriately</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing. There is no finalizer, so the
            // inner command is released only when Dispose is called.
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (RawObject != null)
                    {
                        RawObject.Dispose();
                        // Clearing the reference makes any later use fail with
                        // NullReferenceException rather than reach a disposed OleDbCommand.
                        RawObject = null;
                    }
                }

                disposedValue = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// See IDbConnection Interface
    /// </summary>
    public class AccessConnection : IDbConnection
    {
        private System.Data.OleDb.OleDbConnection connection;

        /// <summary>
        /// Access database connection
        /// </summary>
        public AccessConnection()
        {
            connection = new System.Data.OleDb.OleDbConnection();
        }

        /// <summary>
        /// Access database connection
        /// </summary>
        /// <param name="conn">Connection string for Access database</param>
        public AccessConnection(string conn)
        {
            connection = new System.Data.OleDb.OleDbConnection(conn);
        }

        /// <summary>
        /// See IDbConnection Interface
        /// </summary>
        public string ConnectionString
        {
            set
            {
                connection.ConnectionString = value;
            }

            get
            {
                return connection.ConnectionString;
            }
        }

        /// <summary>
        /// See IDbConnection Interface
        /// </summary>
        public int ConnectionTimeout
        {
            get
            {
                return connection.ConnectionTimeout;
            }
        }

        /// <summary>
        /// See IDbConnection Interface
        /// </summary>
        public string Database
        {
            get
            {
                return connection.Database;
            }
        }

        /// <summary>
        /// See IDbConnection Interface
        /// </summary>
        public ConnectionState State
        {
            get { return connection.State; }
        }

        /// <summary>
        /// Returns the OleDBConnection object held in this encapsulating object
        /// </summary>
        public System.Data.OleDb.OleDbConnection RawConnection
        {
            // Gives direct access to the wrapped connection. Closing or disposing it here bypasses
            // this wrapper, whose own Dispose will still run on it.
            get { return connection; }
        }

        /// <summary>
        /// See IDbConnection Interface
        /// </summary>
        /// <returns>Begins a database transaction.</returns>
        public IDbTransaction BeginTransaction()
        {
            return connection.BeginTransaction();
        }

        /// <summary>
        /// See IDbConnection Interface
        /// </summary>
        /// <param name="il">The isolation level under which the transaction should run.</param>
        /// <returns>Begins a database transaction with the specified isolation level.</returns>
        public IDbTransaction BeginTransaction(System.Data.IsolationLevel il)
        {
            return connection.BeginTransaction(il);
        }

        /// <summary>
        /// See IDbConnection Interface
        /// </summary>
        /// <param name="databaseName">The name of the database to use instead of the current database.</param>
        public void ChangeDatabase(string databaseName)
        {
            connection.ChangeDatabase(databaseName);
        }

        /// <summary>
        /// See IDbConnection Interface
        /// </summary>
        public void Close()
        {
            connection.Close();
        }

        /// <summary>
        /// See IDbConnection Interface
        /// </summary>
        /// <returns>Creates and returns a Command object</returns>
        public System.Data.IDbCommand CreateCommand()
        {
            // The command comes from the inner connection, so it is already bound to it. Wrapping
            // it lets callers dispose it through IDbCommand.
            return new AccessCommand(connection.CreateCommand());
        }

        /// <summary>
        /// See IDbConnection Interface
        /// </summary>
        public void Open()
        {
            // Opening is tried up to 40 times, 50 ms apart, but only for the two failures matched
            // below. Every other OleDbException, and every other exception type, propagates on the
            // first attempt. In the worst case this waits 39 × 50 ms, about 2 seconds, before
            // rethrowing.
            int num_tries_left = 40;

            while (num_tries_left > 0)
            {
                try
                {
                    connection.Open();
                    // Zero ends the loop once the connection is open.
                    num_tries_left = 0;
                }
                catch (System.Data.OleDb.OleDbException ex)
                {
                    // The password text must match the whole message, ignoring case, while the
                    // code only has to appear somewhere in the message.
                    if (ex.Message.Equals("Not a valid password.", System.StringComparison.OrdinalIgnoreCase) ||
                        ex.Message.Contains("0x8000FFFF"))
                    {
                        // On the last attempt the loop does not sleep again. The bare throw
                        // rethrows the final exception and keeps its stack trace.
                        if (num_tries_left > 1)
                        {
                            System.Threading.Thread.Sleep(50);
                            num_tries_left--;
                        }
                        else
                            throw;
                    }
                    else
                        throw;
                }
            }
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// See IDisposable Interface
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// See IDisposable Interface
        /// </summary>
        /// <param name="disposing">to dispose appropriately</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (connection != null)
                    {
                        // A failure while disposing the inner connection is swallowed, so Dispose
                        // never throws, and the field is cleared either way. After Dispose,
                        // RawConnection returns null and every other member throws
                        // NullReferenceException.
                        try
                        {
                            connection.Dispose();
                        }
                        catch
                        {
                        }
                        connection = null;
                    }
                }

                disposedValue = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// See the IDbDataAdapter Interface
    /// </summary>
    public class AccessDataAdapter : IDbDataAdapter
    {
        /// <summary>
        /// The OleDb Data Adapter
        /// </summary>
        public AccessDataAdapter()
        {
            RawObject = new System.Data.OleDb.OleDbDataAdapter();
        }

        /// <summary>
        /// The OleDb Data Adapter
        /// </summary>
        /// <param name="da"> the OleDbDataAdapter</param>
        public AccessDataAdapter(System.Data.OleDb.OleDbDataAdapter da)
        {
            RawObject = da;
        }

        /// <summary>
        /// The OleDb Data Adapter
        /// </summary>
        /// <param name="sql">The query/update statement</param>
        /// <param name="connection">The connection string to the Access database</param>
        public AccessDataAdapter(string sql, string connection)
        {
            // This overload builds its own OleDbConnection from the connection string, which is
            // reachable through SelectCommand.Connection.
            RawObject = new System.Data.OleDb.OleDbDataAdapter(sql, connection);
        }

        /// <summary>
        /// Returns the encapsulated database data adapter
        /// </summary>
        public System.Data.OleDb.OleDbDataAdapter RawObject
        {
            get;
            private set;
        }

        /// <summary>
        /// See the IDbDataAdapter interface
        /// </summary>
        public IDbCommand DeleteCommand
        {
            set
            {
                // This setter unwraps the same way as AccessCommand.Connection. An AccessCommand
                // gives its OleDbCommand, an OleDbCommand is used as is, and any other type clears
                // the command.
                if (value is AccessCommand)
                {
                    RawObject.DeleteCommand = (value as AccessCommand).RawObject;
                    return;
                }
                RawObject.DeleteCommand = value as System.Data.OleDb.OleDbCommand;
            }

            get
            {
                // Each read builds a new wrapper around the adapter's command, so two reads never
                // return the same object. Disposing the returned wrapper disposes the command the
                // adapter still holds.
                return new AccessCommand(RawObject.DeleteCommand);
            }
        }

        /// <summary>
        /// See the IDbDataAdapter interface
        /// </summary>
        public IDbCommand InsertCommand
        {
            set
            {
                if (value is AccessCommand)
                {
                    RawObject.InsertCommand = (value as AccessCommand).RawObject;
                    return;
                }
                RawObject.InsertCommand = value as System.Data.OleDb.OleDbCommand;
            }

            get
            {
                return new AccessCommand(RawObject.InsertCommand);
            }
        }

        /// <summary>
        /// See the IDbDataAdapter interface
        /// </summary>
        public MissingMappingAction MissingMappingAction
        {
            set
            {
                RawObject.MissingMappingAction = value;
            }

            get
            {
                return RawObject.MissingMappingAction;
            }
        }

        /// <summary>
        /// See the IDbDataAdapter interface
        /// </summary>
        public MissingSchemaAction MissingSchemaAction
        {
            set
            {
                RawObject.MissingSchemaAction = value;
            }

            get
            {
                return RawObject.MissingSchemaAction;
            }
        }

        /// <summary>
        /// See the IDbDataAdapter interface
        /// </summary>
        public IDbCommand SelectCommand
        {
            set
            {
                if (value is AccessCommand)
                {
                    RawObject.SelectCommand = (value as AccessCommand).RawObject;
                    return;
                }
                RawObject.SelectCommand = value as System.Data.OleDb.OleDbCommand;
            }

            get
            {
                return new AccessCommand(RawObject.SelectCommand);
            }
        }

        /// <summary>
        /// See the IDbDataAdapter interface
        /// </summary>
        public ITableMappingCollection TableMappings
        {
            get
            {
                return RawObject.TableMappings;
            }
        }

        /// <summary>
        /// See the IDbDataAdapter interface
        /// </summary>
        public IDbCommand UpdateCommand
        {
            set
            {
                if (value is AccessCommand)
                {
                    RawObject.UpdateCommand = (value as AccessCommand).RawObject;
                    return;
                }
                RawObject.UpdateCommand = value as System.Data.OleDb.OleDbCommand;
            }

            get
            {
                return new AccessCommand(RawObject.UpdateCommand);
            }
        }

        /// <summary>
        /// See the IDbDataAdapter interface
        /// </summary>
        /// <param name="dataSet">the dataset to fill</param>
        /// <returns>the number of rows filled</returns>
        public int Fill(DataSet dataSet)
        {
            // Fill opens the select command's connection if it is closed and closes it again
            // afterwards. An already open connection is left open.
            return RawObject.Fill(dataSet);
        }

        /// <summary>
        /// See the IDbDataAdapter interface
        /// </summary>
        /// <param name="dataSet">the dataset to load the schema in</param>
        /// <param name="schemaType">how to handle existing mappings</param>
        /// <returns>the schema acquired</returns>
        public DataTable[] FillSchema(DataSet dataSet, SchemaType schemaType)
        {
            return RawObject.FillSchema(dataSet, schemaType);
        }

        /// <summary>
        /// Returns the fill parameters
        /// </summary>
        /// <returns>the fill parameters</returns>
        public IDataParameter[] GetFillParameters()
        {
            return RawObject.GetFillParameters();
        }

        /// <summary>
        /// See the IDbDataAdapter interface
        /// </summary>
        /// <param name="dataSet">the dataset to update</param>
        /// <returns>the rows that were updated</returns>
        public int Update(DataSet dataSet)
        {
            // Update runs the insert, update or delete command for each changed row. A change
            // whose command is unset throws InvalidOperationException.
            return RawObject.Update(dataSet);
        }

        /// <summary>
        /// See the IDbDataAdapter interface
        /// </summary>
        /// <param name="dt">the dataset to update</param>
        /// <returns>the rows that were updated</returns>
        public int Update(DataTable dt)
        {
            return RawObject.Update(dt);
        }

        /// <summary>
        /// See the IDbDataAdapter interface
        /// </summary>
        /// <param name="rows">the array of rows to update</param>
        /// <returns>the rows that were updated</returns>
        public int Update(DataRow[] rows)
        {
            return RawObject.Update(rows);
        }
    }
}
