using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FileHelpers.Dynamic;

namespace DradaVia.ED.Gov.Packaging.Exports
{
    /// <summary>
    /// Writes an export file in the layout of a user-defined file format (tbl_A_UserLayout): for each
    /// student of the main view, one record of each record type of the format, with the fields the
    /// format selected in their sequence. Each record begins with its record type and a filler.
    /// </summary>
    /// <typeparam name="T">The FileHelpers engine writing the records</typeparam>
    public abstract class FileFormatsControllerBase<T> : IDisposable where T : class
    {
        /// <summary>
        /// The record layouts built, by their record class
        /// </summary>
        private readonly Dictionary<Type, RecordLayout> layouts = new Dictionary<Type, RecordLayout>();

        /// <summary>
        /// Creates the controller; it must be created on the thread of the screens, which its progress reports to
        /// </summary>
        protected FileFormatsControllerBase()
        {
            CancelSource = new CancellationTokenSource();
            Progress = new Progress<ProgressEventArgs>();
        }

        /// <summary>
        /// Emitted when the export is written; the data holds the results to show
        /// </summary>
        public event EventHandler<SingleTypeCancelEventArgs<string>> ExportComplete;

        /// <summary>
        /// Emitted when the export fails; the data holds the message
        /// </summary>
        public event EventHandler<SingleTypeCancelEventArgs<string>> ExportError;

        /// <summary>
        /// Name of the file written, shown in the results
        /// </summary>
        public string ExportFileName { get; set; }

        /// <summary>
        /// The writer of the export; it is closed when the export ends
        /// </summary>
        public StreamWriter ExportStream { get; set; }

        /// <summary>
        /// Reports the students written
        /// </summary>
        public IProgress<ProgressEventArgs> Progress { get; }

        /// <summary>
        /// Number of records written
        /// </summary>
        public int RecordsWritten { get; protected set; }

        /// <summary>
        /// Cancels the export
        /// </summary>
        protected CancellationTokenSource CancelSource { get; }

        /// <summary>
        /// Code of the user-defined file format
        /// </summary>
        protected string FormatCode { get; set; }

        /// <summary>
        /// True for fields of fixed length, false for delimited fields
        /// </summary>
        protected bool IsFixedLength { get; set; }

        /// <summary>
        /// Delimiter of the fields when they are not of fixed length
        /// </summary>
        protected string FieldDelimiter { get; set; }

        /// <summary>
        /// Students chosen by selection criteria; null for all
        /// </summary>
        protected DataTable Filter { get; set; }

        /// <summary>
        /// Connection to the school database, opened by QueryData
        /// </summary>
        protected IDbConnection SchoolData { get; set; }

        /// <summary>
        /// The students to export, one row each
        /// </summary>
        protected DataView MainView { get; set; }

        /// <summary>
        /// Position in the main view of the student being written
        /// </summary>
        protected int Position { get; set; }

        /// <summary>
        /// For each record type, the command reading its rows (its parameters are named after columns of the main view) and its record class
        /// </summary>
        protected List<Tuple<IDbCommand, Type>> DataLookup { get; } = new List<Tuple<IDbCommand, Type>>();

        /// <summary>
        /// The engine writing the records
        /// </summary>
        protected T Engine { get; set; }

        /// <summary>
        /// Cancels the export
        /// </summary>
        public void Cancel()
        {
            CancelSource.Cancel();
        }

