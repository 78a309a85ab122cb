/*
 * Saves, lists, loads and turns into SQL the stored queries of one module, whose criteria are kept
 * as XML text in Tbl_A_DatabaseQuery in both the application database and the school database.
 * SaveQuery writes a Query element with one Statement child per QueryStatement. LoadQuery reads
 * that text back into CurrentQuery, sets IsQueryLoaded and fills the FieldDetails cache through
 * LoadFieldData and LoadSingleFieldData. GetQueryStatement, SetQueryParameter, TablesInQuery,
 * HandleParameterStatements and BuildCriteria read or edit CurrentQuery, and return empty or false
 * results until a query has been loaded. The listing and loading methods query both databases as
 * two parallel tasks and combine their results, while derived classes supply the joins, result
 * columns, RunQuery and Merge for each record type.
 */
using System;
using System.Text.RegularExpressions;
using System.Data;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;
using System.Dynamic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Keeps per-instance state: the parsed query in CurrentQuery, its title, the Module value that
    /// filters saved queries in SaveQuery, FindQuery and LoadFromDB, and the FieldDetails cache
    /// keyed by query field id.
    /// </summary>
    public abstract class QueryBase
    {
        /// <summary>
        /// Requires the whole string to be Module.ElementType.ID with an optional (A) or (D)
        /// suffix, ignoring case. For example "B.F.Name(D)" gives Module B, ElementType F, ID Name
        /// and Index D, and an ID longer than 50 word characters fails.
        /// </summary>
        protected readonly Regex Decoder = new Regex(@"^(?<Module>[*BAPDLHT])\.(?<ElementType>[FLM])\.(?<ID>\w{1,50})(?:\((?<Index>[AD])\))?$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        protected readonly Regex KeywordDecoder = new Regex(@"(?i)\s*@Today\s*(?:(?<operator>.)\s*(?<Count>\d+)\s*(?<Units>\w+)\s*)?", RegexOptions.Singleline);

        /// <summary>
        /// LoadRecordTypeFromDataDictionary keeps only list items whose stored text parses to one
        /// of these member names, so renaming a member drops the matching list entries.
        /// </summary>
        public enum RecordType
        {
            Demographic,
            Primary,
            Secondary,
            Tertiary,
            All,
            Baseline,
            Full,
            Student,
            Students,
            StudentType,
            StudentRecord,
            StudentInformation,
            StudentPackaging,
            Award,
            A,
            DistinctNonSensitive
        }

        /// <summary>
        /// Set by LoadQuery to the title it found, before the XML is parsed.
        /// </summary>
        public string LoadedQueryTitle { get; protected set; } = string.Empty;
        /// <summary>
        /// Bound as the [Module] parameter when saved queries are inserted, updated, found and
        /// listed.
        /// </summary>
        public string Module { get; protected set; } = string.Empty;

        public abstract DataTable RunQuery(RecordType typesofrecords, bool keyonly, bool throwError = false);
        public abstract DataTable RunQuery(string title, RecordType typesofrecords, bool keyonly);

        public abstract DataTable Merge(DataTable queryresults, DataTable browsedata);
        public abstract bool VerifyMergeTable(DataTable tbl, RecordType typesofrecords);
        public abstract DataTable GetSupportedRecordTypes();
        protected abstract string BuildQueryJoin(RecordType typeofrecords);

        protected abstract string BuildResultFrom(RecordType typeofrecords, bool keyonly);

        /// <summary>
        /// Runs with keyonly false and throwError left at its default.
        /// </summary>
        public virtual DataTable RunQuery(RecordType typesofrecords)
        {
            return RunQuery(typesofrecords, false);
        }

        /// <summary>
        /// Runs the titled query over all record types with keyonly true.
        /// </summary>
        public virtual DataTable RunQuery(string title)
        {
            return RunQuery(title, RecordType.All, true);
        }

        public virtual bool VerifyMergeTable(DataTable tbl)
        {
            return VerifyMergeTable(tbl, RecordType.All);
        }

        /// <summary>
        /// Within this class it is set only in LoadQuery, right after LoadXml returns.
        /// </summary>
        public virtual bool IsQueryLoaded { get; protected set; }

        public virtual int NumberOfStatements
        {
            get
            {
                int n = 0;

                if (IsQueryLoaded)
                {
                    // Counts only the direct Statement children of the Query root.
                    n = CurrentQuery.DocumentElement.SelectNodes("Statement").Count;
                }

                return n;
            }
        }

        /// <summary>
        /// Rows of field metadata keyed by QryFieldID, with DefaultView sorted on that column so
        /// DefaultView.Find takes a field id. It stays null until the first LoadSingleFieldData
        /// succeeds, and is reset to null if that first load fails.
        /// </summary>
        public DataTable FieldDetails { get; protected set; }
        protected XmlDocument CurrentQuery { get; set; }

        /// <summary>
        /// Serialises the statements to XML. When originaltitle is null or empty it inserts a new
        /// row; otherwise it updates the row matching originaltitle and Module and renames it to
        /// title. Returns true only when exactly one row is affected. Any exception is logged and
        /// yields false. Only the school database is written.
        /// </summary>
        public virtual bool SaveQuery(string originaltitle,string title, QueryStatement[] criteria)
        {
            bool result = false;
            // Stored in the Parameterized column so LoadFromDB can leave such queries out.
            bool hasParameterStatements = false;

            MemoryStream xml = new MemoryStream();
            // Fragment conformance and an omitted declaration keep the stored text to just the
            // Query element.
            XmlWriterSettings querysettings = new XmlWriterSettings() { CheckCharacters = true, ConformanceLevel = ConformanceLevel.Fragment, NamespaceHandling = NamespaceHandling.Default, NewLineHandling = NewLineHandling.Replace, OmitXmlDeclaration = true };
            XmlWriter xmlquery = XmlWriter.Create(xml, querysettings);

            xmlquery.WriteStartElement("Query");

            // A statement's StatementJoin links it to the next statement, but it is written as the
            // Join attribute of that next Statement. For joins AND, OR and empty on three
            // statements, Join="AND" lands on the second and Join="OR" on the third, and the last
            // statement's join is not stored. GetQueryStatement moves each join back.
            string currentjoin = string.Empty;
            string nextjoin = string.Empty;

            foreach (QueryStatement stat in criteria)
            {
                xmlquery.WriteStartElement("Statement");

                // The attribute is omitted for zero, and readers treat a missing BeginParen or
                // EndParen as zero.
                if (stat.NumberOfBeginParen > 0)
                {
                    xmlquery.WriteAttributeString("BeginParen", stat.NumberOfBeginParen.ToString());
                }

                if (!string.IsNullOrEmpty(currentjoin))
                {
                    xmlquery.WriteAttributeString("Join", currentjoin);
                }

                nextjoin = stat.StatementJoin;

                if (stat.NumberOfEndParen > 0)
                {
                    xmlquery.WriteAttributeString("EndParen", stat.NumberOfEndParen.ToString());
                }

                // The ID attribute holds the query field id that LoadFieldData and BuildCriteria
                // use for metadata lookups, and the text holds the field name.
                xmlquery.WriteStartElement("Field");
                xmlquery.WriteAttributeString("ID", stat.FieldID.ToString());
                xmlquery.WriteString(stat.Field);
                xmlquery.WriteEndElement();

                xmlquery.WriteElementString("Operator", stat.Operator);

                xmlquery.WriteStartElement("Value");
                // At most one flag is written: parameter beats keyword, which beats field
                // reference, so a statement marked as both parameter and keyword is stored only as
                // a parameter.
                if (stat.IsValueParameter)
                {
                    xmlquery.WriteAttributeString("Parameter", "true");
                    hasParameterStatements = true;
                }
                else if (stat.IsValueKeyword)
                {
                    xmlquery.WriteAttributeString("Keyword", "true");
                }
                else if (stat.IsValueField)
                {
                    xmlquery.WriteAttributeString("Field", "true");
                }

                xmlquery.WriteString(stat.Value);
                xmlquery.WriteEndElement();

                xmlquery.WriteEndElement();

                currentjoin = nextjoin;
                nextjoin = string.Empty;
            }

            xmlquery.WriteEndElement();
            xmlquery.Flush();
            xml.Flush();

            // Rewinds the stream so the StreamReader reads the XML from its start; without this
            // ReadToEnd would return nothing.
            xml.Position = 0;
            try
            {
                using (StreamReader jsonbuilder = new StreamReader(xml))
                {
                    using (IDbConnection aou = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        aou.Open();
                        using (IDbCommand insert = aou.CreateCommand())
                        {
                            if (string.IsNullOrEmpty(originaltitle))
                            {
                                // The ? placeholders are matched by position, so the Add calls
                                // must stay in the same order as the columns listed.
                                insert.CommandText = "INSERT INTO TBL_A_DATABASEQUERY ([Module], Title, Criteria, Parameterized) values (?, ?, ?, ?)";
                                insert.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Module", Module));
                                insert.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Title", title));
                                insert.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Criteria", jsonbuilder.ReadToEnd()));
                                insert.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Param", hasParameterStatements));
                            }
                            else
                            {
                                // The first three values fill the SET list, and OrigTitle then
                                // Module fill the WHERE clause, in that order.
                                insert.CommandText = "update TBL_A_DATABASEQUERY set Title = ?, Criteria = ?, Parameterized = ? where title = ? and [module] = ?";
                                insert.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Title", title));
                                insert.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Criteria", jsonbuilder.ReadToEnd()));
                                insert.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Param", hasParameterStatements));
                                insert.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("OrigTitle", originaltitle));
                                insert.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Module", Module));
                            }
                            // Zero rows, such as an originaltitle that no longer exists, or
                            // several matching rows both give false.
                            result = insert.ExecuteNonQuery() == 1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex, true);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Lists saved query titles for this Module from both databases, tagged with a Predefined
        /// column: true for application database rows and false for school database rows. The
        /// combined table is sorted by Title through its DefaultView.
        /// </summary>
        public virtual DataTable ListAvailableQueries(bool includeparameterqueries = true)
        {
            DataTable dt = null;

            Task<DataTable>[] query = new Task<DataTable>[2];
            query[0] = Task.Factory.StartNew<DataTable>(() =>
            {
                DataTable resultset = LoadFromDB(ApplicationObjects.ApplicationDatabase, includeparameterqueries);

                if (resultset != null)
                {
                    // Setting DefaultValue before adding the column fills every row already
                    // loaded, which tags the origin of each row before the merge.
                    DataColumn col = new DataColumn("Predefined", typeof(bool));
                    col.DefaultValue = true;
                    resultset.Columns.Add(col);
                }
                return resultset;
            });

            query[1] = Task.Factory.StartNew<DataTable>(() =>
            {
                DataTable resultset = LoadFromDB(ApplicationObjects.SchoolDatabase, includeparameterqueries);
                if (resultset != null)
                {
                    DataColumn col = new DataColumn("Predefined", typeof(bool));
                    col.DefaultValue = false;
                    resultset.Columns.Add(col);
                }

                return resultset;
            });

            Task.WaitAll(query);
            if (query[0].Exception == null && query[1].Exception == null)
            {
                // The school rows are merged into the application table, so query[0].Result
                // becomes the combined result.
                query[0].Result.Merge(query[1].Result, false);

                dt = query[0].Result;
                dt.DefaultView.Sort = "Title";
            }
            return dt;
        }

        /// <summary>
        /// Loads the same two lists as ListAvailableQueries, cuts them down to Title and
        /// Predefined, and shows them in a browse dialog. Returns the chosen title, or an empty
        /// string on cancel, no selection, a display error or a failed load.
        /// </summary>
        public virtual string SelectQuery(bool includeparameterqueries = true)
        {
            string title = string.Empty;
            Task<DataTable>[] query = new Task<DataTable>[2];
            query[0] = Task.Factory.StartNew<DataTable>(() =>
            {
                DataTable resultset = LoadFromDB(ApplicationObjects.ApplicationDatabase, includeparameterqueries);

                if (resultset != null)
                {
                    DataColumn col = new DataColumn("Predefined", typeof(bool));
                    col.DefaultValue = true;
                    resultset.Columns.Add(col);
                }
                return resultset;
            });

            query[1] = Task.Factory.StartNew<DataTable>(() =>
            {
                DataTable resultset = LoadFromDB(ApplicationObjects.SchoolDatabase, includeparameterqueries);
                if (resultset != null)
                {
                    DataColumn col = new DataColumn("Predefined", typeof(bool));
                    col.DefaultValue = false;
                    resultset.Columns.Add(col);
                }

                return resultset;
            });

            // The AggregateException is swallowed so that each task's Exception can be checked
            // below and the first fault logged.
            try { Task.WaitAll(query); } catch (AggregateException) { }
            if (query[0].Exception == null && query[1].Exception == null)
            {
                query[0].Result.Merge(query[1].Result, false);
                // Clearing the primary key lets the loop below remove columns that belong to it.
                query[0].Result.PrimaryKey = null;
                // Keeps only Title and Predefined, ignoring case. RemoveAt shifts later columns
                // down, so i advances only when a column is kept. For Title, Parameterized,
                // Predefined the loop removes Parameterized and ends with two columns. The loop
                // also stops once a single column is left.
                for (int i = 0; i < query[0].Result.Columns.Count && query[0].Result.Columns.Count > 1;)
                {
                    if (string.Compare(query[0].Result.Columns[i].ColumnName, "Title", true) != 0 && string.Compare(query[0].Result.Columns[i].ColumnName, "Predefined", true) != 0)
                    {
                        query[0].Result.Columns.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }

                // The text keys follow the Module.ElementType.ID form that Decoder matches.
                using (FrmBrowse dlg = new FrmBrowse(query[0].Result, ApplicationObjects.DataDictionary.GetText("*.L.SELECTQUERY")))
                {
                    dlg.SetFieldHeader("Predefined", ApplicationObjects.DataDictionary.GetText("*.L.PREDEFINEDQUERY"));
                    dlg.SetColumnSizeMode("Title", DataGridViewAutoSizeColumnMode.Fill);
                    try
                    {
                        if (dlg.ShowDialog() == DialogResult.OK && dlg.SelectedRow != null)
                        {
                            // A failure here, including the cast of Title, is written to the
                            // console and leaves title empty.
                            title = (string)dlg.SelectedRow["Title"];
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
            else
            {
                ApplicationObjects.Logger.LogException(query[0].Exception == null ? query[1].Exception : query[0].Exception, true);
            }
            return title;
        }
        /// <summary>
        /// Combines the query fields defined in the application database for this Module with those
        /// stored in the school database under the module "*", merged into the first table.
        /// </summary>
        public virtual DataTable GetQueryFields()
        {
            DataTable dt = null;

            Task<DataTable>[] query = new Task<DataTable>[2];
            query[0] = Task.Factory.StartNew<DataTable>(() =>
            {
                return LoadQueryFields(ApplicationObjects.ApplicationDatabase, Module);
            });

            query[1] = Task.Factory.StartNew<DataTable>(() =>
            {
                return LoadQueryFields(ApplicationObjects.SchoolDatabase, "*");
            });

            Task.WaitAll(query);
            if (query[0].Exception == null && query[1].Exception == null)
            {
                query[0].Result.Merge(query[1].Result, false);

                dt = query[0].Result;
            }
            else
            {
                ApplicationObjects.Logger.LogException(query[0].Exception == null ? query[1].Exception : query[0].Exception, true);
            }

            return dt;
        }

        /// <summary>
        /// Rebuilds QueryStatement objects from CurrentQuery, reversing what SaveQuery wrote. ID is
        /// the statement's zero-based position, which is the statementid that SetQueryParameter
        /// expects. Returns an empty array when no query is loaded.
        /// </summary>
        public virtual QueryStatement[] GetQueryStatement()
        {
            List<QueryStatement> statmentlist = new List<QueryStatement>();

            if (IsQueryLoaded)
            {
                foreach (XmlNode stat in CurrentQuery.DocumentElement.SelectNodes("Statement"))
                {
                    XmlNode value = stat.SelectSingleNode("Value");
                    QueryStatement statement = new QueryStatement();
                    statement.ID = (uint)statmentlist.Count;
                    statement.NumberOfBeginParen = string.IsNullOrEmpty((stat.Attributes["BeginParen"]?.Value)) ? 0 : Convert.ToInt32(stat.Attributes["BeginParen"].Value);
                    XmlNode field = stat.SelectSingleNode("Field");
                    statement.Field = field.InnerText;
                    // int.MaxValue marks a statement without a field id, and LoadFieldDetails and
                    // LoadFieldData skip their lookups for it.
                    statement.FieldID = string.IsNullOrEmpty((field.Attributes["ID"]?.Value)) ? int.MaxValue : Convert.ToInt32(field.Attributes["ID"].Value);
                    statement.Operator = (stat.SelectSingleNode("Operator")).InnerText;
                    statement.Value = value.InnerText;
                    // The comparison is case-sensitive, so only exactly "true" sets a flag; a
                    // missing attribute gives null, which compares unequal.
                    statement.IsValueField = string.Compare(value.Attributes["Field"]?.Value, "true", false) == 0;
                    statement.IsValueParameter = string.Compare(value.Attributes["Parameter"]?.Value, "true", false) == 0;
                    statement.IsValueKeyword = string.Compare(value.Attributes["Keyword"]?.Value, "true", false) == 0;
                    statement.NumberOfEndParen = string.IsNullOrEmpty((stat.Attributes["EndParen"]?.Value)) ? 0 : Convert.ToInt32(stat.Attributes["EndParen"].Value);
                    // A Join stored on a statement belongs to the statement before it. A Join on
                    // the first statement has no predecessor and is ignored.
                    if (!string.IsNullOrEmpty(stat.Attributes["Join"]?.Value) && statmentlist.Count > 0)
                    {
                        statmentlist[statmentlist.Count - 1].StatementJoin = stat.Attributes["Join"].Value;
                    }

                    statmentlist.Add(statement);
                }
            }

            return statmentlist.ToArray();
        }
        /// <summary>
        /// Fills in the value of the statement at position statementid. It acts only when that
        /// Value element has a Parameter attribute, whatever its text. The attribute becomes
        /// "false", so HandleParameterStatements no longer counts the statement and BuildCriteria
        /// treats it as a plain value. Because the attribute stays present, the same statement can
        /// be set again. Returns false for an out-of-range id or when no query is loaded.
        /// </summary>
        public virtual bool SetQueryParameter(uint statementid, string value)
        {
            bool result = false;

            if (IsQueryLoaded)
            {
                XmlNodeList statementnodes = CurrentQuery.DocumentElement.SelectNodes("Statement");
                if (statementid < statementnodes.Count && statementnodes[(int)statementid].SelectSingleNode("Value").Attributes["Parameter"] != null)
                {
                    XmlNode valuenode = statementnodes[(int)statementid].SelectSingleNode("Value");
                    valuenode.Attributes["Parameter"].Value = "false";
                    valuenode.InnerText = value;
                    // A value of null in any case switches = to IS and <> to IS NOT. For example,
                    // "=" with "NULL" becomes "IS NULL", which BuildCriteria emits literally
                    // instead of binding a parameter. Other operators are left unchanged.
                    if (string.Compare(value, "null", true) == 0)
                    {
                        XmlNode opnode = statementnodes[(int)statementid].SelectSingleNode("Operator");
                        if (opnode.InnerText == "=")
                        {
                            opnode.InnerText = "IS";
                        }
                        else if (opnode.InnerText == "<>")
                        {
                            opnode.InnerText = "IS NOT";
                        }
                    }

                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Looks the title up for this Module in both databases at once. When both hold it, the
        /// school database copy wins. On success CurrentQuery holds the parsed XML, IsQueryLoaded
        /// is true and field metadata is cached. When the title is found nowhere, the method
        /// returns false and the previous query stays loaded.
        /// </summary>
        public virtual bool LoadQuery(string title)
        {
            bool result = false;

            Task<string>[] query = new Task<string>[2];
            query[0] = Task.Factory.StartNew<string>(() =>
            {
                //Load school queries
                return FindQuery(ApplicationObjects.SchoolDatabase, title);
            });

            query[1] = Task.Factory.StartNew<string>(() =>
            {
                //load predefined
                return FindQuery(ApplicationObjects.ApplicationDatabase, title);
            });

            try { Task.WaitAll(query); } catch (AggregateException) { }
            if (query[0].Exception == null && query[1].Exception == null)
            {
                string jsontext = string.Empty;
                if (!string.IsNullOrEmpty(query[0].Result))
                {
                    jsontext = query[0].Result;
                }
                else if (!string.IsNullOrEmpty(query[1].Result))
                {
                    jsontext = query[1].Result;
                }

                if (!string.IsNullOrEmpty(jsontext))
                {

                    // An existing document is reused, because LoadXml replaces all of its
                    // contents.
                    if (CurrentQuery == null)
                    {
                        CurrentQuery = new XmlDocument();
                    }

                    LoadedQueryTitle = title;

                    CurrentQuery.LoadXml(jsontext);
                    IsQueryLoaded = true;
                    result = true;

                    // Must run after CurrentQuery is filled, since LoadFieldData walks its
                    // Statement nodes.
                    LoadFieldData();
                }
            }
            else
            {
                ApplicationObjects.Logger.LogException(query[0].Exception == null ? query[1].Exception : query[0].Exception, true);
            }

            return result;
        }

        /// <summary>
        /// Returns the metadata row for a query field id, first from the FieldDetails cache and
        /// then from the database. Returns null when the id is int.MaxValue or no row exists.
        /// </summary>
        public virtual DataRowView LoadFieldDetails(int fieldid)
        {
            DataRowView detaillist = null;

            if (null != FieldDetails)
            {
                // Find works by field id because LoadSingleFieldData sorts DefaultView on
                // QryFieldID.
                int fieldrow = FieldDetails.DefaultView.Find(fieldid);
                if (fieldrow > -1)
                {
                    detaillist = FieldDetails.DefaultView[fieldrow];
                }
            }

            if (null == detaillist)
            {
                // The sign of the id picks the store: negative ids such as -5 live in the school
                // database, and ids such as 12 live in the application database.
                using (IDbConnection aou = fieldid < 0 ? ApplicationObjects.SchoolDatabase.CreateConnection() : ApplicationObjects.ApplicationDatabase.CreateConnection())
                {
                    aou.Open();
                    using (IDbCommand cmd = aou.CreateCommand())
                    {
                        // A true result only means the query ran, so the row is looked up again
                        // and stays null if the database returned nothing.
                        if (fieldid < int.MaxValue && LoadSingleFieldData(fieldid, cmd))
                        {
                            int fieldrow = FieldDetails.DefaultView.Find(fieldid);
                            if (fieldrow > -1)
                            {
                                detaillist = FieldDetails.DefaultView[fieldrow];
                            }
                        }
                    }
                }

                // The expression columns are added once, guarded by Contains. DisplayCaption picks
                // Caption when CaptionType is null or 0, AltCaption when it is 1, and Description
                // otherwise, so CaptionType 2 shows Description. FinalDisplayFormat prefers
                // DisplayFormatOverride over DisplayFormat.
                if (null != FieldDetails && !FieldDetails.Columns.Contains("DisplayCaption"))
                {
                    DataColumn display = new DataColumn("DisplayCaption", typeof(string));
                    display.Expression = "iif(([CaptionType] is NULL) or ([CaptionType] = 0), [Caption], iif([CaptionType] = 1, [AltCaption], [Description]))";
                    FieldDetails.Columns.Add(display);
                    FieldDetails.Columns.Add(new DataColumn("FinalDisplayFormat", typeof(string), "isnull([DisplayFormatOverride], [DisplayFormat])"));
                }
            }

            return detaillist;
        }

        /// <summary>
        /// Collects distinct, lower-cased table names in first-seen order. Names come from the
        /// column name that DataDictionary.GetTableName gives for each Field, and from the raw text
        /// of each Value flagged as a field reference. Only the text before the first dot is kept,
        /// so "Student.Name" yields "student".
        /// </summary>
        protected virtual List<string> TablesInQuery(RecordType typeofrecords)
        {
            List<string> tables = new List<string>();
            if (IsQueryLoaded)
            {
                char[] delimiters = { '.' };

                foreach (XmlNode node in CurrentQuery.DocumentElement.SelectNodes("Statement/Field"))
                {
                    string table = ApplicationObjects.DataDictionary.GetTableName(node.InnerText).Split(delimiters)[0].ToLower();

                    if (!tables.Contains(table))
                    {
                        tables.Add(table);
                    }
                }

                foreach (XmlNode node in CurrentQuery.DocumentElement.SelectNodes("Statement/Value[@Field='true']"))
                {
                    string table = node.InnerText.Split(delimiters)[0].ToLower();

                    if (!tables.Contains(table))
                    {
                        tables.Add(table);
                    }
                }
            }

            return tables;
        }

        /// <summary>
        /// Returns false when no query is loaded, and true at once when no Value has
        /// Parameter='true'. Otherwise it shows the parameter dialog for this instance and returns
        /// whether the user confirmed with OK.
        /// </summary>
        protected bool HandleParameterStatements()
        {
            bool result = false;
            if (IsQueryLoaded)
            {
                if (CurrentQuery.DocumentElement.SelectNodes("Statement[Value/@Parameter='true']").Count > 0)
                {
                    using (FrmParamertizedQuery dlg = new FrmParamertizedQuery())
                    {
                        dlg.SetParameterStatements(this);
                        result = dlg.ShowDialog() == DialogResult.OK;
                    }
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the criteria text from CurrentQuery with ? placeholders and returns the values to
        /// bind, in placeholder order, named "0", "1" and so on. The order of each statement is
        /// join, opening parens, field, operator, value, closing parens. It reads FieldDetails, so
        /// LoadQuery must have run first.
        /// </summary>
        protected virtual string BuildCriteria(out List<IDbDataParameter> parameters)
        {
            StringBuilder sql = new StringBuilder();

            parameters = new List<IDbDataParameter>();

            if (IsQueryLoaded)
            {
                foreach (XmlNode stat in CurrentQuery.DocumentElement.SelectNodes("Statement"))
                {
                    if (!string.IsNullOrEmpty(stat.Attributes["Join"]?.Value))
                    {
                        sql.Append(" ").Append(stat.Attributes["Join"].Value).Append(" ");
                    }

                    int fieldid = string.IsNullOrEmpty(stat.SelectSingleNode("Field")?.Attributes["ID"]?.Value) ? int.MaxValue : Convert.ToInt32(stat.SelectSingleNode("Field").Attributes["ID"].Value);

                    // IS and IS NOT compare against NULL directly, so these statements skip the
                    // conversion function.
                    string convert = (stat.SelectSingleNode("Operator").InnerText.StartsWith("IS", StringComparison.OrdinalIgnoreCase)) ? string.Empty : GetFieldConvertFunction(fieldid);

                    if (!string.IsNullOrEmpty(stat.Attributes["BeginParen"]?.Value))
                    {
                        // The stored count becomes that many characters; BeginParen="2" appends
                        // "((".
                        sql.Append(new string('(', Convert.ToInt32(stat.Attributes["BeginParen"].Value)));
                    }

                    if (string.IsNullOrEmpty(convert))
                    {
                        sql.Append(ApplicationObjects.DataDictionary.GetTableName(stat.SelectSingleNode("Field").InnerText)).Append(" ");
                    }
                    else
                    {
                        // The field is wrapped so a null stays null before conversion. If
                        // GetTableName gives student.dob and the format is SD, this emits
                        // "iif(student.dob is null, null, DateValue(student.dob))", and the
                        // placeholder below becomes "DateValue(?)".
                        sql.Append(string.Format(string.Format("iif({0} is null, null, {1})", ApplicationObjects.DataDictionary.GetTableName(stat.SelectSingleNode("Field").InnerText), convert), ApplicationObjects.DataDictionary.GetTableName(stat.SelectSingleNode("Field").InnerText))).Append(" ");
                    }

                    sql.Append(stat.SelectSingleNode("Operator").InnerText).Append(" ");

                    XmlNode statvalue = stat.SelectSingleNode("Value");
                    if (string.Compare(statvalue.Attributes["Field"]?.Value, "true", false) == 0)
                    {
                        // A field-reference value is appended as raw column text, and no parameter
                        // is added.
                        sql.Append(statvalue.InnerText);
                    }
                    else if (stat.SelectSingleNode("Operator").InnerText.StartsWith("IS", StringComparison.OrdinalIgnoreCase) && string.Compare(statvalue.InnerText, "NULL", true) == 0)
                    {
                        sql.Append(statvalue.InnerText).Append(" ");
                    }
                    else if (string.Compare(statvalue.Attributes["Keyword"]?.Value, "true", false) == 0)
                    {
                        // Text without @Today throws. Without a count the date is Genlib.Now. With
                        // a count, only "-" negates it and any other operator character keeps it
                        // positive. So "@Today - 2 weeks" calls AdjustDate(-2, "weeks"), which is
                        // 14 days back.
                        Match keyword = KeywordDecoder.Match(statvalue.InnerText);
                        if (keyword.Success)
                        {
                            DateTime offset = Genlib.Now;
                            if (keyword.Groups["Count"].Success)
                            {
                                int count = Convert.ToInt32(keyword.Groups["Count"].Value);
                                if (keyword.Groups["operator"].Value == "-")
                                {
                                    count = count * -1;
                                }

                                offset = AdjustDate(count, keyword.Groups["Units"].Value);
                            }
                            if (string.IsNullOrEmpty(convert))
                            {
                                sql.Append("?");
                            }
                            else
                            {
                                sql.Append(string.Format(convert, "?"));
                            }

                            // The date is bound as text in the "g" general short date and time
                            // pattern of the current culture.
                            parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(parameters.Count.ToString(), offset.ToString("g")));
                        }
                        else
                        {
                            throw new ArgumentException("Invalid query keyword value");
                        }
                    }
                    else if (string.Compare(statvalue.Attributes["Parameter"]?.Value, "true", false) == 0)
                    {
                        throw new NotImplementedException();
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(convert))
                        {
                            sql.Append("?");
                        }
                        else
                        {
                            sql.Append(string.Format(convert, "?"));
                        }

                        // Any operator containing LIKE, in any case and including NOT LIKE, gets
                        // the value wrapped for a contains search, so "smi" is bound as "%smi%".
                        if (stat.SelectSingleNode("Operator").InnerText.ToUpper().Contains("LIKE"))
                        {
                            parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(parameters.Count.ToString(), string.Format ("%{0}%", statvalue.InnerText)));
                        }
                        else
                        {
                            parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter(parameters.Count.ToString(), statvalue.InnerText));
                            // When the field's PrimitiveType is System.Boolean, the parameter is
                            // marked DbType.Boolean so the provider binds it as a boolean rather
                            // than as text.
                            int fieldrow = FieldDetails.DefaultView.Find(fieldid);
                            if (fieldrow > -1 && string.Equals((string)FieldDetails.DefaultView[fieldrow]["PrimitiveType"], "System.Boolean", StringComparison.OrdinalIgnoreCase))
                            {
                                parameters[parameters.Count - 1].DbType = DbType.Boolean;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(stat.Attributes["EndParen"]?.Value))
                    {
                        sql.Append(new string(')', Convert.ToInt32(stat.Attributes["EndParen"].Value)));
                    }
                }
            }

            return sql.ToString();
        }

        /// <summary>
        /// Turns a data dictionary list into rows with a typed RecordType Value column, parsed from
        /// the original text column, which is renamed to vold. The first AcceptChanges makes every
        /// row Unchanged, so Delete only marks a row and the foreach can continue. The second
        /// AcceptChanges then drops the marked rows. TryParse here is case-sensitive and also
        /// accepts numbers: "Primary" and "1" both give Primary, while "primary" deletes the row.
        /// </summary>
        protected virtual DataTable LoadRecordTypeFromDataDictionary(string listname)
        {
            DataTable typelist = ApplicationObjects.DataDictionary.GetListItems(listname);

            DataColumn valuecolumn = new DataColumn("Value", typeof(RecordType));

            typelist.Columns["Value"].ColumnName = "vold";
            typelist.Columns.Add(valuecolumn);
            typelist.AcceptChanges();

            foreach (DataRow row in typelist.Rows)
            {
                RecordType e = RecordType.Demographic;

                if (Enum.TryParse<RecordType>((string)row["vold"], out e))
                {
                    row["value"] = e;
                }
                else
                {
                    row.Delete();
                }
            }

            typelist.Columns.Remove("vold");
            typelist.AcceptChanges();

            return typelist;
        }

        /// <summary>
        /// Lists the query fields defined for a module, joined to their DataDictionary rows of
        /// category F. The label follows the same CaptionType rule as DisplayCaption, and the size
        /// override wins over DD.FieldSize. After loading, the columns are renamed to Caption and
        /// FieldSize and the view is sorted by Caption.
        /// </summary>
        protected virtual DataTable LoadQueryFields(IDatabase database, string module)
        {
            DataTable dt = null;
            using (IDbConnection aou = database.CreateConnection())
            {
                aou.Open();
                using (IDbCommand cmd = aou.CreateCommand())
                {
                    cmd.CommandText = "Select qry.QryFieldID, qry.ID, qry.[ModuleOfField], iif(qry.captiontype is null or qry.captiontype = 0, DD.Caption, iif(qry.captiontype = 1, DD.AltCaption, dd.description))  as [FieldLabel],  DD.TableFieldName, iif(qry.FieldSizeOverride is null, DD.FieldSize, qry.FieldSizeOverride) as [FixedSize], DD.ValidValues, DD.PrimitiveType from Tbl_A_QueryFields qry inner join DataDictionary DD on (qry.ID = DD.ID and qry.[ModuleOfField] = DD.[Module] and DD.[Category] = 'F') where qry.[Module] = ?";

                    IDbDataParameter modtype = cmd.CreateParameter();
                    modtype.ParameterName = "Module";
                    modtype.Value = module;
                    cmd.Parameters.Add(modtype);

                    dt = new DataTable();
                    dt.Load(cmd.ExecuteReader());

                    dt.Columns["FieldLabel"].ColumnName = "Caption";
                    dt.Columns["FixedSize"].ColumnName = "FieldSize";
                    dt.DefaultView.Sort = "Caption";
                }
            }
            return dt;
        }

        /// <summary>
        /// Returns the stored XML text for this Module and title. ExecuteScalar reads only the
        /// first row, and both a missing row and a NULL Criteria give an empty string.
        /// </summary>
        protected virtual string FindQuery(IDatabase database, string title)
        {
            string result = string.Empty;
            using (IDbConnection aou = database.CreateConnection())
            {
                aou.Open();
                using (IDbCommand cmd = aou.CreateCommand())
                {
                    cmd.CommandText = "Select Criteria from Tbl_A_DatabaseQuery where [Module] = ? and Title = ?";

                    IDbDataParameter param = cmd.CreateParameter();
                    param.ParameterName = "Module";
                    param.Value = Module;
                    cmd.Parameters.Add(param);

                    param = cmd.CreateParameter();
                    param.ParameterName = "Title";
                    param.Value = title;
                    cmd.Parameters.Add(param);

                    object queryfound = cmd.ExecuteScalar();
                    if (queryfound != null && !DBNull.Value.Equals(queryfound))
                    {
                        result = (string)queryfound;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Returns the Title and Parameterized columns of this Module's saved queries. When
        /// includeparameterqueries is false, only rows with Parameterized false are returned.
        /// </summary>
        protected virtual DataTable LoadFromDB(IDatabase database, bool includeparameterqueries)
        {
            DataTable dt = null;
            using (IDbConnection aou = database.CreateConnection())
            {
                aou.Open();
                using (IDbCommand cmd = aou.CreateCommand())
                {
                    if (includeparameterqueries)
                    {
                        cmd.CommandText = "Select Title, Parameterized from Tbl_A_DatabaseQuery where [Module] = ?";
                    }
                    else
                    {
                        cmd.CommandText = "Select Title, Parameterized from Tbl_A_DatabaseQuery where Parameterized = false and [Module] = ?";
                    }

                    IDbDataParameter modtype = cmd.CreateParameter();
                    modtype.ParameterName = "Module";
                    modtype.Value = Module;
                    cmd.Parameters.Add(modtype);

                    dt = new DataTable();
                    dt.Load(cmd.ExecuteReader());
                }
            }
            return dt;
        }

        /// <summary>
        /// Fills FieldDetails for every field id in CurrentQuery. Both connections stay open while
        /// one command is pointed at each in turn: the school connection for negative ids and the
        /// application connection for the rest. Ids of int.MaxValue are skipped, and ids already
        /// cached are skipped inside LoadSingleFieldData. It does not check IsQueryLoaded, so
        /// CurrentQuery must already be parsed.
        /// </summary>
        protected void LoadFieldData()
        {
            using (IDbConnection APDconn = ApplicationObjects.ApplicationDatabase.CreateConnection())
            {
                using (IDbConnection SCHDconn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    APDconn.Open();
                    SCHDconn.Open();

                    using (IDbCommand cmd = APDconn.CreateCommand())
                    {
                        foreach (XmlNode stat in CurrentQuery.DocumentElement.SelectNodes("Statement"))
                        {
                            int fieldid = string.IsNullOrEmpty(stat.SelectSingleNode("Field")?.Attributes["ID"]?.Value) ? int.MaxValue : Convert.ToInt32(stat.SelectSingleNode("Field").Attributes["ID"].Value);
                            if (fieldid < int.MaxValue)
                            {
                                cmd.Connection = (fieldid < 0) ? SCHDconn : APDconn;
                                LoadSingleFieldData(fieldid, cmd);
                            }
                        }
                    }
                }
            }

            if (null != FieldDetails && !FieldDetails.Columns.Contains("DisplayCaption"))
            {
                DataColumn display = new DataColumn("DisplayCaption", typeof(string));
                display.Expression = "iif(([CaptionType] is NULL) OR ([CaptionType] = 0), [Caption], iif(CaptionType = 1, [AltCaption], [Description]))";
                FieldDetails.Columns.Add(display);
                FieldDetails.Columns.Add(new DataColumn("FinalDisplayFormat", typeof(string), "isnull([DisplayFormatOverride], [DisplayFormat])"));
            }
        }

        /// <summary>
        /// Loads the metadata row for one query field id through the given command unless that id
        /// is already cached. A cached id returns false without touching the database. The first
        /// load creates FieldDetails with its sort and primary key on QryFieldID, and later loads
        /// merge their rows in. True means the query ran, even if it returned no row. For ids 12
        /// then -5, the first call creates the table and the second merges in the school row.
        /// </summary>
        protected bool LoadSingleFieldData(int qryfldid, IDbCommand cmd)
        {
            bool result = false;
            // The command is reused across calls, so stale parameters from the previous field must
            // be cleared before binding this one.
            cmd.Parameters.Clear();

            if (null == FieldDetails || -1 == FieldDetails.DefaultView.Find(qryfldid))
            {
                cmd.CommandText = "SELECT [tbl_A_QueryFields].[CaptionType], [DataDictionary].[Caption], [DataDictionary].[AltCaption], [DataDictionary].[Description], [DataDictionary].[ValidValues], [tbl_A_QueryFields].[DisplayFormatOverride], [DataDictionary].[PrimitiveType], [DataDictionary].[DisplayFormat], [DataDictionary].[DataRestrictionType], [DataDictionary].[DataRestrictionValue], [tbl_A_QueryFields].[ModuleOfField], [tbl_A_QueryFields].[ID],  [tbl_A_QueryFields].[QryFieldID] FROM DataDictionary INNER JOIN tbl_A_QueryFields ON ([DataDictionary].[ID] = [tbl_A_QueryFields].[ID] AND DataDictionary.[Module] = tbl_A_QueryFields.[ModuleOfField] and DataDictionary.[category] = 'F') WHERE [tbl_A_QueryFields].[QryFieldID] = ?";

                cmd.Parameters.Add(ApplicationObjects.ApplicationDatabase.CreateParameter("qryFldID", qryfldid));

                if (null == FieldDetails)
                {
                    FieldDetails = new DataTable();

                    try
                    {
                        FieldDetails.Load(cmd.ExecuteReader());
                        FieldDetails.DefaultView.Sort = "QryFieldID";
                        FieldDetails.PrimaryKey = new DataColumn[] { FieldDetails.Columns["QryFieldID"] };
                        result = true;
                    }
                    catch (Exception ex)
                    {
                        // A failed first load writes the message to the console and puts
                        // FieldDetails back to null, so the next call tries to create the table
                        // again.
                        Console.WriteLine(ex.Message);
                        FieldDetails = null;
                    }
                }
                else
                {
                    DataTable fielddefs = new DataTable();
                    fielddefs.Load(cmd.ExecuteReader());
                    // MissingSchemaAction.Add keeps any columns that exist only in the incoming
                    // rows, and the DisplayCaption and FinalDisplayFormat expression columns
                    // already on FieldDetails are kept as well.
                    FieldDetails.Merge(fielddefs, false, MissingSchemaAction.Add);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Maps a field's FinalDisplayFormat, ignoring case, to a format string with a {0} slot: SD
        /// to DateValue, TM to TimeValue, and MY to a yyyyMM Format, so month-year fields compare
        /// by month only. Any other format, a null format or an uncached id gives an empty string.
        /// It expects FieldDetails and its FinalDisplayFormat column to exist.
        /// </summary>
        protected string GetFieldConvertFunction(int qryfldid)
        {
            string conversion = string.Empty;

            int fieldrow = FieldDetails.DefaultView.Find(qryfldid);
            if (fieldrow > -1)
            {
                DataRowView fielddetails = FieldDetails.DefaultView[fieldrow];
                if (!DBNull.Value.Equals(fielddetails["FinalDisplayFormat"]))
                {
                    if (string.Compare(fielddetails["FinalDisplayFormat"].ToString(), "SD", true) == 0)
                    {
                        //date
                        conversion = "DateValue({0})";
                    }
                    else if (string.Compare(fielddetails["FinalDisplayFormat"].ToString(), "TM", true) == 0)
                    {
                        conversion = "TimeValue({0})";
                    }
                    else if (string.Compare(fielddetails["FinalDisplayFormat"].ToString(), "MY", true) == 0)
                    {
                        conversion = "Format({0}, 'yyyyMM')";
                    }
                }
            }

            return conversion;
        }

        protected DateTime AdjustDate(int offset, string unit)
        {
            DateTime newdate = Genlib.Now;

            if (string.Compare(unit, "days", true) == 0)
            {
                newdate = Genlib.Now.AddDays(offset);
            }
            else if (string.Compare(unit, "weeks", true) == 0)
            {
                newdate = Genlib.Now.AddDays(7 * offset);
            }
            else if (string.Compare(unit, "months", true) == 0)
            {
                newdate = Genlib.Now.AddMonths(offset);
            }
            else if (string.Compare(unit, "years", true) == 0)
            {
                newdate = Genlib.Now.AddYears(offset);
            }
            return newdate;
        }
    }
}
