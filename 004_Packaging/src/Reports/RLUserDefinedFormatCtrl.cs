/*
 * Prints the record layout of one user-defined fixed-width file format as a five-column table.
 * QueryData loads the field definitions and the chosen layout's fields into a shared DataSet,
 * links them by a relation, and adds computed size and caption columns. SetupEngine creates the
 * report engine, writes the title lines and builds the table header. PrintRecord then runs once
 * per layout field, in record type and sequence order. It keeps the field number, start position
 * and running record length in fields between calls, so it needs both earlier methods to have run
 * first.
 */
using System;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging.Properties;
using System.Data;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    public class RLUserDefinedFormatCtrl : PackagingReportCtrlBase
    {
        /// <summary>
        /// Holds the QueryFields and tbl_A_UserLayoutFields tables and the FieldToLayout relation
        /// that PrintRecord reads across calls.
        /// </summary>
        private DataSet reportData = new DataSet();
        private IFixedFormatReportTable table;
        /// <summary>
        /// Record type of the previously printed field; while empty, no group is open, so no
        /// record-length line is written before the first group.
        /// </summary>
        private string lastRecordType = string.Empty;
        /// <summary>
        /// Field number within the current record type; restarts at 1 for each new group.
        /// </summary>
        private int fieldIndex = 1;
        /// <summary>
        /// One-based position where the next field starts in the current record.
        /// </summary>
        private int startPos = 1;
        /// <summary>
        /// Sum of field lengths in the current record type, including the indicator and filler
        /// positions.
        /// </summary>
        private int totalLength = 0;

        /// <summary>
        /// Selects the layout by its Code and must be set before QueryData and SetupEngine run.
        /// </summary>
        public string FormatCode { protected get; set; }

        /// <summary>
        /// Returns the number of layout field rows, which is how many rows PrintRecord walks.
        /// </summary>
        protected override int QueryData()
        {
            using (IDbConnection conn = ApplicationObjects.ApplicationDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText =
                        "SELECT QryFieldID, CaptionType, [Caption], [AltCaption], [Description], FieldSize, FieldSizeOverride from Tbl_A_QueryFields inner join DataDictionary on (tbl_A_QueryFields.[ID] = DataDictionary.[ID] and Tbl_A_QueryFields.ModuleOfField = DataDictionary.[Module] and DataDictionary.[Category] = 'F') where Tbl_A_QueryFields.[Module] = ?";
                    cmd.Parameters.Add(ApplicationObjects.ApplicationDatabase.CreateParameter("1",
                        PackagingModule.Instance.IdentityCode));

                    DataTable data = new DataTable("QueryFields");
                    data.Load(cmd.ExecuteReader());
                    // The key lets the later Load with OverwriteChanges replace rows that share a
                    // QryFieldID instead of adding duplicates, and gives the relation a unique
                    // parent column.
                    data.PrimaryKey = new DataColumn[] {data.Columns["QryFieldID"]};

                    reportData.Tables.Add(data);
                }
            }

            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText =
                        "SELECT tbl_A_UserLayoutFields.SEQUENCE, tbl_A_UserLayoutFields.FieldID, tbl_A_UserLayoutFields.RECORDTYPE FROM tbl_A_UserLayoutFields WHERE tbl_A_UserLayoutFields.ID in (select ID from tbl_A_UserLayout where [Code] = ? and [System] = ?);";
                    // The parameters are positional, so they must be added in the same order as
                    // the ? placeholders.
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", FormatCode));
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2",
                        PackagingModule.Instance.IdentityCode));

                    DataTable data = new DataTable("tbl_A_UserLayoutFields");
                    data.Load(cmd.ExecuteReader());

                    reportData.Tables.Add(data);
                    // Sorting by RecordType and then Sequence keeps each record type's fields
                    // together, which the grouping in PrintRecord depends on.
                    data.DefaultView.Sort = "RecordType, Sequence";

                    // Same field query against the school database without the module filter; its
                    // rows are merged into QueryFields, overwriting rows whose key already exists
                    // and adding new ones.
                    cmd.CommandText =
                        "SELECT QryFieldID, CaptionType, [Caption], [AltCaption], [Description], FieldSize, FieldSizeOverride from Tbl_A_QueryFields inner join DataDictionary on (tbl_A_QueryFields.[ID] = DataDictionary.[ID] and Tbl_A_QueryFields.ModuleOfField = DataDictionary.[Module] and DataDictionary.[Category] = 'F')";
                    DataTable tempData = new DataTable();
                    tempData.Load(cmd.ExecuteReader());
                    reportData.Tables["QueryFields"].Load(cmd.ExecuteReader(), LoadOption.OverwriteChanges);
                }
            }

            // QueryFields is the parent and the layout fields are the children, so PrintRecord can
            // find each field's size and caption with GetParentRow.
            reportData.Relations.Add(new DataRelation("FieldToLayout", reportData.Tables["QueryFields"].Columns["QryFieldID"], reportData.Tables["tbl_A_UserLayoutFields"].Columns["FieldID"]));

            // The override wins when present: FieldSize 10 with FieldSizeOverride 4 gives 4, and a
            // null override gives 10.
            DataColumn fixedSizeCol = new DataColumn("FixedSize", typeof(System.Int16), "isnull(FieldSizeOverride, FieldSize)");
            reportData.Tables["QueryFields"].Columns.Add(fixedSizeCol);

            DataColumn captionCol = new DataColumn("DisplayCaption", typeof(string));
            // A null or 0 CaptionType uses Caption, 1 uses AltCaption, and any other value, such
            // as 2, uses Description.
            captionCol.Expression = "iif(([CaptionType] is NULL) or ([CaptionType] = 0), [Caption], iif([CaptionType] = 1, [AltCaption], [Description]))";
            reportData.Tables["QueryFields"].Columns.Add(captionCol);

            return reportData.Tables["tbl_A_UserLayoutFields"].Rows.Count;
        }

        protected override bool SetupEngine()
        {
            IFixedFormatReportEngine engine = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
            engine.NewReport(1);
            engine.InitStandardHeader(Application.ProductName, ReportName);
            LoadReportText("PkgUserDef");
            LoadReportText("RecordLayout");

            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "Select [Code] + ' - ' + [Title] from tbl_A_UserLayout where [Code] = ? and [System] = ?";
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", FormatCode));
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2",
                        PackagingModule.Instance.IdentityCode));

                    // ExecuteScalar returns the single "Code - Title" value of the matching
                    // layout.
                    engine.WriteLine($"{GetText("*.R.FileFormatTitle")} {cmd.ExecuteScalar().ToString()}");
                }
            }

            Report = engine;

            engine.WriteLine($"{GetText("*.R.Module")} {PackagingModule.Instance.Name}");
            engine.WriteLine(string.Empty);

            // Columns are field number, length, description, start position and end position, with
            // widths 5, 6, 64, 8 and 8.
            table = engine.InsertTable(5);
            table.SetColumnStats(0, 5, PrintingEnum.Justification.Center, 0, PrintingEnum.WrappingMode.Truncate);
            table.SetColumnStats(1, 6, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);
            table.SetColumnStats(2, 64, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);
            table.SetColumnStats(3, 8, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);
            table.SetColumnStats(4, 8, PrintingEnum.Justification.Center, 1, PrintingEnum.WrappingMode.Truncate);
            // The headings span two rows, such as Field over Number, and a separator on row 2
            // follows them; all three rows are marked as header rows.
            table.InsertText(0, 0, GetText("*.R.Field"));
            table.InsertText(0, 1, GetText("*.R.Field"));
            table.InsertText(0, 3, GetText("*.R.Start"));
            table.InsertText(0, 4, GetText("*.R.End"));
            table.InsertText(1, 0, GetText("*.R.Number"));
            table.InsertText(1, 1, GetText("*.R.Length"));
            table.InsertText(1, 2, GetText("*.R.Description"));
            table.InsertText(1, 3, GetText("*.R.Position"));
            table.InsertText(1, 4, GetText("*.R.Position"));
            table.InsertSeparatorLine(2);
            table.SetRowHeader(0, true);
            table.SetRowHeader(1, true);
            table.SetRowHeader(2, true);
            return true;
        }

        protected override bool PrintRecord()
        {
            // RecordsPrinted indexes the sorted view, so rows come in record type and sequence
            // order, not in load order.
            DataRowView drv = reportData.Tables["tbl_A_UserLayoutFields"].DefaultView[RecordsPrinted];
            // New rows are always appended after the table's current last row.
            int tableRow = table.RowCount;
            // Record types are compared case-insensitively, so a change of letter case alone does
            // not start a new group.
            if (string.Compare(lastRecordType, (string)drv["RECORDTYPE"], true) != 0)
            {
                // white space for new record rowtype
                if (!string.IsNullOrEmpty(lastRecordType))
                {
                    table.InsertText(tableRow, 0, string.Empty);
                    // Closes the previous group with its total length before the new heading.
                    table.InsertText(tableRow, 0, $"{GetText("*.R.RecordLength")} {totalLength}");
                    table.MergeCells(tableRow, 0, 4);
                    tableRow++;
                }

                // print record row type row
                totalLength = 0;
                lastRecordType = (string)drv["RECORDTYPE"];
                table.InsertText(tableRow, 0, string.Empty);
                // The heading shows the record type code and its looked-up text, or an empty
                // string when no text exists.
                table.InsertText(tableRow, 0, $"{lastRecordType} - {GetText("P.R." + lastRecordType, string.Empty)}");
                table.MergeCells(tableRow, 0, 4);
                tableRow++;

                // print indicator row
                fieldIndex = 1;
                startPos = 1;
                table.InsertText(tableRow, 0, fieldIndex);
                table.InsertText(tableRow, 1, "1");
                table.InsertText(tableRow, 2, GetText("*.R.DBIndicator"));
                table.InsertText(tableRow, 3, startPos);
                table.InsertText(tableRow++, 4, startPos++);
                fieldIndex++;

                // print filler row
                table.InsertText(tableRow, 0, fieldIndex);
                table.InsertText(tableRow, 1, "1");
                table.InsertText(tableRow, 2, GetText("*.R.Filler"));
                table.InsertText(tableRow, 3, startPos);
                table.InsertText(tableRow++, 4, startPos++);
                fieldIndex++;

                totalLength += 2;
            }

            table.InsertText(tableRow, 0, fieldIndex);
            table.InsertText(tableRow, 1, drv.Row.GetParentRow("FieldToLayout")["FixedSize"]);
            table.InsertText(tableRow, 2, (string)drv.Row.GetParentRow("FieldToLayout")["DisplayCaption"]);
            table.InsertText(tableRow, 3, startPos);
            // The end position is start + size − 1: start 3 with size 8 ends at 10, the next field
            // starts at 11, and totalLength becomes 10.
            table.InsertText(tableRow, 4, startPos + Convert.ToInt32(drv.Row.GetParentRow("FieldToLayout")["FixedSize"]) - 1);
            startPos += Convert.ToInt32(drv.Row.GetParentRow("FieldToLayout")["FixedSize"]);

            totalLength += Convert.ToInt32(drv.Row.GetParentRow("FieldToLayout")["FixedSize"]);
            fieldIndex++;

            // On the last row the final group is closed and the whole table is written to the
            // report.
            if (RecordsPrinted == reportData.Tables["tbl_A_UserLayoutFields"].Rows.Count - 1)
            {
                if (!string.IsNullOrEmpty(lastRecordType))
                {
                    tableRow = table.RowCount;
                    table.InsertText(tableRow, 0, string.Empty);
                    table.InsertText(tableRow, 0, $"{GetText("*.R.RecordLength")} {totalLength}");
                    table.MergeCells(tableRow, 0, 4);
                }
                table.WriteToReport();
            }
            // Returns false only once the last layout row has been printed.
            return RecordsPrinted < reportData.Tables["tbl_A_UserLayoutFields"].Rows.Count - 1;
        }
    }
}
