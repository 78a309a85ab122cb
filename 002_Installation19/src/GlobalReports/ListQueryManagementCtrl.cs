/*
 * Builds a fixed-format report that lists saved database queries. For each query it shows the
 * title, marks for whether the query takes a parameter and whether it is predefined, and its
 * criteria rendered as readable lines. QueryData fills one DataTable from two sources, the school
 * database first and the application database second, optionally filtered by QuerySystem.
 * SetupEngine creates the report engine and a four-column table with its header rows. The base
 * class then calls PrintRecord once per record, with RecordsPrinted as the index into the table's
 * sorted view. Criteria are stored as XML and are turned into text by FormatQueryString.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace DradaVia.ED.Gov.Global.Reports
{
    public class ListQueryManagementCtrl : GlobalReportCtrlBase
    {
        /// <summary>
        /// When null or empty, queries from every module are listed; otherwise only queries whose
        /// Module equals this value are listed.
        /// </summary>
        public string QuerySystem { protected get; set; }
        private IFixedFormatReportTable table;
        /// <summary>
        /// Holds rows from both databases; the extra isPreDefined column tells the two sources
        /// apart.
        /// </summary>
        private DataTable reportData = new DataTable();

        #region GlobalReportCtrlBase Members
        /// <summary>
        /// Returns the number of rows loaded from both databases together; for example, 3 school
        /// queries plus 5 application queries gives 8.
        /// </summary>
        protected override int QueryData()
        {
            string sqlString = "SELECT [Title], [Module], [Parameterized], [Criteria] FROM tbl_A_DatabaseQuery";

            // The filter adds a single positional placeholder, so the parameter added below must
            // be added under the same condition.
            if (!String.IsNullOrEmpty(QuerySystem))
            {
                sqlString += "  WHERE [Module] = ?";
            }

            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sqlString;
                    if (!String.IsNullOrEmpty(QuerySystem))
                    {
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", this.QuerySystem));
                    }
                    // The flag column is added before loading so that every school database row
                    // takes the default false.
                    DataColumn col = new DataColumn("isPreDefined", typeof(bool));
                    col.DefaultValue = false;

                    reportData.Columns.Add(col);
                    reportData.Load(cmd.ExecuteReader());
                    // PrintRecord follows this Module then Title ordering, because it indexes
                    // DefaultView rather than Rows.
                    reportData.DefaultView.Sort = "Module, Title";
                }
            }

            using (IDbConnection conn = ApplicationObjects.ApplicationDatabase.CreateConnection())
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // The same SQL text and module filter run again, this time against the
                    // application database.
                    cmd.CommandText = sqlString;
                    if (!String.IsNullOrEmpty(QuerySystem))
                    {
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", this.QuerySystem));
                    }
                    // Changing the default before the second load makes the rows added by this
                    // load take true, while rows already present keep false.
                    reportData.Columns["isPreDefined"].DefaultValue = true;
                    reportData.Load(cmd.ExecuteReader(), LoadOption.OverwriteChanges);
                }
            }

            return reportData.Rows.Count;
        }

        /// <summary>
        /// Column 0 holds the query title, column 1 the criteria lines, and columns 2 and 3 the X
        /// marks for parameterized and predefined. Rows 0 and 1 carry the headings and row 2 a
        /// separator line, and all three rows are flagged as header rows.
        /// </summary>
        protected override bool SetupEngine()
        {
            IFixedFormatReportEngine xmlReportEngine = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
            xmlReportEngine.NewReport(1);
            xmlReportEngine.InitStandardHeader(System.Windows.Forms.Application.ProductName, this.ReportName, string.Empty, string.Empty, false);
            LoadReportText("GblListQueryManagement");
            this.Report = xmlReportEngine;
            table = xmlReportEngine.InsertTable(4);
            table.SetColumnStats(0, 4, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
            table.SetColumnStats(1, 70, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
            table.SetColumnStats(2, 10, PrintingEnum.Justification.Center, 0, PrintingEnum.WrappingMode.WordWrap);
            table.SetColumnStats(3, 12, PrintingEnum.Justification.Center, 0, PrintingEnum.WrappingMode.WordWrap);

            table.InsertText(0, 0, GetText("G.R.QueryTitle", ""));
            table.MergeCells(0, 0, 1);
            table.InsertText(1, 0, string.Empty);
            table.InsertText(1, 1, GetText("G.R.QueryCriteria", ""));
            table.InsertText(1, 2, GetText("G.R.Parameter", ""));
            table.InsertText(1, 3, GetText("G.R.PreDefined", ""));
            table.InsertSeparatorLine(2);
            table.SetRowHeader(0, true);
            table.SetRowHeader(1, true);
            table.SetRowHeader(2, true);

            return true;
        }

        /// <summary>
        /// Writes one query as a title row, then one row per criteria line in column 1, then a
        /// blank row. Returns true while records remain. With 8 records, the call where
        /// RecordsPrinted is 7 adds the total, writes the table and returns false.
        /// </summary>
        protected override bool PrintRecord()
        {
            DataRowView dataRow = reportData.DefaultView[RecordsPrinted];

            int rowNum = table.RowCount;
            table.InsertText(rowNum, 0, dataRow.Row["Title"].ToString());
            table.InsertText(rowNum, 1, string.Empty);
            // A null Parameterized value prints no mark, the same as false.
            table.InsertText(rowNum, 2, dataRow.Row["Parameterized"] != DBNull.Value && ((bool)dataRow.Row["Parameterized"]) ? "X" : string.Empty);
            table.InsertText(rowNum, 3, ((bool)dataRow.Row["isPreDefined"]) ? "X" : string.Empty);
            rowNum++;

            foreach (string criteria in FormatQueryString(dataRow.Row["Criteria"].ToString()))
            {
                table.InsertText(rowNum++, 1, criteria);
            }

            // skip a blank line
            table.InsertText(rowNum++, 0, string.Empty);

            // print total queries
            if (RecordsPrinted == (reportData.Rows.Count - 1))
            {
                rowNum = table.RowCount;
                table.InsertText(rowNum, 0, string.Empty);
                // The total is pushed right by 60 spaces and merged across the columns, so it is
                // not squeezed into the narrow first column.
                table.InsertText(rowNum, 0, string.Format("{0}{1}           {2}", new string(' ', 60), GetText("G.R.TotalQueries", ""), reportData.Rows.Count));
                table.MergeCells(rowNum, 0, 3);
                table.WriteToReport();
            }

            return RecordsPrinted < (reportData.Rows.Count - 1);
        }
        #endregion

        /// <summary>
        /// Turns one query's XML criteria into display lines. Each Statement becomes opening
        /// parentheses, the translated Field text, the Operator, the value and closing parentheses,
        /// and a Join attribute is appended to the line before it. For example, BeginParen 1,
        /// Operator =, Value 9 and EndParen 1 give '(&lt;field text&gt; = "9")'. Empty or non-XML
        /// criteria make LoadXml throw, and a Statement without a Field, Operator or Value child
        /// ends in a NullReferenceException.
        /// </summary>
        private List<string> FormatQueryString(string query)
        {
            List<string> lines = new List<string>();

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(query);

            XmlNodeList statements = doc.DocumentElement.SelectNodes("Statement");

            // Pieces cut from a long value are at most 91 characters; closing parentheses are
            // added afterwards.
            int maxColumnWidth = 91;
            int i = statements.Count - 1;
            foreach (XmlNode statement in statements)
            {
                XmlNode valueNode = statement.SelectSingleNode("Value");

                QueryStatement queryStatement = new QueryStatement();
                queryStatement.ID = (uint)lines.Count;
                // Missing or empty BeginParen and EndParen attributes count as zero, and FieldID
                // falls back to int.MaxValue when the ID attribute is absent.
                queryStatement.NumberOfBeginParen = string.IsNullOrEmpty(statement.Attributes["BeginParen"]?.Value) ? 0 : Convert.ToInt32(statement.Attributes["BeginParen"].Value);
                XmlNode fieldNode = statement.SelectSingleNode("Field");
                queryStatement.Field = fieldNode.InnerText;
                queryStatement.FieldID = string.IsNullOrEmpty(fieldNode.Attributes["ID"]?.Value) ? int.MaxValue : Convert.ToInt32(fieldNode.Attributes["ID"].Value);
                queryStatement.Operator = statement.SelectSingleNode("Operator").InnerText;
                queryStatement.Value = valueNode.InnerText;
                // These comparisons are case-sensitive, so only the exact text "true" sets a flag;
                // a missing attribute gives null, which compares unequal.
                queryStatement.IsValueField = string.Compare(valueNode.Attributes["Field"]?.Value, "true", false) == 0;
                queryStatement.IsValueParameter = string.Compare(valueNode.Attributes["Parameter"]?.Value, "true", false) == 0;
                queryStatement.IsValueKeyword = string.Compare(valueNode.Attributes["Keyword"]?.Value, "true", false) == 0;
                queryStatement.NumberOfEndParen = string.IsNullOrEmpty(statement.Attributes["EndParen"]?.Value) ? 0 : Convert.ToInt32(statement.Attributes["EndParen"].Value);

                // The join word goes at the end of the previous line with a trailing space. It is
                // dropped for the first statement, since no line exists yet.
                if (!string.IsNullOrEmpty(statement.Attributes["Join"]?.Value) && lines.Count > 0)
                {
                    lines[lines.Count - 1] = String.Format("{0} {1} ", lines[lines.Count - 1], statement.Attributes["Join"].Value.ToString());
                }

                string addedString = String.Empty;
                //add the left parentheses count.
                if (queryStatement.NumberOfBeginParen > 0)
                {
                    addedString += new string('(', queryStatement.NumberOfBeginParen);
                }
                // add the field
                if (!String.IsNullOrEmpty(queryStatement.Field))
                {
                    addedString += string.Format("{0} ", ApplicationObjects.DataDictionary.GetText(queryStatement.Field));
                }
                // add the operator
                if (!String.IsNullOrEmpty(queryStatement.Operator))
                {
                    addedString += string.Format("{0} ", queryStatement.Operator);
                }
                // add the value
                if (queryStatement.IsValueParameter)
                {
                    if (string.Compare(queryStatement.Operator, "LIKE", true) == 0)
                    {
                        addedString += "\"*[PARAMETER]*\"";
                    }
                    else
                    {
                        addedString += "\"[PARAMETER]\"";
                    }
                }
                else if (!String.IsNullOrEmpty(queryStatement.Value))
                {
                    string tempStr = string.Empty;
                    // NULL, in any letter case, is printed as stored and without quotes. Other
                    // values are quoted, and under LIKE they get an asterisk on each side.
                    if (string.Compare(queryStatement.Value, "NULL", true) == 0)
                    {
                        tempStr = string.Format("{0}", queryStatement.Value);
                    }
                    else if (string.Compare(queryStatement.Operator, "LIKE", true) == 0)
                    {
                        tempStr = string.Format("\"*{0}*\"", queryStatement.Value);
                    }
                    else
                    {
                        tempStr = string.Format("\"{0}\"", queryStatement.Value);
                    }
                    //limit the length of String to maxColumnWidth to avoid formatting error.
                    int tmpLenthgth = addedString.Length + tempStr.Length;
                    if (tmpLenthgth > maxColumnWidth)
                    {
                        lines.Add(addedString);
                        addedString = tempStr;
                        i++;
                    }
                    else
                    {
                        addedString += tempStr;
                    }
                    while (addedString.Length > maxColumnWidth)
                    {
                        string substr = addedString.Substring(0, maxColumnWidth);
                        lines.Add(substr); //add the 91 chars string first.
                        addedString = addedString.Substring(maxColumnWidth);
                        i++;
                    }
                }
                // add the right parentheses count.
                if (queryStatement.NumberOfEndParen > 0)
                {
                    addedString += new string(')', queryStatement.NumberOfEndParen);
                }
                // Each statement ends by adding one line, so a statement that needs no wrapping
                // yields exactly one line.
                lines.Add(addedString);
            }

            return lines;
        }
    }
}
