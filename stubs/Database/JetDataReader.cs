// Stands in for the Access (Jet/ACE) engine, which does not exist outside Windows: reads the rows of a
// Jet SQL command from SQLite and gives them in Jet's types (Long as Int32, Yes/No as Boolean, dates...).
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace DradaVia.ED.Gov.Stubs
{
    /// <summary>
    /// Reader over the rows of a <see cref="JetCommand"/>, giving Jet's types: a column's declared Access type, else
    /// the type Jet gives its expression (COUNT is a Long...), else the type of the stored value with integers as Long
    /// </summary>
    public sealed class JetDataReader : DbDataReader
    {
        /// <summary>SQLite reader</summary>
        private readonly SqliteDataReader inner;

        /// <summary>SQLite command, released with the reader</summary>
        private readonly SqliteCommand command;

        /// <summary>Behaviour asked for</summary>
        private readonly CommandBehavior behavior;

        /// <summary>Jet type of each column of the current result</summary>
        private Type[] types;

        /// <summary>
        /// Wraps a SQLite reader
        /// </summary>
        /// <param name="inner">The SQLite reader</param>
        /// <param name="command">Its command</param>
        /// <param name="expressiontypes">Jet types of the select list expressions, from the translation</param>
        /// <param name="behavior">Behaviour asked for</param>
        internal JetDataReader(SqliteDataReader inner, SqliteCommand command, Type[] expressiontypes, CommandBehavior behavior)
        {
            this.inner = inner;
            this.command = command;
            this.behavior = behavior;
            Describe(expressiontypes);
        }

        /// <inheritdoc/>
        public override int Depth => inner.Depth;

        /// <inheritdoc/>
        public override int FieldCount => inner.FieldCount;

        /// <inheritdoc/>
        public override bool HasRows => inner.HasRows;

        /// <inheritdoc/>
        public override bool IsClosed => inner.IsClosed;

        /// <inheritdoc/>
        public override int RecordsAffected => inner.RecordsAffected;

        /// <inheritdoc/>
        public override object this[string name] => GetValue(GetOrdinal(name));

        /// <inheritdoc/>
        public override object this[int ordinal] => GetValue(ordinal);

        /// <inheritdoc/>
        public override void Close()
        {
            inner.Close();
            command.Dispose();
        }

        /// <summary>
        /// Gets a column's value in Jet's type
        /// </summary>
        /// <param name="ordinal">The column</param>
        /// <returns>The value, DBNull for Null</returns>
        public override object GetValue(int ordinal)
        {
            object raw;
            try
            {
                raw = inner.GetValue(ordinal);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException)
            {
                // A date column holding text that is not ISO
                raw = inner.GetString(ordinal);
            }

            return JetSqlTranslator.FromStorage(raw, types[ordinal]);
        }

        /// <inheritdoc/>
        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }

            return count;
        }

        /// <inheritdoc/>
        public override Type GetFieldType(int ordinal) => types[ordinal];

        /// <inheritdoc/>
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);

        /// <inheritdoc/>
        public override string GetName(int ordinal) => inner.GetName(ordinal);

        /// <inheritdoc/>
        public override int GetOrdinal(string name) => inner.GetOrdinal(name);

        /// <inheritdoc/>
        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);

        /// <inheritdoc/>
        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal), CultureInfo.InvariantCulture);

        /// <inheritdoc/>
        public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal), CultureInfo.InvariantCulture);

        /// <inheritdoc/>
        public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal), CultureInfo.InvariantCulture);

        /// <inheritdoc/>
        public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(GetValue(ordinal), CultureInfo.InvariantCulture);

        /// <inheritdoc/>
        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal), CultureInfo.InvariantCulture);

        /// <inheritdoc/>
        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal), CultureInfo.InvariantCulture);

        /// <inheritdoc/>
        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal), CultureInfo.InvariantCulture);

        /// <inheritdoc/>
        public override Guid GetGuid(int ordinal) => new Guid(GetString(ordinal));

        /// <inheritdoc/>
        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal), CultureInfo.InvariantCulture);

        /// <inheritdoc/>
        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal), CultureInfo.InvariantCulture);

        /// <inheritdoc/>
        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal), CultureInfo.InvariantCulture);

        /// <inheritdoc/>
        public override string GetString(int ordinal) => Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture);

        /// <inheritdoc/>
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);

        /// <inheritdoc/>
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);

        /// <inheritdoc/>
        public override IEnumerator GetEnumerator() => new DbEnumerator(this, (behavior & CommandBehavior.CloseConnection) != 0);

        /// <summary>
        /// Describes the columns in Jet's types. As with OleDb, keys are only described when asked for with KeyInfo.
        /// </summary>
        /// <returns>The schema table</returns>
        public override DataTable GetSchemaTable()
        {
            DataTable schema = inner.GetSchemaTable();
            bool keyinfo = (behavior & CommandBehavior.KeyInfo) != 0;
            foreach (DataRow row in schema.Rows)
            {
                row["DataType"] = types[Convert.ToInt32(row["ColumnOrdinal"], CultureInfo.InvariantCulture)];
                row["IsReadOnly"] = false;
                row["IsKey"] = keyinfo && Equals(row["IsKey"], true);
                row["IsUnique"] = keyinfo && Equals(row["IsUnique"], true);
                row["IsAutoIncrement"] = keyinfo && Equals(row["IsAutoIncrement"], true);
                row["AllowDBNull"] = !keyinfo || !Equals(row["AllowDBNull"], false);
            }

            return schema;
        }

        /// <inheritdoc/>
        public override bool NextResult()
        {
            bool result = inner.NextResult();
            Describe(null);
            return result;
        }

        /// <inheritdoc/>
        public override bool Read() => inner.Read();

        /// <summary>Works out the Jet type of each column of the current result</summary>
        private void Describe(Type[] expressiontypes)
        {
            types = new Type[inner.FieldCount];
            for (int i = 0; i < types.Length; i++)
            {
                Type stored = inner.GetFieldType(i);
                types[i] = JetSqlTranslator.DeclaredType(inner.GetDataTypeName(i))
                    ?? (expressiontypes != null && expressiontypes.Length == types.Length ? expressiontypes[i] : null)
                    ?? (stored == typeof(long) ? typeof(int) : stored);
            }
        }
    }
}