        /// <summary>
        /// Writes the export, keeping the screens alive meanwhile, and raises ExportComplete or ExportError
        /// </summary>
        /// <returns>True if the export was written, false if it failed or was cancelled</returns>
        public bool RunExport()
        {
            bool success = false;
            string results = null;
            try
            {
                Position = 0;
                RecordsWritten = 0;
                int students = QueryData();
                if (students == 0)
                {
                    OnExportError(ApplicationObjects.DataDictionary.GetText("*.M.RECORD_NOT_FOUND"));
                }
                else if (!SetupFileEngine())
                {
                    if (!CancelSource.IsCancellationRequested)
                    {
                        OnExportError(string.Format(ApplicationObjects.DataDictionary.GetText("P.M.FormatHasNoFields"), FormatCode));
                    }
                }
                else
                {
                    Progress.Report(new ProgressEventArgs(0, students, true));
                    while (!CancelSource.IsCancellationRequested && ProcessRecord())
                    {
                        Application.DoEvents();
                    }

                    if (CancelSource.IsCancellationRequested)
                    {
                        results = ApplicationObjects.DataDictionary.GetText("P.M.ExportCancelled");
                    }
                    else
                    {
                        CloseBatch();
                        ExportStream.Flush();
                        results = string.Format(ApplicationObjects.DataDictionary.GetText("P.M.ExportResults"), Position, RecordsWritten, ExportFileName);
                        success = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Error);
                OnExportError(ex.Message);
                results = null;
                success = false;
            }
            finally
            {
                ExportStream?.Dispose();
                ExportStream = null;
            }

            if (results != null)
            {
                ExportComplete?.Invoke(this, new SingleTypeCancelEventArgs<string> { Data = results });
            }

            return success;
        }

        /// <summary>
        /// Releases the connection, the commands and the writer
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Loads the students to export into MainView
        /// </summary>
        /// <returns>The number of students</returns>
        protected abstract int QueryData();

        /// <summary>
        /// Builds the record classes and their commands into DataLookup, and the Engine
        /// </summary>
        /// <returns>False if there is nothing to write</returns>
        protected abstract bool SetupFileEngine();

        /// <summary>
        /// Writes records with the engine
        /// </summary>
        protected abstract void WriteStream(StreamWriter sw, IEnumerable records);

        /// <summary>
        /// Marks the students written, once all are
        /// </summary>
        protected abstract void CloseBatch();

        /// <summary>
        /// Writes the records of the student at Position and moves to the next one
        /// </summary>
        /// <returns>True while students remain</returns>
        protected virtual bool ProcessRecord()
        {
            DataRowView student = MainView[Position];
            List<object> records = new List<object>();
            foreach (Tuple<IDbCommand, Type> lookup in DataLookup.Where(l => l.Item1 != null))
            {
                foreach (IDbDataParameter parameter in lookup.Item1.Parameters)
                {
                    parameter.Value = student[parameter.ParameterName];
                }

                using (IDataReader reader = lookup.Item1.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        records.Add(CreateRecord(lookup.Item2, reader));
                    }
                }
            }

            WriteStream(ExportStream, records);
            RecordsWritten += records.Count;
            Position++;
            Progress.Report(new ProgressEventArgs());
            return Position < MainView.Count;
        }

        /// <summary>
        /// Reads the fields of the file format of a module, with the table, column and size of each
        /// </summary>
        /// <param name="system">The module of the format</param>
        /// <returns>The fields (RecordType, Sequence, FieldId, TableName, ColumnName, FieldSize, PrimitiveType), in the order of the file</returns>
        protected DataTable GetLayoutData(string system)
        {
            DataTable layout = new DataTable("tbl_A_UserLayoutFields");
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT f.[RECORDTYPE], f.[SEQUENCE], f.[FIELDID] FROM tbl_A_UserLayoutFields f INNER JOIN tbl_A_UserLayout l ON f.[ID] = l.[ID] WHERE l.[CODE] = ? AND l.[SYSTEM] = ? AND f.[SEQUENCE] IS NOT NULL";
                    command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", FormatCode));
                    command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2", system));
                    layout.Load(command.ExecuteReader());
                }
            }

