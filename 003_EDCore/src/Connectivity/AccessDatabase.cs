using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Wrapper class for connecting to an Access Database
    /// </summary>
    public class AccessDatabase : IDatabase, IDisposable
    {
        /// <summary>
        /// maximum number of seconds to wait before returning a connection
        /// </summary>
        private const int MaxWait = 180;

        /// <summary>
        /// Dafault constructor
        /// </summary>
        /// <param name="connectionstring">Valid access database connection string</param>
        public AccessDatabase(string connectionstring)
        {
            // This constructor leaves Database and Password unset and has no exclusive string.
            // Exclusive connections and CompactDB therefore cannot succeed on an instance built
            // this way.
            connectionString = new string[2];
            connectionString[0] = connectionstring;
            connectionString[1] = null; //no exclusive connection available
        }

        /// <summary>
        /// Standard Constructor
        /// </summary>
        /// <param name="database">Path to access database</param>
        /// <param name="password">Password for accessing database</param>
        /// <param name="dbversion">mdb or accdb</param>
        public AccessDatabase(string database, string password, DatabaseVersion dbversion = DatabaseVersion.ACCDB)
        {
            Database = database;
            Password = password;

            connectionString = BuildConnectionStrings(database, password, dbversion);
        }

        /// <summary>
        /// Emitted once a row has been updated in an update transaction.
        /// </summary>
        public event EventHandler<RowUpdatedEventArgs> RowUpdated;

        /// <summary>
        /// Emitted when a row is about to update in an update transaction.
        /// </summary>
        public event EventHandler<RowUpdatingEventArgs> RowUpdating;

        /// <summary>
        /// Gets or Sets the ability to lock records in the database
        /// </summary>
        public bool IsExclusiveMode
        {
            get
            {
                // The event is signalled while no exclusive connection is held, so a zero-timeout
                // wait that fails means exclusive mode is on.
                return !exclusiveMode.WaitOne(0);
            }
            private set
            {
                if (value)
                {
                    exclusiveMode.Reset();
                }
                else
                {
                    exclusiveMode.Set();
                }
            }
        }

        /// <summary>
        /// Location of Access Database on disk
        /// </summary>
        protected string Database { get; set; }

        /// <summary>
        /// Connection string type for accordion connection to the database
        /// </summary>
        private enum ConnectionStringType
        {
            /// <summary>
            /// XP based connection - Regular
            /// </summary>
            Standard = 0,

            /// <summary>
            /// XP based connection - Exclusive
            /// </summary>
            Exclusive = 1
        }

        /// <summary>
        /// Database Version
        /// </summary>
        public enum DatabaseVersion
        {
            /// <summary>
            /// Access 1997-2003
            /// </summary>
            MDB = 0,

            /// <summary>
            /// Access 2007 and up
            /// </summary>
            ACCDB = 1
        }

        /// <summary>
        /// Holder for multiple connection strings to the underlying database
        /// </summary>
        private string[] connectionString;

        /// <summary>
        /// Locking mechanism for a given database connection
        /// </summary>
        private object connectionLock = new object();

        /// <summary>
        /// Holder for the event locking mechanism
        /// </summary>
        private EventWaitHandle exclusiveMode = new EventWaitHandle(true, EventResetMode.ManualReset);

        /// <summary>
        /// Holder for the database password
        /// </summary>
        protected string Password { get; set; }

        /// <summary>
        /// Changes database associated with class.  This resets both connection strings.
        /// </summary>
        /// <param name="database">New connection string</param>
        /// <param name="password">Database unlock password</param>
        /// <param name="dbversion">mdb or accdb version of the database</param>
        public void ChangeDB(string database, string password, DatabaseVersion dbversion = DatabaseVersion.ACCDB)
        {
            Database = database;
            Password = password;
            // Exclusive mode is left as it is, so a holder of an exclusive connection must still
            // release it after the switch.
            connectionString = BuildConnectionStrings(database, password, dbversion);
        }

        /// <summary>
        /// Creates a new command on the connection provided.
        /// </summary>
        /// <param name="sql">SQL string to run</param>
        /// <param name="connection">Connection to open in the command</param>
        /// <returns>IDBCommand object typed to the Access connection</returns>
        public IDbCommand CreateCommand(string sql, IDbConnection connection)
        {
            IDbCommand newCommand = connection.CreateCommand();
            newCommand.CommandText = sql;
            return newCommand;
        }

        /// <summary>
        /// Creates a new database connection based on the supplied credentials.
        /// </summary>
        /// <returns>IDBConnection object typed to an Access Connection</returns>
        public IDbConnection CreateConnection()
        {
            IDbConnection result = null;
            // This blocks with no timeout while exclusive mode is on, and resumes only after
            // ReleaseExclusiveMode or Dispose. After Dispose the handle is null, so this call can
            // no longer be used.
            exclusiveMode.WaitOne();
            string connection = connectionString[(int)ConnectionStringType.Standard];

            // An empty or null standard string returns null, but only after the exclusive-mode
            // wait.
            if (!string.IsNullOrEmpty(connection))
            {
                //This lock doesn't really do anything, nor does the exclusive connection.  OLEDB is not inherently thread safe,
                // in that if you have two things try to open a connection to the underlying database they can't.  Getting around
                // this limitation hasn't been feasible
                lock (connectionLock)
                {
                    result = new AccessConnection(connection);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates an exclusive connection based on the supplied credentials.
        /// </summary>
        /// <returns>Exclusive IDBConnection object</returns>
        public IDbConnection CreateExclusiveConnection()
        {
            // Exclusive mode is set first so that CreateConnection stops handing out standard
            // connections while the pool drains. It stays set even when null is returned, so the
            // caller must still call ReleaseExclusiveMode.
            IsExclusiveMode = true;
            IDbConnection result = null;

            string connection = connectionString[(int)ConnectionStringType.Exclusive];
            if (!string.IsNullOrEmpty(connection))
            {
                lock (connectionLock)
                {
                    // Pooled and record-lock connections are released while connectionLock is
                    // held. This happens after exclusive mode was set, so no new standard
                    // connection competes for the file.
                    ReleaseConnectionPool();
                    result = new AccessConnection(connection);
                }
            }

            return result;
        }

        /// <summary>
        /// Releases and exlusive connection. <seealso cref="CreateExclusiveConnection"/>.
        /// </summary>
        public void ReleaseExclusiveMode()
        {
            IsExclusiveMode = false;
        }

        /// <summary>
        /// Returns a new Access specific data adapter.
        /// </summary>
        /// <returns>IDBDataAdapter object typed to an Access DataAdapter</returns>
        public IDbDataAdapter CreateDataAdapter()
        {
            return new AccessDataAdapter();
        }

        /// <summary>
        /// Creates a new Access speicific data adapter using the supplied credentials.
        /// </summary>
        /// <param name="sql">Sql string to execute</param>
        /// <param name="connection">Opend Database Connection</param>
        /// <returns>IDBDataAdapter object typed to an Access DataAdapter</returns>
        public IDbDataAdapter CreateDataAdapter(string sql, IDbConnection connection)
        {
            // Only the connection string is passed on, not the supplied connection instance or its
            // transaction.
            return new AccessDataAdapter(sql, connection.ConnectionString);
        }

        /// <summary>
        /// Creates a new datbase paramter based on the object passed
        /// </summary>
        /// <param name="name">Name of the parameter</param>
        /// <param name="value">Value to set the parameter</param>
        /// <param name="datatype">Overridden data type</param>
        /// <param name="size">size of the data element</param>
        /// <param name="sourcecolumn">The column in the result set returned from the adapter that is returned</param>
        /// <returns>An IDBDataParamter object typed to OleDb</returns>
        public IDbDataParameter CreateParameter(string name, object value, DbType? datatype = null, int size = -1, string sourcecolumn = null)
        {
            OleDbParameter result = new OleDbParameter(name, value);

            if (datatype.HasValue)
            {
                result.DbType = datatype.Value;
            }

            // -1 means "leave Size as OleDb infers it". A size of 0 is applied.
            if (size > -1)
            {
                result.Size = size;
            }

            // An empty source column is treated the same as none.
            if (!string.IsNullOrEmpty(sourcecolumn))
            {
                result.SourceColumn = sourcecolumn;
            }

            return result;
        }

        /// <summary>
        /// Updates the database with the supplied datatable.  CommandBuilders must be supplied in the DataAdapter.
        /// Event catchers are setup up internally and cleaned up upon completion or exception.
        /// </summary>
        /// <param name="adapter">Adapter to run sql with</param>
        /// <param name="data">New data to run through sql</param>
        /// <param name="intransaction">True if caller is handling the transaction</param>
        /// <returns>The results of the sql execution</returns>
        public int DataTableUpdate(IDbDataAdapter adapter, DataTable data, bool intransaction = false)
        {
            int result = 0;

            if (data != null)
            {
                // The adapter may be the AccessDataAdapter wrapper or a raw OleDbDataAdapter. Any
                // other type leaves helper null, and the method returns 0 without updating.
                OleDbDataAdapter helper = (adapter is AccessDataAdapter) ? (adapter as AccessDataAdapter).RawObject : adapter as OleDbDataAdapter;

                if (helper != null)
                {
                    OleDbTransaction transaction = null;
                    // When intransaction is true, no transaction is started here. The caller must
                    // set Transaction on the commands and commit or roll back itself.
                    if (!intransaction)
                    {
                        //Find a connection in order to start the transaction
                        OleDbConnection connection = helper.InsertCommand?.Connection;

                        if (connection == null)
                        {
                            // The transaction's connection comes from the first command that has
                            // one, checked in the order insert, update, delete. If none has a
                            // connection, BeginTransaction fails before the try block, so no
                            // rollback runs. OleDb also requires that connection to be open
                            // already.
                            connection = helper.UpdateCommand?.Connection ?? helper.DeleteCommand?.Connection;
                        }

                        //start the transaction
                        transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                        //Apply the transaction to any commands
                        if (helper.InsertCommand != null) { helper.InsertCommand.Transaction = transaction; }
                        if (helper.UpdateCommand != null) { helper.UpdateCommand.Transaction = transaction; }
                        if (helper.DeleteCommand != null) { helper.DeleteCommand.Transaction = transaction; }
                    }

                    try
                    {
                        //We put the commit/rollback at a level above to ensure the entire sql is completed before returning
                        // We unsubscribe first, to insure that of the multiple calls made in different places to this method
                        // no duplicate handlers exist
                        helper.RowUpdating -= new OleDbRowUpdatingEventHandler(Data_RowUpdating);
                        helper.RowUpdated -= new OleDbRowUpdatedEventHandler(Data_RowUpdated);

                        //Now resubscribe....
                        helper.RowUpdating += new OleDbRowUpdatingEventHandler(Data_RowUpdating);
                        helper.RowUpdated += new OleDbRowUpdatedEventHandler(Data_RowUpdated);

                        result = helper.Update(data);

                        // A commit or rollback happens only when this method started the
                        // transaction.
                        if (transaction != null)
                        {
                            transaction.Commit();
                        }
                    }
                    catch (Exception)
                    {
                        if (transaction != null)
                        {
                            transaction.Rollback();
                        }

                        throw;
                    }
                    finally
                    {
                        //We don't want any further database operations to invoke these events
                        helper.RowUpdating -= new OleDbRowUpdatingEventHandler(Data_RowUpdating);
                        helper.RowUpdated -= new OleDbRowUpdatedEventHandler(Data_RowUpdated);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Compacts the underyling database file
        /// </summary>
        /// <returns>True if the database was compacted and replaced.</returns>
        public bool CompactDB()
        {
            // The compacted copy goes beside the original under a fixed name. For example,
            // C:\data\app.accdb gives C:\data\Compact.accdb.
            string newDBname = Path.Combine(Path.GetDirectoryName(Database), string.Format("Compact{0}", Path.GetExtension(Database)));

            Application.UseWaitCursor = true;
            // The steps short-circuit, so each runs only if every earlier step returned true. The
            // original file is deleted only after the compacted copy exists.
            bool result = TestExclusiveConnection() && CompactDatabaseInternal(newDBname) && Genlib.TryFileDelete(Database) && Genlib.TryMoveFile(newDBname, Database);
            Application.UseWaitCursor = false;

            return result;
        }

        /// <summary>
        /// Logic for building a set of connection strings to the database
        /// </summary>
        /// <param name="database">Path to the database</param>
        /// <param name="password">Database password</param>
        /// <param name="dbversion">Database Version</param>
        /// <returns>Set of connection strings for IDBConnection classes.</returns>
        private string[] BuildConnectionStrings(string database, string password, DatabaseVersion dbversion)
        {
            string[] result = null;

            if (dbversion == DatabaseVersion.MDB)
            {
                // Index 0 is the standard string and index 1 the exclusive one, matching
                // ConnectionStringType. Each format string receives the database path as {0}.
                result = new string[2]
                {
                    string.Format(ApplicationObjects.Constants.GetValue("AccessNormalMDB"), database),
                    null //No exclusive connection available in a MDB
                };
            }
            else if (dbversion == DatabaseVersion.ACCDB)
            {
                // A version other than MDB or ACCDB leaves result null. The password loop below
                // then throws, and with no password null is returned.
                result = new string[]
                {
                    string.Format(ApplicationObjects.Constants.GetValue("AccessNormalACCDB"), database),
                    string.Format(ApplicationObjects.Constants.GetValue("AccessExclusiveACCDB"), database)
                };
            }

            // The password fragment is appended only to entries that exist, so the MDB's null
            // exclusive entry stays null.
            if (!string.IsNullOrEmpty(password))
            {
                for (int i = 0; i < result.Length; i++)
                {
                    if (!string.IsNullOrEmpty(result[i]))
                    {
                        result[i] += string.Format(ApplicationObjects.Constants.GetValue("AccessPassword"), password);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Tests the ability to make an exclusive connection to the underlying database
        /// </summary>
        /// <returns>True if the exclusive connection passes.</returns>
        private bool TestExclusiveConnection()
        {
            ReleaseConnectionPool();

            return AttemptExclusiveConnection(false);
        }

        /// <summary>
        /// Releases the connection pool and waits for the pool to clear.  A 180 second timeout
        /// triggers the method to break and move on.
        /// </summary>
        private void ReleaseConnectionPool()
        {
            //Release any open connections first...the record lock manager will make a best effort to release
            //all its connections but some connections may have a valid lock
            ApplicationObjects.RecordLock?.ReleaseAllConnections();

            OleDbConnection.ReleaseObjectPool();
            // Collecting here lets unreferenced connection objects be finalized before the first
            // exclusive open is tried.
            GC.Collect();
            int waitTime = MaxWait;
            bool wait = false;

            // The loop runs for at most MaxWait attempts, about one per second, and then returns
            // whether or not an exclusive open succeeded. Callers cannot tell a timeout from
            // success.
            while (waitTime > 0 && !AttemptExclusiveConnection(false))
            {
                // waitTime reaches MaxWait - 2 (178) only after two failed attempts and two
                // one-second sleeps. The dialog is therefore created once and told that 178
                // seconds remain.
                if (waitTime == MaxWait - 2)
                {
                    //Bring up the locking dialog if we take 2 seconds
                    FrmWait waitForm = new FrmWait();
                    waitForm.Text = ApplicationObjects.DataDictionary.GetText("*.L.LOCKINGDB");
                    waitForm.MaxWait = waitTime;
                    wait = true;
                    WaitController<FrmWait>.ShowWaitScreen(waitForm);
                }

                //Wait a second and redo the loop
                System.Threading.Thread.Sleep(1000);
                waitTime--;
            }

            if (wait)
            {
                WaitController<FrmWait>.CloseForm();
            }
        }

        /// <summary>
        /// Attempts to open an exclusive connection, returning the error status
        /// </summary>
        /// <param name="displaymessage">If an exception exists generate a message and display to user</param>
        /// <returns>True if a connection was possible</returns>
        private bool AttemptExclusiveConnection(bool displaymessage)
        {
            bool result = false;

            try
            {
                // The exclusive string is null for an MDB or for the connection-string
                // constructor. Open then throws InvalidOperationException, which is caught below,
                // so the result is false.
                using (OleDbConnection test = new OleDbConnection(connectionString[(int)ConnectionStringType.Exclusive]))
                {
                    test.Open();
                }

                result = true;
            }
            catch (Exception oex) when (oex is OleDbException || oex is InvalidOperationException)
            {
                if (displaymessage)
                {
                    ApplicationObjects.Logger.LogException(oex, false);
                    ApplicationObjects.DataDictionary.MessageBox("*.M.DBExclusiveConnectionError", MessageBoxButtons.OK);
                }
            }

            return result;
        }

        /// <summary>
        /// Performs the actual compact database operation
        /// </summary>
        /// <param name="compactdbname">The name of the file to hold the new, compacted database</param>
        /// <returns>True if successfull, false if otherwise</returns>
        private bool CompactDatabaseInternal(string compactdbname)
        {
            bool result = true;

            object jro = null;
            try
            {
                jro = Activator.CreateInstance(Type.GetTypeFromProgID("JRO.JetEngine"));
                // The target strings are always built as ACCDB, whatever version the source was
                // opened with. Both source and target use the exclusive string at index 1.
                string[] compactconnection = BuildConnectionStrings(compactdbname, Password, DatabaseVersion.ACCDB);
                object[] compactionargs = new object[2] { connectionString[(int)ConnectionStringType.Exclusive], compactconnection[(int)ConnectionStringType.Exclusive] };
                // The engine is late-bound through its ProgID, so a missing registration surfaces
                // here as an exception. That exception is logged and turns into a false result.
                jro.GetType().InvokeMember("CompactDatabase", BindingFlags.InvokeMethod, null, jro, compactionargs);
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex);
                result = false;
            }
            finally
            {
                if (jro != null)
                {
                    // The COM object is released in finally so the engine does not outlive a
                    // failed compaction.
                    Marshal.ReleaseComObject(jro);
                }
                jro = null;
            }

            return result;
        }

        /// <summary>
        /// Re-emits an OleDb RowUpdated event
        /// </summary>
        /// <param name="sender">OleDb Data Adapter object</param>
        /// <param name="e">EventArgs from OleDb</param>
        private void Data_RowUpdated(object sender, OleDbRowUpdatedEventArgs e)
        {
            // The OleDb adapter is passed through as sender, and the OleDb event args are passed
            // as their base type.
            RowUpdated?.Invoke(sender, e);
        }

        /// <summary>
        /// Re-emits an OleDb RowUpdating event
        /// </summary>
        /// <param name="sender">OleDb Data Adapter object</param>
        /// <param name="e">EventArgs from OleDb</param>
        private void Data_RowUpdating(object sender, OleDbRowUpdatingEventArgs e)
        {
            RowUpdating?.Invoke(sender, e);
        }

        #region IDisposable Support

        /// <summary>
        /// To detect redundant calls
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Interface implmentation
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Virtual implmentation of Dispose
        /// </summary>
        /// <param name="disposing">True if explicitly called</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (exclusiveMode != null)
                    {
                        // Exclusive mode is cleared before the handle is disposed so that threads
                        // blocked in CreateConnection are released rather than left waiting on a
                        // disposed handle.
                        IsExclusiveMode = false;
                        exclusiveMode.Dispose();
                        exclusiveMode = null;
                    }
                }

                disposedValue = true;
            }
        }
        #endregion
    }
}
