// Stands in for the Access (Jet/ACE) engine, which does not exist outside Windows: a command in Jet SQL,
// translated to SQLite when it runs, with its ? parameters bound by position as OleDb binds them.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace DradaVia.ED.Gov.Stubs
{
    /// <summary>
    /// Command in Jet SQL on a <see cref="JetConnection"/>
    /// </summary>
    public sealed class JetCommand : DbCommand
    {
        /// <summary>Holds the parameters the callers add, in order</summary>
        private readonly JetParameterCollection parameters = new JetParameterCollection();

        /// <summary>SQLite command being run, for Cancel</summary>
        private SqliteCommand running;

        /// <inheritdoc/>
        public override string CommandText { get; set; } = string.Empty;

        /// <inheritdoc/>
        public override int CommandTimeout { get; set; } = 30;

        /// <inheritdoc/>
        public override CommandType CommandType { get; set; } = CommandType.Text;

        /// <inheritdoc/>
        public override bool DesignTimeVisible { get; set; }

        /// <summary>Gets or sets how results go back to a row a data adapter writes; Jet's statements return none</summary>
        public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.None;

        /// <inheritdoc/>
        protected override DbConnection DbConnection { get; set; }

        /// <summary>Gets the parameters, bound in order to the ? markers whatever their names</summary>
        protected override DbParameterCollection DbParameterCollection => parameters;

        /// <inheritdoc/>
        protected override DbTransaction DbTransaction { get; set; }

        /// <inheritdoc/>
        public override void Cancel() => running?.Cancel();

        /// <inheritdoc/>
        public override int ExecuteNonQuery()
        {
            JetSqlTranslator.Translation translation;
            using (SqliteCommand command = Build(out translation))
            {
                try
                {
                    return command.ExecuteNonQuery();
                }
                finally
                {
                    running = null;
                    if (translation.ChangesSchema)
                    {
                        ((JetConnection)Connection).Owner.SchemaChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the command and gives the first column of the first row
        /// </summary>
        /// <returns>The value in Jet's type, or null without rows</returns>
        public override object ExecuteScalar()
        {
            using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default))
            {
                return reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
            }
        }

        /// <summary>
        /// Checks that the command translates and compiles
        /// </summary>
        public override void Prepare()
        {
            JetSqlTranslator.Translation translation;
            using (SqliteCommand command = Build(out translation))
            {
                command.Prepare();
                running = null;
            }
        }

        /// <inheritdoc/>
        protected override DbParameter CreateDbParameter() => new SqliteParameter();

        /// <inheritdoc/>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            JetSqlTranslator.Translation translation;
            SqliteCommand command = Build(out translation);
            try
            {
                return new JetDataReader(command.ExecuteReader(behavior), command, translation.ColumnTypes, behavior);
            }
            catch
            {
                command.Dispose();
                throw;
            }
            finally
            {
                running = null;
            }
        }

        /// <summary>Translates the command and binds its parameters by position, converted to their storage</summary>
        private SqliteCommand Build(out JetSqlTranslator.Translation translation)
        {
            JetConnection connection = Connection as JetConnection;
            JetTransaction transaction = Transaction as JetTransaction;
            if (connection == null || connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("The command needs an open connection of the database.");
            }

            translation = JetSqlTranslator.Translate(CommandText, (table, column) => connection.Owner.ColumnType(connection.Inner, table, column));
            if (translation.ParameterCount > Parameters.Count)
            {
                // A missing value raises InvalidOperationException in this stub, where OleDb
                // reports this message from the Access engine as an OleDbException.
                throw new InvalidOperationException("No value given for one or more required parameters.");
            }

            running = connection.Inner.CreateCommand();
            running.CommandText = translation.Sql;
            running.CommandTimeout = CommandTimeout;
            running.Transaction = (transaction != null && !transaction.IsCompleted) ? transaction.Inner : null;
            for (int i = 0; i < translation.ParameterCount; i++)
            {
                IDataParameter parameter = Parameters[i];
                running.Parameters.Add(new SqliteParameter("@p" + i, JetSqlTranslator.ToStorage(parameter.Value, parameter.DbType)));
            }

            return running;
        }
    }
}
