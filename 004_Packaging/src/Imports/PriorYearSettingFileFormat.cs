/*
 * Copies file-format layouts and their field lists from a prior-year database into the current
 * one, and rejects any layout whose fields no longer exist or no longer fit. LoadPriorYearRecords
 * builds the shared recordsToCopy DataSet of layouts, layout fields and field metadata, joined by
 * two relations. SelectRecords marks the chosen layouts through an Import column and filters the
 * layout view to them, and GetCount and PerformImport both work from that view. PerformImport
 * loads the current layouts, fields, query fields and a fixed field map through LoadExistingData,
 * validates each new layout with ContainsAllFields and IsCompatibleType, and adds it with
 * temporary negative IDs. It then saves the layouts first, with the RowUpdated handler replacing
 * each temporary ID with the database identity, and saves the field rows afterwards on the same
 * connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using DradaVia.ED.Gov.ApplicationProcessing.Imports;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    class PriorYearSettingFileFormat : PriorYearSettingBase, IDisposable
    {

        /// <summary>
        /// Holds the prior-year layouts, their field rows and the field metadata, linked by the
        /// LayoutToField and MetaToField relations. After a selection, the layout view is filtered
        /// to the chosen layouts while every row stays loaded, so the child field rows remain
        /// reachable.
        /// </summary>
        DataSet recordsToCopy;

        /// <summary>
        /// Stored by PerformImport so that SchoolDatabase_RowUpdated can report added codes and
        /// progress.
        /// </summary>
        IPriorYearSettingsImportReport editReport = null;
        Progress<ProgressEventArgs> progress;

        bool disposedValue = false;

        public PriorYearSettingFileFormat()
        {
            GroupName = string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SetupSettingGroup"), PackagingModule.Instance.Name);
            SettingName = ApplicationObjects.DataDictionary.GetText("*.L.FileFormats");

        }

        /// <summary>
        /// Reloads the prior-year DataSet, lets the user pick layouts, and marks the chosen layouts
        /// instead of replacing the table, so the relations stay usable. Returns false when there
        /// is nothing to copy or the dialog is cancelled, and cancelling also turns Import off; a
        /// confirmed dialog returns true even if nothing was chosen.
        /// </summary>
        public override bool SelectRecords(IDatabase db)
        {
            bool retVal = false;
            LoadPriorYearRecords(db);
            if (recordsToCopy == null || recordsToCopy.Tables["Tbl_A_UserLayout"].DefaultView.Count == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED");
            }
            else
            {
                ApplicationObjects.DataDictionary.PrepDataTable(recordsToCopy.Tables["Tbl_A_UserLayout"], "*", "Tbl_A_UserLayout");
                using (FrmSelectRecords selectForm = new FrmSelectRecords(recordsToCopy.Tables["Tbl_A_UserLayout"]))
                {
                    selectForm.Text = string.Format("{0} - {1}", selectForm.Text, SettingName);

                    if (selectForm.ShowDialog() == DialogResult.OK)
                    {
                        DataTable selected = selectForm.GetSelectedRecords();
                        if (selected == null)
                        {
                            Import = false;
                        }
                        else
                        {
                            // Because the DataSet was just reloaded, the Import column is new on
                            // every call: it is false for every loaded layout and true for every
                            // selected one.
                            DataColumn addCol = new DataColumn("Import", typeof(bool));
                            addCol.DefaultValue = false;
                            recordsToCopy.Tables["Tbl_A_UserLayout"].Columns.Add(addCol);

                            addCol = new DataColumn("Import", typeof(bool));
                            addCol.DefaultValue = true;
                            selected.Columns.Add(addCol);

                            // Merge matches the selected rows to the loaded ones through the CODE
                            // key and overwrites their Import value with true. The filter then
                            // leaves only those rows in the default view that GetCount and
                            // PerformImport read.
                            recordsToCopy.Tables["Tbl_A_UserLayout"].Merge(selected);
                            recordsToCopy.Tables["Tbl_A_UserLayout"].DefaultView.RowFilter = "Import = true";
                        }
                        retVal = true;
                    }
                    else
                    {
                        Import = false;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Before any selection the view holds every loaded layout; after one it holds only the
        /// marked layouts.
        /// </summary>
        public override int GetCount(IDatabase db)
        {
            if (recordsToCopy == null)
            {
                LoadPriorYearRecords(db);
            }
            return recordsToCopy.Tables["Tbl_A_UserLayout"].DefaultView.Count;
        }

        /// <summary>
        /// Adds each chosen layout whose code is new and whose fields all pass ContainsAllFields,
        /// together with its field rows, then saves layouts and fields in two adapter updates. Each
        /// rejected layout gets one progress tick; saved layouts are reported by
        /// SchoolDatabase_RowUpdated. Returns true when nothing was chosen or both updates
        /// succeeded, and false when an update threw.
        /// </summary>
        public override bool PerformImport(IDatabase db, IPriorYearSettingsImportReport report, Progress<ProgressEventArgs> progress)
        {
            bool retVal = false;
            editReport = report;
            this.progress = progress;

            // Load RecordsToCopy to DataSets
            if (recordsToCopy == null)
            {
                LoadPriorYearRecords(db);
            }
            if (recordsToCopy.Tables["Tbl_A_UserLayout"].DefaultView.Count > 0)
            {
                using (DataSet updatingSettings = LoadExistingData())
                {
                    // Temporary IDs link each new layout to its new field rows until the save: the
                    // first new layout and its fields get -1, the next layout and its fields get
                    // -2, and so on.
                    int newid = -1;
                    // Work the Insert/Updates
                    foreach (DataRowView layoutrow in recordsToCopy.Tables["Tbl_A_UserLayout"].DefaultView)
                    {
                        // Existing codes for this module are reported and left unchanged.
                        if (updatingSettings.Tables["Tbl_A_UserLayout"].Rows.Find(layoutrow["CODE"]) == null)
                        {
                            // ContainsAllFields also writes QryID into the prior-year field rows,
                            // and the loop below copies that value into FIELDID.
                            if (ContainsAllFields(updatingSettings, layoutrow))
                            {
                                DataRow newLayout = updatingSettings.Tables["Tbl_A_UserLayout"].NewRow();
                                newLayout["CODE"] = layoutrow["CODE"];
                                newLayout["TITLE"] = layoutrow["TITLE"];
                                // The new layout is given this module's identity code as its
                                // System value.
                                newLayout["System"] = PackagingModule.Instance.IdentityCode;
                                newLayout["ID"] = newid;
                                updatingSettings.Tables["Tbl_A_UserLayout"].Rows.Add(newLayout);

                                // Sequences are renumbered from 1 for each layout in the order
                                // GetChildRows returns the field rows, so three fields become 1, 2
                                // and 3 whatever their prior-year sequence numbers were.
                                int sequence = 1;
                                foreach (DataRow newField in layoutrow.Row.GetChildRows("LayoutToField"))
                                {
                                    newLayout = updatingSettings.Tables["Tbl_A_UserLayoutFields"].NewRow();
                                    newLayout["ID"] = newid;
                                    newLayout["SEQUENCE"] = sequence++;
                                    // FIELDID takes the current query field id found by
                                    // ContainsAllFields, and RecordType takes the prior-year
                                    // field's Table value.
                                    newLayout["FIELDID"] = newField["QryID"];
                                    newLayout["RecordType"] = newField["Table"];
                                    updatingSettings.Tables["Tbl_A_UserLayoutFields"].Rows.Add(newLayout);
                                }

                                --newid;
                            }
                            else
                            {
                                // A layout with any missing or ill-fitting field is skipped
                                // entirely, and none of its fields is added.
                                report.PrintError(this, layoutrow["CODE"].ToString(), "*.M.INVALID_FIELD");
                                ((IProgress<ProgressEventArgs>)this.progress).Report(new ProgressEventArgs());
                            }
                        }
                        else
                        {
                            report.PrintError(this, layoutrow["CODE"].ToString(), "*.L.RECORD_EXISTS");
                            ((IProgress<ProgressEventArgs>)this.progress).Report(new ProgressEventArgs());
                        }
                    }

                    // Perform the data update
                    IDbDataAdapter adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                    using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        connection.Open();
                        updatingSettings.Tables["Tbl_A_UserLayout"].Columns["ID"].SetInsertUpdateValue(true, false);
                        updatingSettings.Tables["Tbl_A_UserLayout"].InitializeDataAdapter(connection, adapter);
                        // The handler is attached only for the layout update, where it reports
                        // each code and replaces the temporary IDs with identities.
                        ApplicationObjects.SchoolDatabase.RowUpdated += SchoolDatabase_RowUpdated;
                        try
                        {
                            ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, updatingSettings.Tables["Tbl_A_UserLayout"], false);
                            // The handler is detached before the field update because field rows
                            // have no CODE column for it to report.
                            ApplicationObjects.SchoolDatabase.RowUpdated -= SchoolDatabase_RowUpdated;

                            // A new adapter is initialized for the field table on the same open
                            // connection.
                            adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                            updatingSettings.Tables["Tbl_A_UserLayoutFields"].InitializeDataAdapter(connection, adapter);
                            // Runs after the layout update, so the field rows already hold the
                            // real layout IDs cascaded from their parent rows.
                            ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, updatingSettings.Tables["Tbl_A_UserLayoutFields"], false);
                            retVal = true;
                        }
                        catch (Exception ex)
                        {
                            // A failure in either update is reported without a code and makes the
                            // method return false.
                            report.PrintError(this, string.Empty, ex.Message, false);
                            retVal = false;
                        }
                        finally
                        {
                            // Detaching again here covers a layout update that throws before the
                            // first detach.
                            ApplicationObjects.SchoolDatabase.RowUpdated -= SchoolDatabase_RowUpdated;
                        }

                    }
                }
            }
            else
            {
                // Nothing chosen counts as success, and the current database is not touched.
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// When the setting named by the GLOBALSETUPUSERDB text is turned off, this setting is
        /// turned off as well; turning that setting on changes nothing here.
        /// </summary>
        public override void OtherSettingImportChanged(string groupname, string settingname, bool import)
        {
            if (settingname.Equals(ApplicationObjects.DataDictionary.GetText("*.L.GLOBALSETUPUSERDB"), StringComparison.OrdinalIgnoreCase) & !import)
            {
                Import = import;
            }
            base.OtherSettingImportChanged(groupname, settingname, import);
        }

        /// <summary>
        /// Asks the module, through a coordination request, for the name used to build the other
        /// setting's group text. If the request is not handled, the list stays empty and no
        /// dependency is declared.
        /// </summary>
        public override List<Tuple<string, string>> GetDependecies()
        {
            List<Tuple<string, string>> retVal = new List<Tuple<string, string>>();
            CoordinateEventArgs args = new CoordinateEventArgs();
            args.Hint = "GetName";
            args.DestinationIdentifierCode = "B";
            if (PackagingModule.Instance.OnRequestCoordination(ref args))
            {
                retVal.Add(new Tuple<string, string>(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.SetupSettingGroup"), args.Data), ApplicationObjects.DataDictionary.GetText("*.L.GLOBALSETUPUSERDB")));
            }
            return retVal;
        }






        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Replaces recordsToCopy with a new DataSet read from the prior-year database: the layouts
        /// and layout fields whose System is 'P', plus field metadata. All three queries run
        /// through one connection and one command object.
        /// </summary>
        private void LoadPriorYearRecords(IDatabase db)
        {
            using (IDbConnection connectionOld = db.CreateConnection())
            {
                connectionOld.Open();
                using (IDbCommand sqlCommand = connectionOld.CreateCommand())
                {
                    sqlCommand.CommandText = "SELECT [CODE], [TITLE] FROM Tbl_A_UserLayout Where System = 'P'";
                    recordsToCopy = new DataSet();
                    DataTable selecttbl = new DataTable("Tbl_A_UserLayout");
                    selecttbl.Load(sqlCommand.ExecuteReader());
                    selecttbl.PrimaryKey = new DataColumn[] { selecttbl.Columns["Code"] };
                    recordsToCopy.Tables.Add(selecttbl);

                    // get Tbl_A_UserLayoutFields
                    sqlCommand.CommandText = "SELECT [CODE], [SEQUENCE], [FIELDID], [TABLE] FROM Tbl_A_UserLayoutFields where System = 'P'";
                    selecttbl = new DataTable("Tbl_A_UserLayoutFields");
                    selecttbl.Load(sqlCommand.ExecuteReader());
                    // QryID starts empty and is filled by ContainsAllFields with the id of the
                    // matching current query field.
                    selecttbl.Columns.Add(new DataColumn("QryID", typeof(int)));
                    // A field row is unique by its layout code, sequence and Table value.
                    selecttbl.PrimaryKey = new DataColumn[] { selecttbl.Columns["Code"], selecttbl.Columns["sequence"], selecttbl.Columns["TABLE"] };
                    recordsToCopy.Tables.Add(selecttbl);

                    // get Tbl_A_QueryFields
                    sqlCommand.CommandText = "SELECT [Table], [Length], [DAtaType] FROM Tbl_A_QueryFields where System = 'P'";
                    selecttbl = new DataTable("Tbl_A_QueryFields");
                    selecttbl.Load(sqlCommand.ExecuteReader());
                    // Keyed by Table so that each layout field's FieldID can find its metadata row
                    // through MetaToField.
                    selecttbl.PrimaryKey = new DataColumn[] { selecttbl.Columns["Table"] };
                    recordsToCopy.Tables.Add(selecttbl);

                    // Create Relation
                    recordsToCopy.Relations.Add(new DataRelation("LayoutToField",
                       recordsToCopy.Tables["Tbl_A_UserLayout"].Columns["CODE"],
                       recordsToCopy.Tables["Tbl_A_UserLayoutFields"].Columns["CODE"]));
                    // LayoutToField links layouts to their fields by CODE, and MetaToField links
                    // each field's FieldID to the metadata row with the same Table value.
                    // ContainsAllFields and PerformImport walk these relations, and because the
                    // relations keep their default constraints, every field row must have both
                    // parents.
                    recordsToCopy.Relations.Add(new DataRelation("MetaToField",
                       recordsToCopy.Tables["Tbl_A_QueryFields"].Columns["Table"],
                       recordsToCopy.Tables["Tbl_A_UserLayoutFields"].Columns["FieldID"]));

                }
            }

        }

        /// <summary>
        /// Builds, from the current database, the module's existing layouts and fields, the current
        /// query fields and a fixed field map, so ContainsAllFields and PerformImport can check and
        /// add records without further queries. The caller owns the DataSet and disposes it.
        /// </summary>
        private DataSet LoadExistingData()
        {
            DataSet prepdata = new DataSet();
            using (IDbConnection connectionNew = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connectionNew.Open();
                using (IDbCommand sqlCommand = connectionNew.CreateCommand())
                {
                    // get tbl_A_UserLayout
                    sqlCommand.CommandText = "SELECT [CODE], [TITLE], [SYSTEM], ID FROM Tbl_A_UserLayout where SYSTEM = ?";

                    // The parameter binds the module's identity code to the ? placeholder.
                    sqlCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", PackagingModule.Instance.IdentityCode));
                    DataTable selecttbl = new DataTable("Tbl_A_UserLayout");
                    selecttbl.Load(sqlCommand.ExecuteReader());
                    selecttbl.PrimaryKey = new DataColumn[] { selecttbl.Columns["CODE"] };
                    prepdata.Tables.Add(selecttbl);

                    // get tbl_A_UserLayoutFields
                    sqlCommand.CommandText = "SELECT [ID], [SEQUENCE], [FieldID], RecordType FROM tbl_A_UserLayoutFields WHERE ID in (SELECT ID from tbl_A_USerLayout where tbl_A_UserLayout.System = ?)";
                    // The command keeps its parameter, so the ? in this subquery is bound to the
                    // same identity code.
                    selecttbl = new DataTable("tbl_A_UserLayoutFields");
                    selecttbl.Load(sqlCommand.ExecuteReader());
                    // Fields are unique per layout ID and sequence.
                    selecttbl.PrimaryKey = new DataColumn[] { selecttbl.Columns["ID"], selecttbl.Columns["Sequence"] };
                    prepdata.Tables.Add(selecttbl);

                    // This relation is created with its default constraints, so it cascades ID
                    // changes from a layout row to its field rows; that is how the identities
                    // written by SchoolDatabase_RowUpdated reach the new field rows.
                    prepdata.Relations.Add(new DataRelation("LayoutToField",
                       prepdata.Tables["Tbl_A_UserLayout"].Columns["ID"],
                       prepdata.Tables["Tbl_A_UserLayoutFields"].Columns["ID"]));

                    // Current query fields. Sorting the view by TableFieldName makes
                    // DefaultView.Find in ContainsAllFields search that column.
                    selecttbl = new PackagingQuery().GetQueryFields();
                    selecttbl.TableName = "QueryFields";
                    prepdata.Tables.Add(selecttbl);
                    selecttbl.DefaultView.Sort = "TableFieldName";

                    //Create Add fieldMap Table
                    selecttbl = new DataTable("FieldMap");
                    // A fixed map for prior-year field names that match no TableFieldName. Its
                    // columns mirror the QueryFields columns that ContainsAllFields reads
                    // (QryFieldID, FieldSize, PrimitiveType), and PriorYearField becomes its key,
                    // so rows are found by the prior-year FieldID.
                    selecttbl.Columns.Add("QryFieldID", typeof(int));
                    selecttbl.Columns.Add("ModuleOfField", typeof(string));
                    selecttbl.Columns.Add("ID", typeof(string));
                    selecttbl.Columns.Add("TableFieldName", typeof(string));
                    selecttbl.Columns.Add("FieldSize", typeof(Int16));
                    selecttbl.Columns.Add("PrimitiveType", typeof(string));
                    selecttbl.Columns.Add("PriorYearField", typeof(string));

                    //Add Records to field map
                    selecttbl.Rows.Add(new object[] { 899, "ACTIVETRANS", "B", "tbl_A_Demographic.ACTIVETRANS", 2, "System.String", "tbl_A_Demographic.ACTIVETRAN" });
                    selecttbl.Rows.Add(new object[] { 1047, "ADDDATETIME_DTPART", "B", "tbl_A_Demographic.ADDDATETIME", 8, "System.DateTime", "tbl_A_Demographic.ADDDATE" });
                    selecttbl.Rows.Add(new object[] { 903, "PADDRCHGDATE", "B", "tbl_A_Demographic.PADDRCHGDATE", 8, "System.DateTime", "tbl_A_Demographic.ADDRCHGDATE" });
                    selecttbl.Rows.Add(new object[] { 1048, "ADDDATETIME_TMPART", "B", "tbl_A_Demographic.ADDDATETIME", 6, "System.DateTime", "tbl_A_Demographic.ADDTIME" });
                    selecttbl.Rows.Add(new object[] { 924, "COUNSCOMPDATE", "B", "tbl_A_Demographic.COUNSCOMPDATE", 8, "System.DateTime", "tbl_A_Demographic.COUNSCOMP" });
                    selecttbl.Rows.Add(new object[] { 954, "INTERVIEWDATE", "B", "tbl_A_Demographic.INTERVIEWDATE", 8, "System.DateTime", "tbl_A_Demographic.INTERVIEW" });
                    selecttbl.Rows.Add(new object[] { 962, "LASTMAILDATE", "B", "tbl_A_Demographic.LASTMAILDATE", 8, "System.DateTime", "tbl_A_Demographic.LASTMAIL" });
                    selecttbl.Rows.Add(new object[] { 1042, "DEPENDENCYSTATUS", "B", "tbl_A_Demographic.DEPENDENCYSTATUS", 1, "System.String", "tbl_A_Demographic.MODEL" });
                    selecttbl.Rows.Add(new object[] { 998, "PREVTRANS", "B", "tbl_A_Demographic.PREVTRANS", 2, "System.String", "tbl_A_Demographic.PREVTRAN" });
                    selecttbl.Rows.Add(new object[] { 1010, "STATELEGALDATE", "B", "tbl_A_Demographic.STATELEGALDATE", 6, "System.DateTime", "tbl_A_Demographic.STATEDATE" });
                    selecttbl.Rows.Add(new object[] { 1015, "TEACHENTRANCEDATE", "B", "tbl_A_Demographic.TEACHENTRANCEDATE", 8, "System.DateTime", "tbl_A_Demographic.TEACHENTRANCE" });
                    selecttbl.Rows.Add(new object[] { 1045, "TEACHEXITDATE", "B", "tbl_A_Demographic.TEACHEXITDATE", 8, "System.DateTime", "tbl_A_Demographic.TEACHEXIT" });
                    selecttbl.Rows.Add(new object[] { 1049, "UPDDATETIME_DTPART", "B", "tbl_A_Demographic.UPDDATETIME", 8, "System.DateTime", "tbl_A_Demographic.UPDDATE" });
                    selecttbl.Rows.Add(new object[] { 1050, "UPDDATETIME_TMPART", "B", "tbl_A_Demographic.UPDDATETIME", 6, "System.DateTime", "tbl_A_Demographic.UPDTIME" });
                    selecttbl.Rows.Add(new object[] { 1051, "ADDDATETIME", "P", "tbl_P_Student.ADDDATETIME", 8, "System.DateTime", "tbl_P_Student.ADDDATE" });
                    selecttbl.Rows.Add(new object[] { 1046, "DEFAULTSTATUS", "P", "tbl_P_Student.DEFAULTSTATUS", 1, "System.String", "tbl_P_Student.DEFAULT" });
                    selecttbl.Rows.Add(new object[] { 952, "HOUSE", "P", "tbl_P_Student.HOUSEPLAN", 1, "System.Int16", "tbl_P_Student.HOUSE" });
                    selecttbl.Rows.Add(new object[] { 956, "INTWORKSTUDY", "P", "tbl_P_Student.INTWORKSTUDY", 1, "System.Boolean", "tbl_P_Student.INTWORK" });
                    selecttbl.Rows.Add(new object[] { 973, "METHODCODE", "P", "tbl_P_Student.METHODCODE", 4, "System.String", "tbl_P_Student.METHCODE" });
                    selecttbl.Rows.Add(new object[] { 1022, "UNMET", "P", "tbl_P_Student.UNMETAMOUNT", 6, "System.Int32", "tbl_P_Student.UNMET" });

                    //Set Key
                    selecttbl.PrimaryKey = new DataColumn[] { selecttbl.Columns["PriorYearField"] };
                    //Add to Dataset
                    prepdata.Tables.Add(selecttbl);
                }
            }

            return prepdata;
        }

        /// <summary>
        /// Returns true only if every field row of the prior-year layout resolves to a current
        /// query field with enough size and a compatible type. It checks every field without
        /// stopping at the first failure and stores QryID on each field that passes.
        /// </summary>
        private bool ContainsAllFields(DataSet current, DataRowView prior)
        {
            bool retval = true;
            foreach (DataRow childView in prior.Row.GetChildRows("LayoutToField"))
            {

                int fieldindex = -1;
                // User-database fields are looked up with the field part in brackets, so
                // tbl_A_UserDatabase.X becomes tbl_A_UserDatabase.[X]; only the first two
                // dot-separated parts are used.
                if (childView.Field<string>("FieldID").StartsWith("tbl_A_UserDatabase.", StringComparison.OrdinalIgnoreCase))
                {
                    string[] parts = childView.Field<string>("FieldID").Split('.');
                    fieldindex = current.Tables["QueryFields"].DefaultView.Find(string.Format("{0}.[{1}]", parts[0], parts[1]));
                }
                else
                {
                    // Other FieldID values are matched against TableFieldName unchanged.
                    fieldindex = current.Tables["QueryFields"].DefaultView.Find(childView["FieldID"]);
                }
                DataRow fieldview = null;
                if (fieldindex == -1)
                {
                    // When the sorted view has no match, the fixed map is searched by the
                    // unchanged prior-year FieldID; for example, tbl_P_Student.UNMET finds the row
                    // for tbl_P_Student.UNMETAMOUNT.
                    fieldview = current.Tables["FieldMap"].Rows.Find(childView["FieldID"]);
                }
                else
                {
                    fieldview = current.Tables["QueryFields"].DefaultView[fieldindex].Row;
                }

                if (fieldview != null)
                {
                    // check the types and sizes
                    DataRow metaview = childView.GetParentRow("MetaToField");
                    // The current field must be at least as long as the prior-year field and of a
                    // compatible type. For tbl_P_Student.UNMET with a prior Length of 6 and
                    // DataType N, the map row gives size 6 and System.Int32; 6 >= 6 holds, and N
                    // at length 6 allows Int32, so QryID becomes 1022.
                    if (Convert.ToInt16(fieldview["FieldSize"]) >= Convert.ToInt16(metaview["Length"]) && IsCompatibleType((string)metaview["DataType"], Convert.ToInt16(metaview["Length"]), (string)fieldview["PrimitiveType"]))
                    {
                        //set the querytableid
                        childView["QryID"] = fieldview["QryFieldID"];
                    }
                    else
                    {
                        retval = false; // types or lengths no good
                    }
                }
                else
                {
                    retval = false; //field does not exist
                }
            }
            return retval;
        }

        /// <summary>
        /// Decides from the prior-year type letter and length which current primitive types can
        /// hold the value. Letters are compared ignoring case, and any other letter is treated as
        /// incompatible.
        /// </summary>
        private bool IsCompatibleType(string oldtype, int len, string primitivetype)
        {
            bool retval = false;
            // T accepts String and Boolean, and accepts DateTime only at length 6.
            if (string.Equals(oldtype, "T", StringComparison.OrdinalIgnoreCase))
            {
                retval = (string.Equals(primitivetype, "System.String", StringComparison.OrdinalIgnoreCase)
                         || string.Equals(primitivetype, "System.Boolean", StringComparison.OrdinalIgnoreCase)
                         || (string.Equals(primitivetype, "System.DateTime", StringComparison.OrdinalIgnoreCase) && len == 6));
                                
            }
            else if (string.Equals(oldtype, "N", StringComparison.OrdinalIgnoreCase) && len == 1)
            {
                // N of length 1 also accepts Boolean.
                retval = primitivetype.InIgnoreCase(new string[] { "System.Int16", "System.Int32", "System.Boolean" });
            }
            else if (string.Equals(oldtype, "N", StringComparison.OrdinalIgnoreCase) && len < 3)
            {
                // N of length 2, or of a length below 1, also accepts String; for example, (N, 2,
                // System.String) is true but (N, 5, System.String) is false.
                retval = primitivetype.InIgnoreCase(new string[] { "System.Int16", "System.Int32", "System.String" });
            }
            else if (string.Equals(oldtype, "N", StringComparison.OrdinalIgnoreCase))
            {
                // Longer N values need an integer type.
                retval = primitivetype.InIgnoreCase(new string[] { "System.Int16", "System.Int32" });
            }
            else if (string.Equals(oldtype, "L", StringComparison.OrdinalIgnoreCase) || string.Equals(oldtype, "S", StringComparison.OrdinalIgnoreCase))
            {
                // L and S accept only DateTime.
                retval = string.Equals(primitivetype, "System.DateTime", StringComparison.OrdinalIgnoreCase);
            }
            return retval;
        }

        /// <summary>
        /// Releases the loaded DataSet once; later calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (recordsToCopy != null)
                    {
                        recordsToCopy.Dispose();
                        recordsToCopy = null;
                    }
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Raised for each saved layout row. Every event advances progress, and rows without errors
        /// are reported as added.
        /// </summary>
        private void SchoolDatabase_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            if (e.Errors == null)
            {
                editReport.PrintAdded(this, e.Row["CODE"].ToString());
                // For an insert, @@IDENTITY is read on the same connection and transaction, and
                // storing it in the row's ID cascades through LayoutToField to the new field rows,
                // replacing their temporary negative ID.
                if (e.StatementType == StatementType.Insert)
                {
                    using (IDbCommand id = e.Command.Connection.CreateCommand())
                    {
                        id.CommandText = "Select @@IDENTITY";
                        id.Transaction = e.Command.Transaction;
                        e.Row["ID"] = (int)id.ExecuteScalar();
                    }
                }
            }
            ((IProgress<ProgressEventArgs>)progress).Report(new ProgressEventArgs());
        }

        #endregion
    }
}