            Dictionary<int, DataRow> fields = new Dictionary<int, DataRow>();
            foreach (IDatabase database in new[] { ApplicationObjects.ApplicationDatabase, ApplicationObjects.SchoolDatabase })
            {
                using (IDbConnection connection = database.CreateConnection())
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT q.[QryFieldID], q.[FieldSizeOverride], d.[TableFieldName], d.[FieldSize], d.[PrimitiveType] FROM Tbl_A_QueryFields q INNER JOIN DataDictionary d ON (q.[ID] = d.[ID] AND q.[ModuleOfField] = d.[Module]) WHERE d.[Category] = 'F'";
                        DataTable table = new DataTable();
                        table.Load(command.ExecuteReader());
                        foreach (DataRow row in table.Rows)
                        {
                            fields[Convert.ToInt32(row["QryFieldID"], CultureInfo.InvariantCulture)] = row;
                        }
                    }
                }
            }

            layout.Columns.Add("TableName", typeof(string));
            layout.Columns.Add("ColumnName", typeof(string));
            layout.Columns.Add("FieldSize", typeof(int));
            layout.Columns.Add("PrimitiveType", typeof(string));
            foreach (DataRow row in layout.Rows)
            {
                if (fields.TryGetValue(Convert.ToInt32(row["FIELDID"], CultureInfo.InvariantCulture), out DataRow field) && field["TableFieldName"] is string tablefield && tablefield.IndexOf('.') > 0)
                {
                    row["TableName"] = tablefield.Substring(0, tablefield.IndexOf('.'));
                    row["ColumnName"] = tablefield.Substring(tablefield.IndexOf('.') + 1);
                    row["FieldSize"] = Math.Max(1, Convert.ToInt32(DBNull.Value.Equals(field["FieldSizeOverride"]) ? (DBNull.Value.Equals(field["FieldSize"]) ? 1 : field["FieldSize"]) : field["FieldSizeOverride"], CultureInfo.InvariantCulture));
                    row["PrimitiveType"] = field["PrimitiveType"];
                }
            }

            foreach (DataRow row in layout.Select("ColumnName IS NULL"))
            {
                layout.Rows.Remove(row);
            }

            layout.DefaultView.Sort = "RECORDTYPE, SEQUENCE";
            layout.AcceptChanges();
            return layout;
        }

        /// <summary>
        /// Splits the fields of a file format by record type
        /// </summary>
        /// <param name="layout">The fields, from GetLayoutData</param>
        /// <returns>For each record type, its columns (bracketed for a SELECT) in the order of the file</returns>
        protected Dictionary<string, List<string>> SeperateRecordLayouts(DataTable layout)
        {
            Dictionary<string, List<string>> records = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRowView field in layout.DefaultView)
            {
                string recordtype = field["RECORDTYPE"].ToString().ToUpperInvariant();
                if (!records.ContainsKey(recordtype))
                {
                    records[recordtype] = new List<string>();
                }

                records[recordtype].Add(string.Format("[{0}]", field["ColumnName"]));
            }

            return records;
        }

        /// <summary>
        /// Builds the record class of a record type: its type and a filler, then its fields in the order of the file
        /// </summary>
        /// <param name="layout">The fields, from GetLayoutData</param>
        /// <param name="tablename">The table the record is read from, which names the class</param>
        /// <param name="recordtype">The record type</param>
        /// <returns>The record class</returns>
        protected Type BuildLayout(DataTable layout, string tablename, string recordtype)
        {
            List<RecordField> fields = new List<RecordField>();
            foreach (DataRowView field in layout.DefaultView)
            {
                if (string.Equals(field["RECORDTYPE"].ToString(), recordtype, StringComparison.OrdinalIgnoreCase))
                {
                    fields.Add(new RecordField((int)field["FieldSize"], Type.GetType(field["PrimitiveType"].ToString(), false) ?? typeof(string)));
                }
            }

            Type record = CreateRecordClass(string.Format("{0}Record{1}", tablename, recordtype.ToUpperInvariant()), fields.Select(f => f.Size));
            layouts[record] = new RecordLayout(recordtype.ToUpperInvariant(), fields);
            return record;
        }

        /// <summary>
        /// Builds a record class that is never written, for an engine that needs more than one
        /// </summary>
        protected Type BuildDummyRecord()
        {
            return CreateRecordClass("DummyRecord", new int[0]);
        }

        /// <summary>
        /// Releases the connection, the commands and the writer
        /// </summary>
        /// <param name="disposing">True when called from Dispose</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Tuple<IDbCommand, Type> lookup in DataLookup)
                {
                    lookup.Item1?.Dispose();
                }

                DataLookup.Clear();
                ExportStream?.Dispose();
                ExportStream = null;
                SchoolData?.Dispose();
                SchoolData = null;
                CancelSource.Dispose();
            }
        }

        /// <summary>
        /// Raises ExportError
        /// </summary>
        protected void OnExportError(string message)
        {
            ExportError?.Invoke(this, new SingleTypeCancelEventArgs<string> { Data = message });
        }

        /// <summary>
        /// Builds a record class: RecordType and Filler, then the fields F1, F2...
        /// </summary>
        private Type CreateRecordClass(string name, IEnumerable<int> sizes)
        {
            if (IsFixedLength)
            {
                FixedLengthClassBuilder builder = new FixedLengthClassBuilder(name);
                builder.AddField("RecordType", 1, typeof(string));
                builder.AddField("Filler", 1, typeof(string));
                int i = 1;
                foreach (int size in sizes)
                {
                    builder.AddField("F" + i++, size, typeof(string));
                }

                return builder.CreateRecordClass();
            }
            else
            {
                DelimitedClassBuilder builder = new DelimitedClassBuilder(name, FieldDelimiter);
                builder.AddField("RecordType", typeof(string));
                builder.AddField("Filler", typeof(string));
                int i = 1;
                foreach (int size in sizes)
                {
                    builder.AddField("F" + i++, typeof(string));
                }

                foreach (DelimitedFieldBuilder field in builder.Fields)
                {
                    field.FieldQuoted = true;
                    field.QuoteMode = FileHelpers.QuoteMode.OptionalForBoth;
                }

                return builder.CreateRecordClass();
            }
        }

        /// <summary>
        /// Creates the record of a row read for a record class
        /// </summary>
        private object CreateRecord(Type recordclass, IDataReader reader)
        {
            RecordLayout layout = layouts[recordclass];
            object record = Activator.CreateInstance(recordclass);
            recordclass.GetField("RecordType").SetValue(record, layout.RecordType);
            recordclass.GetField("Filler").SetValue(record, IsFixedLength ? " " : string.Empty);
            for (int i = 0; i < layout.Fields.Count && i < reader.FieldCount; i++)
            {
                recordclass.GetField("F" + (i + 1)).SetValue(record, FormatValue(reader.IsDBNull(i) ? null : reader.GetValue(i), layout.Fields[i]));
            }

            return record;
        }

        /// <summary>
        /// Writes a value as the text of its field: Y or N for a yes/no value, MMddyyyy for a date; in a fixed
        /// length file, numbers are right aligned and zero filled, other values left aligned and cut to the field's size
        /// </summary>
        private string FormatValue(object value, RecordField field)
        {
            string text;
            bool number = false;
            switch (value)
            {
                case null:
                    text = string.Empty;
                    break;
                case bool flag:
                    text = flag ? "Y" : "N";
                    break;
                case DateTime date:
                    text = date.ToString("MMddyyyy", CultureInfo.InvariantCulture);
                    break;
                case string s:
                    text = s;
                    break;
                default:
                    text = Convert.ToString(value, CultureInfo.InvariantCulture);
                    number = field.Type != typeof(string);
                    break;
            }

            if (IsFixedLength)
            {
                if (number)
                {
                    bool negative = text.StartsWith("-", StringComparison.Ordinal);
                    string digits = negative ? text.Substring(1) : text;
                    text = (negative ? "-" : string.Empty) + digits.PadLeft(field.Size - (negative ? 1 : 0), '0');
                    text = text.Length > field.Size ? text.Substring(text.Length - field.Size) : text;
                }
                else
                {
                    text = text.Length > field.Size ? text.Substring(0, field.Size) : text.PadRight(field.Size);
                }
            }

            return text;
        }

        /// <summary>
        /// The record type and fields of a record class
        /// </summary>
        private sealed class RecordLayout
        {
            public RecordLayout(string recordtype, List<RecordField> fields)
            {
                RecordType = recordtype;
                Fields = fields;
            }

            public string RecordType { get; }

            public List<RecordField> Fields { get; }
        }

        /// <summary>
        /// Size and data type of a field
        /// </summary>
        private sealed class RecordField
        {
            public RecordField(int size, Type type)
            {
                Size = size;
                Type = type;
            }

            public int Size { get; }

            public Type Type { get; }
        }
    }
}
