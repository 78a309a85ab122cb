using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Helpers that tie data tables to the database and to the grids.
    /// </summary>
    public static class DataExtensions
    {
        /// <summary>
        /// Extended property holding how a column is written
        /// </summary>
        private const string InsertUpdateKey = "InsertUpdateValue";

        /// <summary>
        /// Sets how a column is written by the commands of InitializeDataAdapter
        /// </summary>
        /// <param name="column">The column</param>
        /// <param name="generated">True if the value is made when written: the current date and time for a date column, by the database (an autonumber or a computed column) otherwise</param>
        /// <param name="insertonly">True if the column is written when the row is added, never when it is changed</param>
        /// <param name="value">Value always written, when given</param>
        public static void SetInsertUpdateValue(this DataColumn column, bool generated, bool insertonly = true, object value = null)
        {
            column.ExtendedProperties[InsertUpdateKey] = Tuple.Create(generated, insertonly, value);
        }

        /// <summary>
        /// Sets the data dictionary item, caption, grid column type and format of a column
        /// </summary>
        public static void DisplayOptions(this DataColumn column, string item, string caption, Type gridcolumntype, GridEnum.StandardFormat format)
        {
            column.ExtendedProperties["DictionaryItem"] = item;
            column.ExtendedProperties["DictionaryControlType"] = gridcolumntype;
            column.ExtendedProperties["StandardFormatType"] = format;
            column.Caption = caption;
        }

        /// <summary>
        /// Sets how the grid sizes the column
        /// </summary>
        public static void AutoSizeMode(this DataColumn column, DataGridViewAutoSizeColumnMode mode)
        {
            column.ExtendedProperties["AutoSizeMode"] = mode;
        }

        /// <summary>
        /// True if the table holds rows added, changed or deleted since its changes were last accepted
        /// </summary>
        public static bool HasChanges(this DataTable table)
        {
            return table.Rows.Cast<DataRow>().Any(r => r.RowState != DataRowState.Unchanged);
        }

        /// <summary>
        /// True if the proposed value differs from the column's value in the given version of the row
        /// </summary>
        public static bool IsChangeValue(this DataRow row, string column, object proposed, DataRowVersion version = DataRowVersion.Default)
        {
            object current = row.HasVersion(version) ? row[column, version] : DBNull.Value;
            if (current == null || current == DBNull.Value || proposed == null || proposed == DBNull.Value)
            {
                return !((current == null || current == DBNull.Value) && (proposed == null || proposed == DBNull.Value));
            }

            return !current.Equals(proposed) && !string.Equals(Convert.ToString(current), Convert.ToString(proposed));
        }

        /// <summary>
        /// Gives the adapter the INSERT, UPDATE and DELETE commands of the table, on the connection.
        /// The table is named after its database table; rows are found by the original values of its primary key,
        /// whose columns are written like the others unless they are insert only.
        /// </summary>
        public static void InitializeDataAdapter(this DataTable table, IDbConnection connection, IDbDataAdapter adapter)
        {
            List<DataColumn> columns = table.Columns.Cast<DataColumn>().Where(c => string.IsNullOrEmpty(c.Expression)).ToList();
            List<DataColumn> inserted = columns.Where(c => !(Rule(c).Item1 && c.DataType != typeof(DateTime)) && !c.AutoIncrement).ToList();
            List<DataColumn> updated = columns.Where(c => !Rule(c).Item2 && !c.AutoIncrement).ToList();

            adapter.InsertCommand = connection.CreateCommand();
            adapter.InsertCommand.CommandText = string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", table.TableName, string.Join(", ", inserted.Select(c => "[" + c.ColumnName + "]")), string.Join(", ", inserted.Select(c => "?")));
            inserted.ForEach(c => AddParameter(adapter.InsertCommand, c, DataRowVersion.Current));

            if (table.PrimaryKey.Length > 0)
            {
                string where = string.Join(" AND ", table.PrimaryKey.Select(c => "[" + c.ColumnName + "] = ?"));
                if (updated.Count > 0)
                {
                    adapter.UpdateCommand = connection.CreateCommand();
                    adapter.UpdateCommand.CommandText = string.Format("UPDATE [{0}] SET {1} WHERE {2}", table.TableName, string.Join(", ", updated.Select(c => "[" + c.ColumnName + "] = ?")), where);
                    updated.ForEach(c => AddParameter(adapter.UpdateCommand, c, DataRowVersion.Current));
                    table.PrimaryKey.ToList().ForEach(c => AddParameter(adapter.UpdateCommand, c, DataRowVersion.Original));
                }

                adapter.DeleteCommand = connection.CreateCommand();
                adapter.DeleteCommand.CommandText = string.Format("DELETE FROM [{0}] WHERE {1}", table.TableName, where);
                table.PrimaryKey.ToList().ForEach(c => AddParameter(adapter.DeleteCommand, c, DataRowVersion.Original));
            }
        }

        /// <summary>
        /// How a column is written: generated, insert only, fixed value
        /// </summary>
        private static Tuple<bool, bool, object> Rule(DataColumn column)
        {
            return column.ExtendedProperties[InsertUpdateKey] as Tuple<bool, bool, object> ?? Tuple.Create(false, false, (object)null);
        }

        /// <summary>
        /// Adds the parameter of a column: its value in the row, or the value the column's rule gives
        /// </summary>
        private static void AddParameter(IDbCommand command, DataColumn column, DataRowVersion version)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = "@" + column.ColumnName;
            Tuple<bool, bool, object> rule = Rule(column);
            if (version == DataRowVersion.Current && rule.Item3 != null)
            {
                parameter.Value = rule.Item3;
            }
            else if (version == DataRowVersion.Current && rule.Item1 && column.DataType == typeof(DateTime))
            {
                parameter.Value = Genlib.Now;
            }
            else
            {
                parameter.SourceColumn = column.ColumnName;
                parameter.SourceVersion = version;
            }

            command.Parameters.Add(parameter);
        }
    }
}
