/*
 * Copies user-defined queries from a prior-year database into the current query store. Each old
 * query is kept as tab-separated criteria lines, and these are rebuilt as an XML Query document of
 * Statement elements. Field names are matched first against the current query fields, then against
 * the fixed prior-to-current map built by BuildFieldMap. PerformImport builds the map, converts
 * every prior-year query, skips titles that already exist and refuses any query whose XML carries
 * an invalid marker. All other queries are turned into QueryStatement arrays and saved. The
 * qryFields and fieldMap tables are loaded once and shared by the conversion helpers until Dispose
 * releases them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using DradaVia.ED.Gov.ApplicationProcessing.Imports;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    internal class PriorYearSettingQuery : PriorYearSettingBase, IDisposable
    {
        /// <summary>
        /// Created by PerformImport and used by the conversion helpers to read the current query
        /// fields and to save the rebuilt queries.
        /// </summary>
        PackagingQuery query;
        /// <summary>
        /// Current query fields, loaded on first need and sorted by TableFieldName so
        /// FindExistingField can search them.
        /// </summary>
        DataTable qryFields;
        /// <summary>
        /// Fallback lookup for prior-year fields whose names changed. It is keyed on PriorYearField
        /// and must be built before any criteria are converted.
        /// </summary>
        DataTable fieldMap;

        public PriorYearSettingQuery()
            : base()
        {
            // The group and setting carry the same text, so this import shows up as a single
            // setting.
            GroupName = string.Format(ApplicationObjects.DataDictionary.GetText("*.L.QuerySettingGroup"), PackagingModule.Instance.Name);
            SettingName = GroupName;
        }

        public override int GetCount(IDatabase db)
        {
            int count = 0;

            using (IDbConnection conn = db.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // Uses the same filter as LoadPriorYear, so this count equals the number of
                    // rows PerformImport walks and the number of progress reports it sends.
                    cmd.CommandText = "SELECT COUNT(*) from tbl_A_DatabaseQuery where PredefinedQuery = false and SYSTEM = 'P'";

                    object obj = cmd.ExecuteScalar();
                    if (obj != null && !Convert.IsDBNull(obj))
                    {
                        // The direct unboxing cast only succeeds if the provider returns the count
                        // as an Int32.
                        count = (int)obj;
                    }
                }
            }

            return count;
        }

        public override bool PerformImport(IDatabase db, IPriorYearSettingsImportReport report, Progress<ProgressEventArgs> progress)
        {
            query = new PackagingQuery();

            // The field map must exist before LoadPriorYear, because converting each row's
            // criteria looks up renamed fields in it.
            BuildFieldMap();
            DataTable oldData = LoadPriorYear(db);
            DataTable data = query.ListAvailableQueries(true);
            // Keys the current queries by Title so that each prior-year title can be tested with
            // Rows.Find.
            data.PrimaryKey = new DataColumn[1] { data.Columns["Title"] };

            foreach (DataRow dr in oldData.Rows)
            {
                if (data.Rows.Find(dr["Title"]) == null)
                {
                    XmlDocument doc = new XmlDocument();

                    doc.LoadXml((string)dr["Criteria"]);
                    // A single flagged field, value or date in the converted XML rejects the whole
                    // query rather than saving it with a gap.
                    if (doc.SelectNodes("Query/Statement/Field[@InvalidField='1']").Count > 0 || doc.SelectNodes("Query/Statement/Value[@InvalidValue='1']").Count > 0 || doc.SelectNodes("Query/Statement/Value[@InvalidDate='1']").Count > 0)
                    {
                        report.PrintError(this, (string)dr["Title"], "*.M.INVALID_FIELD", true);
                    }
                    else
                    {
                        // Only queries whose title does not exist yet and whose XML has no invalid
                        // marker reach this save.
                        if (query.SaveQuery(string.Empty, (string)dr["Title"], GetQueryStatement(doc)))
                        {
                            report.PrintAdded(this, (string)dr["Title"]);
                        }
                        else
                        {
                            report.PrintError(this, (string)dr["Title"], "*.M.GeneralError", true);
                        }
                    }
                }
                else
                {
                    report.PrintError(this, (string)dr["Title"], "*.L.RECORD_EXISTS", true);
                }

                ((IProgress<ProgressEventArgs>)progress).Report(new ProgressEventArgs());
            }

            // Failures are reported row by row through the report, so the method returns true
            // whatever happened to individual queries.
            return true;
        }

        public override void OtherSettingImportChanged(string groupname, string settingname, bool import)
        {
            if (import)
            {
                // Selecting any one of these four settings also switches this import on.
                // Deselecting them leaves Import unchanged.
                if (settingname.Equals(ApplicationObjects.DataDictionary.GetText("B.L.DOCUMENTRACKINGSETUP"), StringComparison.OrdinalIgnoreCase)
                    || settingname.Equals(ApplicationObjects.DataDictionary.GetText("P.L.FUNDMAINTENANCE"), StringComparison.OrdinalIgnoreCase)
                    || settingname.Equals(ApplicationObjects.DataDictionary.GetText("P.L.AWARDMETHODOLOGY"), StringComparison.OrdinalIgnoreCase)
                    || settingname.Equals(ApplicationObjects.DataDictionary.GetText("P.L.BUDGETS"), StringComparison.OrdinalIgnoreCase))
                {
                    Import = true;
                }
            }

            base.OtherSettingImportChanged(groupname, settingname, import);
        }

        public override List<Tuple<string, string>> GetDependecies()
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();

            // Asks the module with code "B" for its name. That name fills in the setup group this
            // import depends on.
            CoordinateEventArgs args = new CoordinateEventArgs() { Hint = "GetName", DestinationIdentifierCode = "B" };
            if (PackagingModule.Instance.OnRequestCoordination(ref args))
            {
                // A dependency is added only when the coordination request succeeds, so a failed
                // request returns an empty list.
                list.Add(new Tuple<string, string>(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SetupSettingGroup"), args.Data), ApplicationObjects.DataDictionary.GetText("*.L.GLOBALSETUPUSERDB")));
            }

            return list;
        }

        #region private functions

        /// <summary>
        /// Returns one row per prior-year query, holding Title, the raw ParseSQL text and a
        /// Criteria column with the XML built from it.
        /// </summary>
        private DataTable LoadPriorYear(IDatabase db)
        {
            DataTable data = new DataTable("PriorYear");

            using (IDbConnection conn = db.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT Title, ParseSQL from tbl_A_DatabaseQuery where PredefinedQuery = false and SYSTEM = 'P'";
                    data.Load(cmd.ExecuteReader());

                    data.Columns.Add(new DataColumn("Criteria", typeof(string)));

                    // Prior-year field definitions are loaded once and reused for every query row.
                    using (DataTable fields = LoadPriorQueryFields(db))
                    {
                        foreach (DataRow dr in data.Rows)
                        {
                            dr["Criteria"] = ConvertOldQueryCriteria((string)dr["ParseSQL"], fields);
                        }
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Each line is parsed as optional '(' characters, a field, a tab, an operator, a tab, a
        /// value, optional ')' characters and an optional trailing " OR" or " AND". For example,
        /// "((tbl_P_Student.UNMET\t&gt;\t500) AND" gives BeginParen 2, field tbl_P_Student.UNMET,
        /// operator "&gt;", value "500" and EndParen 1. Its AND becomes the Join of the next
        /// Statement. Lines with no field, operator or value write nothing.
        /// </summary>
        private string ConvertOldQueryCriteria(string criteria, DataTable priorFields)
        {
            string result = string.Empty;

            string[] lines = criteria.ToString().Split(new char[] { '\n' });

            int last;
            using (MemoryStream memStream = new MemoryStream())
            {
                XmlWriterSettings xmlSettings = new XmlWriterSettings();
                xmlSettings.CheckCharacters = true;
                xmlSettings.ConformanceLevel = ConformanceLevel.Fragment;
                xmlSettings.NamespaceHandling = NamespaceHandling.Default;
                xmlSettings.NewLineHandling = NewLineHandling.Replace;
                xmlSettings.OmitXmlDeclaration = true;

                // Fragment conformance with no declaration means the result is only the Query
                // element text.
                XmlWriter writer = XmlWriter.Create(memStream, xmlSettings);
                writer.WriteStartElement("Query");

                // join holds the OR/AND found at the end of the previous line. operand is not
                // cleared between lines, so a line without a trailing OR/AND keeps the last one
                // seen.
                string join = string.Empty;
                string operand = string.Empty;
                bool valueIsField = false;
                bool valueIsKeyword = false;

                // The pattern is not anchored. Any value that contains a letter-led part, a dot
                // and another letter-led part counts as a field reference.
                Regex regExField = new Regex(@"(?i)(?<Table>[a-z].+)\.(?<Field>[a-z].+)");

                foreach (string line in lines)
                {
                    valueIsField = false;
                    valueIsKeyword = false;

                    char[] chars = line.ToCharArray();
                    int pos = 0;

                    StringBuilder beginParen = new StringBuilder();
                    for (; pos < chars.Length && chars[pos] == '('; pos++)
                    {
                        beginParen.Append(chars[pos]);
                    }

                    StringBuilder oldField = new StringBuilder();
                    string newField = string.Empty;
                    // Single quotes in the field are doubled as they are read. Lookups undo the
                    // doubling, but the doubled text is kept when the field has no prior-year
                    // match.
                    for (; pos < chars.Length && chars[pos] != '\t'; pos++)
                    {
                        oldField.Append(chars[pos]);
                        if (chars[pos] == '\'')
                        {
                            oldField.Append(chars[pos]);
                        }
                    }
                    // Needs the view sorted by "System, FieldName" (set in LoadPriorQueryFields
                    // and restored after value-field lookups). pos2 keeps this row index for the
                    // checks and value conversion below.
                    int pos2 = priorFields.DefaultView.Find(new object[] { PackagingModule.Instance.IdentityCode, oldField.ToString().Replace("''", "'") });
                    if (pos2 > -1)
                    {
                        // The matched row's Table column, not the raw field text, is then looked
                        // up among the current fields.
                        newField = priorFields.DefaultView[pos2]["Table"].ToString();
                    }
                    else
                    {
                        newField = oldField.ToString();
                    }   

                    if (pos < chars.Length && chars[pos] == '\t')
                    {
                        pos++;
                    }

                    StringBuilder compareOp = new StringBuilder();
                    for (; pos < chars.Length && chars[pos] != '\t'; pos++)
                    {
                        compareOp.Append(chars[pos]);
                    }

                    if (pos < chars.Length && chars[pos] == '\t')
                    {
                        pos++;
                    }

                    // Strips a trailing OR/AND before counting closing parentheses. For "x) OR"
                    // the last index moves back three places to the ')', and for "x) AND" it moves
                    // back four.
                    last = chars.Length - 1;
                    StringBuilder endParen = new StringBuilder();
                    if (chars.Length > 3 && chars[last] == 'R' && chars[last - 1] == 'O')
                    {
                        operand = "OR";
                        last = last - 3;
                    }
                    else if (chars.Length > 4 && chars[last] == 'D' && chars[last - 1] == 'N' && chars[last - 2] == 'A')
                    {
                        operand = "AND";
                        last = last - 4;
                    }

                    while (last > -1 && chars[last] == ' ')
                    {
                        last--;
                    }

                    // Stops at pos so that parentheses are never taken from the field or operator
                    // part of the line.
                    for (; last >= pos && chars[last] == ')'; last--)
                    {
                        endParen.Append(chars[last]);
                    }

                    StringBuilder value = new StringBuilder();
                    for (; pos <= last; pos++)
                    {
                        value.Append(chars[pos]);
                    }

                    if (value.ToString().Contains("[PARAMETER]"))
                    {
                        value.Clear();
                        // A prior-year parameter marker becomes a lone "?", which is written later
                        // as a Parameter value.
                        value.Append("?");
                    }
                    else if (value.ToString().Contains("(Format(Date(), 'yyyymmdd'"))
                    {
                        valueIsKeyword = true;
                        // The expression's own closing parentheses were counted as grouping
                        // parentheses by the loop above. Two are removed so that EndParen counts
                        // only the grouping.
                        endParen.Length -= 2;
                    }
                    else if (regExField.IsMatch(value.ToString()))
                    {
                        regExField.Match(value.ToString());
                        valueIsField = true;
                    }

                    // Comparisons with NULL are rewritten: "=" becomes "IS" by replacing the first
                    // character and appending 'S'. "<>" becomes "IS NOT" by overwriting both
                    // characters and appending " NOT".
                    if (compareOp.ToString() == "=" && string.Compare(value.ToString(), "NULL", true) == 0)
                    {
                        compareOp[0] = 'I';
                        compareOp.Append('S');
                    }
                    else if (compareOp.ToString() == "<>" && string.Compare(value.ToString(), "NULL", true) == 0)
                    {
                        compareOp[0] = 'I';
                        compareOp[1] = 'S';
                        compareOp.Append(" NOT");
                    }

                    if (oldField.Length != 0 || compareOp.Length != 0 || value.Length != 0)
                    {
                        writer.WriteStartElement("Statement");

                        if (beginParen.Length > 0)
                        {
                            // Parentheses are stored as counts, so "((" is written as
                            // BeginParen="2".
                            writer.WriteAttributeString("BeginParen", beginParen.Length.ToString());
                        }

                        if (!string.IsNullOrEmpty(join))
                        {
                            writer.WriteAttributeString("Join", join);
                        }

                        if (endParen.Length > 0)
                        {
                            writer.WriteAttributeString("EndParen", endParen.Length.ToString());
                        }

                        // Loaded here, on the first statement written, because FindExistingField
                        // needs qryFields and is first called just below.
                        if (qryFields == null)
                        {
                            qryFields = query.GetQueryFields();
                            qryFields.DefaultView.Sort = "TableFieldName";
                        }

                        writer.WriteStartElement("Field");
                        DataRow row = FindExistingField(newField);
                        // The field is marked invalid when it has no current row or no prior-year
                        // definition. It is also invalid when the current FieldSize is smaller
                        // than the prior Length, or when IsCompatibleType rejects the pair.
                        if (row == null || pos2 == -1 ||  Convert.ToInt16(row["FieldSize"]) < Convert.ToInt16(priorFields.DefaultView[pos2]["Length"])|| !IsCompatibleType((string)priorFields.DefaultView[pos2]["DataType"], Convert.ToInt16(priorFields.DefaultView[pos2]["Length"]),  (string)row["PrimitiveType"]))
                        {
                            writer.WriteAttributeString("InvalidField", "1");
                        }
                        else
                        {
                            writer.WriteAttributeString("ID", row["QryFieldID"].ToString());
                            // The element text takes the form module.F.id. The map row with ID
                            // UNMET and module P, for example, gives "P.F.UNMET".
                            writer.WriteString(string.Format("{0}.F.{1}", row["ModuleOfField"], row["ID"]));
                        }
                        writer.WriteEndElement();

                        writer.WriteElementString("Operator", compareOp.ToString());

                        writer.WriteStartElement("Value");
                        if (value.Length == 1 && value[0] == '?')
                        {
                            writer.WriteAttributeString("Parameter", "true");
                        }
                        else if (valueIsField)
                        {
                            // Field-valued comparisons look up the prior-year definition by its
                            // Table column, which needs this temporary sort. pos2 is overwritten
                            // with that lookup's result.
                            priorFields.DefaultView.Sort = "Table";
                            pos2 = priorFields.DefaultView.Find(new object[] { value.ToString().ToString().Replace("''", "'") });
                            row = FindExistingField(value.ToString());
                            if (row == null || pos2 == -1 || Convert.ToInt16(row["FieldSize"]) < Convert.ToInt16(priorFields.DefaultView[pos2]["Length"]) || !IsCompatibleType((string)priorFields.DefaultView[pos2]["DataType"], Convert.ToInt16(priorFields.DefaultView[pos2]["Length"]), (string)row["PrimitiveType"]))
                            {
                                writer.WriteAttributeString("InvalidValue", "1");
                            }
                            else
                            {
                                writer.WriteAttributeString("Field", "true");
                                writer.WriteString((string)row["TableFieldName"]);
                            }
                            // Restores the two-key sort, because the next line's field lookup
                            // calls Find with System and FieldName.
                            priorFields.DefaultView.Sort = "System, FieldName";
                        }
                        else if (valueIsKeyword)
                        {
                            writer.WriteAttributeString("Keyword", "true");
                            writer.WriteString("@Today");
                        }
                        else if (pos2 != -1 && priorFields.DefaultView[pos2]["DataType"].ToString().InIgnoreCase("L", "S"))
                        {
                            writer.WriteAttributeString("InvalidDate", "1");
                        }
                        else if (pos2 == -1)
                        {
                            writer.WriteAttributeString("InvalidValue", "1");
                        }
                        else if (row != null)
                        {
                            // row is still the current-field row found for this statement's field,
                            // so the value is converted to that field's primitive type.
                            writer.WriteString(ConvertValue(value.ToString(), priorFields.DefaultView[pos2]["DataType"].ToString() , (short)priorFields.DefaultView[pos2]["Length"], (string)row["PrimitiveType"]));
                        }
                        writer.WriteEndElement();
                        valueIsField = false;
                        writer.WriteEndElement();
                    }

                    // Takes effect on the next written Statement. GetQueryStatement later moves it
                    // back onto the statement before it.
                    join = operand;

                }
                writer.WriteEndElement();
                // The writer must be flushed before the stream is rewound and read, or buffered
                // XML would be lost.
                writer.Flush();
                memStream.Flush();

                memStream.Position = 0;
                using (StreamReader sr = new StreamReader(memStream))
                {
                    result = sr.ReadToEnd();
                }
            }

            return result;
        }

        /// <summary>
        /// Strips surrounding double quotes, then reshapes old encodings: S to DateTime reads
        /// yyyymm as the first of that month, and L to DateTime reads yyyymmdd. T to DateTime with
        /// length 6 reads hhmmss on today's date. T to Boolean is true only for an exact "Y", and N
        /// to Boolean is true only for "true" in any case. Dates are written in the current
        /// culture's format, and any other pair comes back unchanged apart from the quote
        /// stripping.
        /// </summary>
        private string ConvertValue(string value, string datatype, int len, string primitivetype)
        {
            value = value.Trim(new char[1] { '"' });

            string result = value;

            if (string.Equals(datatype, "S", StringComparison.OrdinalIgnoreCase) && string.Equals(primitivetype, "System.DateTime", StringComparison.OrdinalIgnoreCase))
            {
                DateTime bldDate = new DateTime(Convert.ToInt32(value.Substring(0, 4)), Convert.ToInt32(value.Substring(4, 2)), 1);
                result = bldDate.ToString();
            }
            else if (string.Equals(datatype, "L", StringComparison.OrdinalIgnoreCase) && string.Equals(primitivetype, "System.DateTime", StringComparison.OrdinalIgnoreCase))
            {
                DateTime bldDate = new DateTime(Convert.ToInt32(value.Substring(0, 4)), Convert.ToInt32(value.Substring(4, 2)), Convert.ToInt32(value.Substring(6, 2)));
                result = bldDate.ToString();
            }
            else if (string.Equals(datatype, "T", StringComparison.OrdinalIgnoreCase) && string.Equals(primitivetype, "System.DateTime", StringComparison.OrdinalIgnoreCase) && len == 6)
            {
                DateTime bldDate = DateTime.Now;
                bldDate = new DateTime(bldDate.Year, bldDate.Month, bldDate.Day, Convert.ToInt32(value.Substring(0,2)), Convert.ToInt32(value.Substring(2, 2)), Convert.ToInt32(value.Substring(4, 2)));
                result = bldDate.ToString();
            }
            else if (string.Equals(datatype, "T", StringComparison.OrdinalIgnoreCase) && string.Equals(primitivetype, "System.Boolean", StringComparison.OrdinalIgnoreCase))
            {
                result = string.Equals(value, "Y").ToString();
            }
            else if (string.Equals(datatype, "N", StringComparison.OrdinalIgnoreCase) && string.Equals(primitivetype, "System.Boolean", StringComparison.OrdinalIgnoreCase))
            {
                result = string.Equals(value, "true", StringComparison.OrdinalIgnoreCase).ToString();
            }

            return result;
        }

        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, T accepts String or Boolean at any length, Int16
        /// only at length 1 and DateTime only at length 6. N accepts Int16 or Int32 at any length
        /// and Boolean only at length 1. L and S accept only DateTime, and any other old type code
        /// is incompatible.
        /// </summary>
        private bool IsCompatibleType(string oldtype, int len, string primitivetype)
        {   
            bool result = false;
            if (string.Equals(oldtype, "T", StringComparison.OrdinalIgnoreCase))
            {              
                result = (string.Equals(primitivetype, "System.String", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(primitivetype, "System.Boolean", StringComparison.OrdinalIgnoreCase) || 
                    string.Equals(primitivetype, "System.Int16", StringComparison.OrdinalIgnoreCase) && len == 1 ||
                    string.Equals(primitivetype, "System.DateTime", StringComparison.OrdinalIgnoreCase) && len == 6);
            }
            else if (string.Equals(oldtype, "N", StringComparison.OrdinalIgnoreCase))
            {
                result = (string.Equals(primitivetype, "System.Int16", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(primitivetype, "System.Int32", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(primitivetype, "System.Boolean", StringComparison.OrdinalIgnoreCase) && len == 1); 
            }
            else if (string.Equals(oldtype, "L", StringComparison.OrdinalIgnoreCase) || string.Equals(oldtype, "S", StringComparison.OrdinalIgnoreCase))
            {
                result = (string.Equals(primitivetype, "System.DateTime", StringComparison.OrdinalIgnoreCase));
            }
            return result;
        }
        /// <summary>
        /// Tries the current query fields first and falls back to the renamed-field map keyed by
        /// the prior-year name. Returns null when neither has the name. qryFields must already be
        /// loaded and sorted by TableFieldName.
        /// </summary>
        private DataRow FindExistingField(string field)
        {
            DataRow row = null;

            int pos = -1;

            if (field.StartsWith("tbl_A_UserDatabase.", StringComparison.OrdinalIgnoreCase))
            {
                string[] usr = field.Split(new char[1] { '.' });
                // User-database columns are listed with their column part in brackets, so
                // "tbl_A_UserDatabase.X" is searched as "tbl_A_UserDatabase.[X]". Only the first
                // two dot-separated parts are used.
                pos = qryFields.DefaultView.Find(string.Format("{0}.[{1}]", usr[0], usr[1]));
            }
            else
            {
                pos = qryFields.DefaultView.Find(field);
            }

            if (pos == -1)
            {
                row = fieldMap.Rows.Find(field);
            }
            else
            {
                row = qryFields.DefaultView[pos].Row;
            }

            return row;
        }

        private DataTable LoadPriorQueryFields(IDatabase database)
        {
            DataTable table = null;

            using (IDbConnection cn = database.CreateConnection())
            {
                cn.Open();
                using (IDbCommand command = cn.CreateCommand())
                {
                    command.CommandText = "select [System], Fieldname, [Table], [Length], [DataType] from Tbl_A_QueryFields where [System] = 'P'";
                    command.CreateParameter();
                    table = new DataTable();
                    table.Load(command.ExecuteReader());
                    // This two-key sort is what the System-plus-FieldName Find in
                    // ConvertOldQueryCriteria relies on.
                    table.DefaultView.Sort = "System, FieldName";
                }
            }

            return table;
        }
        
        /// <summary>
        /// Turns each Statement element into a QueryStatement with IDs numbered from 0 in document
        /// order. A missing paren count becomes 0, and a Field with no ID attribute gets
        /// int.MaxValue.
        /// </summary>
        private QueryStatement[] GetQueryStatement(XmlDocument doc)
        {
            List<QueryStatement> statements = new List<QueryStatement>();
            
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("Statement"))
            {
                XmlNode values = node.SelectSingleNode("Value");
                var statement = new QueryStatement();

                statement.ID = (uint)statements.Count;
                statement.NumberOfBeginParen = string.IsNullOrEmpty(node.Attributes["BeginParen"]?.Value) ?
                    0 : Convert.ToInt32(node.Attributes["BeginParen"].Value);
                XmlNode node2 = node.SelectSingleNode("Field");
                statement.Field = node2.InnerText;
                statement.FieldID = string.IsNullOrEmpty(node2.Attributes["ID"]?.Value) ? 
                    int.MaxValue : Convert.ToInt32(node2.Attributes["ID"].Value);
                statement.Operator = node.SelectSingleNode("Operator").InnerText;
                statement.Value = values.InnerText;
                // The match on "true" is case-sensitive, and a missing attribute gives null, which
                // never equals "true", so the flag stays false.
                statement.IsValueField = string.Compare(values.Attributes["Field"]?.Value, "true", false) == 0;
                statement.IsValueParameter = string.Compare(values.Attributes["Parameter"]?.Value, "true", false) == 0;
                statement.IsValueKeyword = string.Compare(values.Attributes["Keyword"]?.Value, "true", false) == 0;
                statement.NumberOfEndParen = string.IsNullOrEmpty(node.Attributes["EndParen"]?.Value) ?
                    0 : Convert.ToInt32(node.Attributes["EndParen"].Value);
                // The XML stores a join on the statement that follows it. Here it is moved onto
                // the previous statement's StatementJoin, and a join on the first statement is
                // dropped.
                if (!string.IsNullOrEmpty(node.Attributes["Join"]?.Value) && statements.Count > 0 )
                {
                    statements[statements.Count - 1].StatementJoin = node.Attributes["Join"].Value;
                }
                statements.Add(statement);
            }

            return statements.ToArray();
        }

        /// <summary>
        /// Hand-written rows for prior-year fields that cannot be found by name among the current
        /// query fields. Each row has the same columns FindExistingField reads from qryFields, plus
        /// PriorYearField holding the old table.field name.
        /// </summary>
        private void BuildFieldMap()
        {
            fieldMap = new DataTable();
            fieldMap.Columns.Add("QryFieldID", typeof(int));
            fieldMap.Columns.Add("ID", typeof(string));
            fieldMap.Columns.Add("ModuleOfField", typeof(string));
            fieldMap.Columns.Add("TableFieldName", typeof(string));
            fieldMap.Columns.Add("FieldSize", typeof(Int16));
            fieldMap.Columns.Add("PrimitiveType", typeof(string));
            fieldMap.Columns.Add("PriorYearField", typeof(string));

            fieldMap.Rows.Add(new object[7]
            {
                899,
                "ACTIVETRANS",
                "B",
                "tbl_A_Demographic.ACTIVETRANS",
                (short) 2,
                "System.String",
                "tbl_A_Demographic.ACTIVETRAN"
            });
            fieldMap.Rows.Add(new object[7]
            {
                1047,
                "ADDDATETIME_DTPART",
                "B",
                "tbl_A_Demographic.ADDDATETIME",
                (short) 8,
                "System.DateTime",
                "tbl_A_Demographic.ADDDATE"
            });
            fieldMap.Rows.Add(new object[7]
            {
                903,
                "PADDRCHGDATE",
                "B",
                "tbl_A_Demographic.PADDRCHGDATE",
                (short) 8,
                "System.DateTime",
                "tbl_A_Demographic.ADDRCHGDATE"
            });
            // Two rows share the current name ADDDATETIME: one for the date part and one for the
            // time part, with size 6, which IsCompatibleType accepts as a DateTime only at length
            // 6. The same pattern appears for UPDDATETIME.
            fieldMap.Rows.Add(new object[7]
            {
                1048,
                "ADDDATETIME_TMPART",
                "B",
                "tbl_A_Demographic.ADDDATETIME",
                (short) 6,
                "System.DateTime",
                "tbl_A_Demographic.ADDTIME"
            });
            fieldMap.Rows.Add(new object[7]
            {
                924,
                "COUNSCOMPDATE",
                "B",
                "tbl_A_Demographic.COUNSCOMPDATE",
                (short) 8,
                "System.DateTime",
                "tbl_A_Demographic.COUNSCOMP"
            });
            fieldMap.Rows.Add(new object[7]
            {
                954,
                "INTERVIEWDATE",
                "B",
                "tbl_A_Demographic.INTERVIEWDATE",
                (short) 8,
                "System.DateTime",
                "tbl_A_Demographic.INTERVIEW"
            });
            fieldMap.Rows.Add(new object[7]
            {
                962,
                "LASTMAILDATE",
                "B",
                "tbl_A_Demographic.LASTMAILDATE",
                (short) 8,
                "System.DateTime",
                "tbl_A_Demographic.LASTMAIL"
            });
            fieldMap.Rows.Add(new object[7]
            {
                1042,
                "DEPENDENCYSTATUS",
                "B",
                "tbl_A_Demographic.DEPENDENCYSTATUS",
                (short) 1,
                "System.String",
                "tbl_A_Demographic.MODEL"
            });
            fieldMap.Rows.Add(new object[7]
            {
                998,
                "PREVTRANS",
                "B",
                "tbl_A_Demographic.PREVTRANS",
                (short) 2,
                "System.String",
                "tbl_A_Demographic.PREVTRAN"
            });
            fieldMap.Rows.Add(new object[7]
            {
                1010,
                "STATELEGALDATE",
                "B",
                "tbl_A_Demographic.STATELEGALDATE",
                (short) 6,
                "System.DateTime",
                "tbl_A_Demographic.STATEDATE"
            });
            fieldMap.Rows.Add(new object[7]
            {
                1015,
                "TEACHENTRANCEDATE",
                "B",
                "tbl_A_Demographic.TEACHENTRANCEDATE",
                (short) 8,
                "System.DateTime",
                "tbl_A_Demographic.TEACHENTRANCE"
            });
            fieldMap.Rows.Add(new object[7]
            {
                1045,
                "TEACHEXITDATE",
                "B",
                "tbl_A_Demographic.TEACHEXITDATE",
                (short) 8,
                "System.DateTime",
                "tbl_A_Demographic.TEACHEXIT"
            });
            fieldMap.Rows.Add(new object[7]
            {
                1049,
                "UPDDATETIME_DTPART",
                "B",
                "tbl_A_Demographic.UPDDATETIME",
                (short) 8,
                "System.DateTime",
                "tbl_A_Demographic.UPDDATE"
            });
            fieldMap.Rows.Add(new object[7]
            {
                1050,
                "UPDDATETIME_TMPART",
                "B",
                "tbl_A_Demographic.UPDDATETIME",
                (short) 6,
                "System.DateTime",
                "tbl_A_Demographic.UPDTIME"
            });
            fieldMap.Rows.Add(new object[7]
            {
                1051,
                "ADDDATETIME",
                "P",
                "tbl_P_Student.ADDDATETIME",
                (short) 8,
                "System.DateTime",
                "tbl_P_Student.ADDDATE"
            });
            fieldMap.Rows.Add(new object[7]
            {
                1046,
                "DEFAULTSTATUS",
                "P",
                "tbl_P_Student.DEFAULTSTATUS",
                (short) 1,
                "System.String",
                "tbl_P_Student.DEFAULT"
            });
            fieldMap.Rows.Add(new object[7]
            {
                952,
                "HOUSE",
                "P",
                "tbl_P_Student.HOUSEPLAN",
                (short) 1,
                "System.Int16",
                "tbl_P_Student.HOUSE"
            });
            fieldMap.Rows.Add(new object[7]
            {
                956,
                "INTWORKSTUDY",
                "P",
                "tbl_P_Student.INTWORKSTUDY",
                (short) 1,
                "System.Boolean",
                "tbl_P_Student.INTWORK"
            });
            fieldMap.Rows.Add(new object[7]
            {
                973,
                "METHODCODE",
                "P",
                "tbl_P_Student.METHODCODE",
                (short) 4,
                "System.String",
                "tbl_P_Student.METHCODE"
            });
            fieldMap.Rows.Add(new object[7]
            {
                1022,
                "UNMET",
                "P",
                "tbl_P_Student.UNMETAMOUNT",
                (short) 6,
                "System.Int32",
                "tbl_P_Student.UNMET"
            });

            // The key is set after all rows are added, so each PriorYearField value must be unique
            // or setting it throws.
            fieldMap.PrimaryKey = new DataColumn[] { fieldMap.Columns["PriorYearField"] };
        }

        #endregion

        #region IDisposable

        private bool disposedValue = false;

        /// <summary>
        /// Releases the cached tables once. Later calls do nothing because disposedValue stays set.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (qryFields != null)
                    {
                        qryFields.Dispose();
                        qryFields = null;
                    }

                    if (fieldMap != null)
                    {
                        fieldMap.Dispose();
                        fieldMap = null;
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }


        #endregion
    }
}
