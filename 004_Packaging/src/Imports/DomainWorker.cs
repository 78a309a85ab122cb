/*
 * Applies queued import records to student packaging data, one at a time, through a single
 * batch-mode PkgDomain. Start dequeues each item and picks one of four loaders by its runtime
 * type: external add, external change, ISIR data or add fund amounts. Each loader loads or creates
 * the student in the domain and sets fields. It then copies any domain errors onto the item as
 * FieldError entries, saves, and sets the item's status. ISIR loading reads DefaultSchoolCode,
 * DefaultHousingCode and EFCMonth, so SetDefaultVendorCode, SetDefaultHouseCode and SetEFCMonth
 * must run before Start for those values to apply. When the loop ends, students collected in
 * addBudgets are passed to ProcessAddBudget.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Threading;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    /// <summary>
    /// Runs as a ProcessWorker whose Start loop drains Items on the calling thread. The loaders are
    /// private and share one domain instance, so every item passes through the same loaded-student
    /// state in sequence.
    /// </summary>
    internal class DomainWorker : ProcessWorker, IDisposable
    {
        /// <summary>
        /// One batch-mode domain is reused for every item. Each loader replaces its loaded student
        /// through LoadStudent or NewStudent, so items must be handled one after another and never
        /// in parallel.
        /// </summary>
        private PkgDomain domain;
        /// <summary>
        /// Enrollment status validation list shared by the add and change loaders. It is loaded on
        /// first use and sorted on "Value" so DefaultView.Find can map a numeric code to the row
        /// whose "ToolTip" text is written to ENROLLDESC.
        /// </summary>
        private DataTable enrollmentStatus;
        private bool disposedValue;
        /// <summary>
        /// Created on the first successfully saved ISIR item when AddBudget is set. Its primary key
        /// is SSNORIG, NAMEID and Trans, so adding the same triple twice throws a
        /// ConstraintException, which LoadISIRData's catch turns into a false result.
        /// </summary>
        private DataTable addBudgets;
        /// <summary>
        /// Cached PKGRSLT value used when a change record nulls that field. An empty string means
        /// it has not been fetched yet, and GetDefaultPackagingResult fills it.
        /// </summary>
        private string defaultPackagingResult = string.Empty;

        /// <summary>
        /// Written unchanged to AYPROFILE on every ISIR student.
        /// </summary>
        public string AcademicYearProgram { get; set; } = string.Empty;

        /// <summary>
        /// Two-digit month string filled by SetEFCMonth. "09" makes LoadISIRData copy the Pell EFC
        /// into EFC. Any other value names the column to read, so "06" reads EFCPRIM06.
        /// </summary>
        public string EFCMonth { get; set; } = string.Empty;

        /// <summary>
        /// Vendor code that GetHousePlan uses to find a student-specific housing code. When it is
        /// blank, that lookup is skipped and DefaultHousingCode is used.
        /// </summary>
        public string DefaultSchoolCode { get; set; } = string.Empty;

        public DomainWorker()
        {
            this.ID = 10;
            this.domain = new PkgDomain(PkgDomain.Mode.Batch);
        }

        /// <summary>
        /// Fallback housing code used by GetHousePlan. It is 0 unless SetDefaultHouseCode found a
        /// value.
        /// </summary>
        public int DefaultHousingCode { get; set; }

        /// <summary>
        /// When true, every ISIR student that saves successfully is recorded in addBudgets, and
        /// budgets are added in one batch after Start's loop ends.
        /// </summary>
        public bool AddBudget { get; set; }

        /// <summary>
        /// Runs until the token is cancelled or the worker is stopped. The token is only checked at
        /// the top of each pass, so a worker blocked on WaitProcess resumes only when that handle
        /// is set.
        /// </summary>
        public override void Start(CancellationToken token)
        {
            while (!token.IsCancellationRequested && !this.IsStopped)
            {
                if (this.Items.Count > 0)
                {
                    ImportRecordLayoutBase item;
                    // The Count check above guards the dequeue, and this loop is the only reader
                    // shown here, so the dequeue is expected to yield an item.
                    this.Items.TryDequeue(out item);

                    // Update only those records that have been marked for update
                    if (item.Status == ItemStatus.Waiting)
                    {
                        try
                        {
                            // The type tests run in this order. An item matching none of the four
                            // types is left unchanged, gets no OnItemComplete call, and is still
                            // signalled.
                            if (item as ExternalAddRL != null)
                            {
                                // Each loader catches its own exceptions and returns false
                                // instead. An exception caught here therefore comes from the
                                // dispatch or from OnItemComplete, and it marks the item as an
                                // error with the exception message.
                                this.OnItemComplete(item, this.LoadExternalAdd(item as ExternalAddRL), 999);
                            }
                            else if (item as ExternalChangeRL != null)
                            {
                                this.OnItemComplete(item, this.LoadExternalChange(item as ExternalChangeRL), 999);
                            }
                            else if (item as ISIRDataRecordBase != null)
                            {
                                this.OnItemComplete(item, this.LoadISIRData(item as ISIRDataRecordBase), 999);
                            }
                            else if (item as AddFundAmountsRL != null)
                            {
                                this.OnItemComplete(item, this.LoadAddFundAmounts(item as AddFundAmountsRL), 999);
                            }
                        }
                        catch (Exception ex)
                        {
                            ApplicationObjects.Logger.LogException(ex);
                            item.RecordError = ex.Message;
                            item.Status = ItemStatus.Error;
                        }
                    }

                    // Set once per dequeued item, whether or not it was processed, so a waiter can
                    // pace itself to the worker one item at a time.
                    this.WaitItemComplete.Set();
                }
                else
                {
                    // OnQueueEmpty runs before blocking. IsStopped is checked again afterwards, so
                    // a stop that happens during that call does not leave the thread waiting on
                    // WaitProcess.
                    this.OnQueueEmpty();
                    if (!this.IsStopped)
                    {
                        this.WaitProcess.WaitOne();
                    }
                }
            }

            // Runs once after the loop exits. It needs AddBudget set and at least one saved ISIR
            // student; otherwise no budgets are added.
            if (this.AddBudget && this.addBudgets != null && this.addBudgets.Rows.Count > 0)
            {
                ProcessAddBudget processAddBudget = new ProcessAddBudget();
                processAddBudget.AddBudgets(this.addBudgets);
            }
        }

        /// <summary>
        /// Releases the cached tables and the domain through Dispose(true). After this, domain is
        /// null and the loaders cannot run.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Reads ASSUMEDVENDOR from the first row of tbl_E_ParmGeneral into DefaultSchoolCode. If
        /// there is no row or a DbException occurs, DefaultSchoolCode becomes an empty string,
        /// which makes GetHousePlan skip the vendor lookup.
        /// </summary>
        public void SetDefaultVendorCode()
        {
            string defaultVendor = string.Empty;
            try
            {
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();

                    using (IDbCommand command = connection.CreateCommand())
                    {
                        DataTable table = new DataTable();
                        command.CommandText = "select ASSUMEDVENDOR from tbl_E_ParmGeneral ";
                        command.Parameters.Clear();
                        table.Load(command.ExecuteReader());
                        if (table.Rows.Count > 0)
                        {
                            // Only the first row is read; any further parameter rows are ignored.
                            defaultVendor = (string)table.Rows[0]["ASSUMEDVENDOR"];
                        }
                    }
                }
            }
            catch (DbException ex)
            {
                ApplicationObjects.Logger?.LogException(ex, false);
            }

            // Assigned even after a failure, so a value set earlier is overwritten with an empty
            // string.
            this.DefaultSchoolCode = defaultVendor;
        }

        /// <summary>
        /// Reads HOUSECODE from the first row of tbl_P_ParmGeneral into DefaultHousingCode, or 0
        /// when there is no row or a DbException occurs.
        /// </summary>
        public void SetDefaultHouseCode()
        {
            int defaultHouse = 0;
            try
            {
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();

                    using (IDbCommand command = connection.CreateCommand())
                    {
                        DataTable table = new DataTable();
                        command.CommandText = "select HOUSECODE from tbl_P_ParmGeneral ";
                        command.Parameters.Clear();
                        table.Load(command.ExecuteReader());
                        if (table.Rows.Count > 0)
                        {
                            // Convert.ToInt16 throws on a null or out-of-range value. Those
                            // exceptions are not DbException, so they pass out of this method
                            // uncaught.
                            defaultHouse = Convert.ToInt16(table.Rows[0]["HOUSECODE"]);
                        }
                    }
                }
            }
            catch (DbException ex)
            {
                ApplicationObjects.Logger?.LogException(ex, false);
            }

            this.DefaultHousingCode = defaultHouse;
        }

        /// <summary>
        /// Reads the EFC length for the term whose CODE equals academicYearProfile and stores it as
        /// a two-digit month string in EFCMonth.
        /// </summary>
        public void SetEFCMonth(string academicYearProfile)
        {
            int efcMonth = 0;
            try
            {
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();

                    using (IDbCommand command = connection.CreateCommand())
                    {
                        DataTable table = new DataTable();
                        // The ? marker is positional, so parameters must be added in the order the
                        // markers appear in the SQL.
                        command.CommandText = "SELECT EFCLENGTH from tbl_P_Term WHERE CODE = ? ";
                        command.Parameters.Clear();
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("CODE", academicYearProfile));
                        table.Load(command.ExecuteReader());
                        if (table.Rows.Count > 0)
                        {
                            efcMonth = Convert.ToInt16(table.Rows[0]["EFCLENGTH"]);
                        }
                    }
                }
            }
            catch (DbException ex)
            {
                ApplicationObjects.Logger?.LogException(ex, false);
            }

            // PadLeft gives two digits: 9 becomes "09", 12 stays "12", and a missing row or failed
            // query gives "00".
            this.EFCMonth = Convert.ToString(efcMonth).PadLeft(2, '0');
        }

        public object SelectBudgets()
        {
            return string.Empty;
        }

        /// <summary>
        /// The disposedValue guard makes repeated calls do nothing. Each disposed member is set to
        /// null so it cannot be disposed twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    if (this.enrollmentStatus != null)
                    {
                        this.enrollmentStatus.Dispose();
                        this.enrollmentStatus = null;
                    }

                    if (this.addBudgets != null)
                    {
                        this.addBudgets.Dispose();
                        this.addBudgets = null;
                    }

                    if (this.domain != null)
                    {
                        this.domain.Dispose();
                        this.domain = null;
                    }
                }

                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Writes an ISIR record's fields onto the student and saves. On success it marks the ISIR
        /// row as pulled and may queue a budget. The &amp;= results from SetField are discarded at
        /// the end: result becomes false when the domain has errors, and otherwise becomes the
        /// result of Save.
        /// </summary>
        private bool LoadISIRData(ISIRDataRecordBase item)
        {
            bool result = true;

            try
            {
                // In overlay mode the student is loaded by SSNORIG alone, then NAMEID and TRANS
                // are overwritten with the incoming values. Otherwise the exact three-part key is
                // loaded.
                if (item.Overlay)
                {
                    result &= this.domain.LoadStudent(item.Data.Field<string>("SSNORIG"), string.Empty, string.Empty, true);
                    result &= this.domain.SetField("Tbl_P_Student", "NAMEID", item.Data.Field<string>("NAMEID"));
                    result &= this.domain.SetField("Tbl_P_Student", "TRANS", item.Data.Field<string>("trans"));
                }
                else
                {
                    result &= this.domain.LoadStudent(item.Data.Field<string>("SSNORIG"), item.Data.Field<string>("NAMEID"), item.Data.Field<string>("TRANS"), true);
                }

                // Field<DateTime> throws on a null ENTRYDATE. The catch below then returns false
                // without changing item.Status.
                result &= this.domain.SetField("Tbl_P_Student", "RECDATE", item.Data.Field<DateTime>("ENTRYDATE"));
                result &= this.domain.SetField("Tbl_P_Student", "PARSTLEGAL", item.Data.Field<string>("PARSTLEGAL"));
                // DEGREE is true only when the value is exactly "1". Null or any other text gives
                // false.
                result &= this.domain.SetField("Tbl_P_Student", "DEGREE", string.Equals(item.Data.Field<string>("DEGREE"), "1"));
                result &= this.domain.SetField("Tbl_P_Student", "MALE", item.Data.Field<string>("MALE"));

                long aggSub = 0;
                long aggUnsub = 0;
                long aggPerkins = 0;
                // All three totals stay 0 when no NSLDS row exists, when a column is null or
                // "N/A", or when the query fails.
                this.GetNSLDSData(item.Data.Field<string>("SSNORIG"), item.Data.Field<string>("NAMEID"), item.Data.Field<string>("TRANS"), out aggSub, out aggUnsub, out aggPerkins);

                result &= this.domain.SetField("tbl_P_Student", "AGGSUB", aggSub);
                result &= this.domain.SetField("tbl_P_Student", "AGGUNSUB", aggUnsub);
                result &= this.domain.SetField("tbl_P_Student", "AGGPERKINS", aggPerkins);
                // AUTOZERO is true when AUTO0EFC holds any non-whitespace text.
                result &= this.domain.SetField("tbl_P_Student", "AUTOZERO", !string.IsNullOrWhiteSpace(item.Data.Field<string>("AUTO0EFC")));

                // NSLDSMATCH "2" or "4" sets DEFAULTSTATUS to "Y". Every other value, including
                // null, sets it to "N".
                if (item.Data.Field<string>("NSLDSMATCH") == "2" || item.Data.Field<string>("NSLDSMATCH") == "4")
                {
                    result &= this.domain.SetField("tbl_P_Student", "DEFAULTSTATUS", "Y");
                }
                else
                {
                    result &= this.domain.SetField("tbl_P_Student", "DEFAULTSTATUS", "N");
                }

                result &= this.domain.SetField("tbl_P_Student", "YRCOLL", item.Data.Field<string>("YRCOLL"));
                // SIMPNEEDS is true only for FORMULATYPEP "4", "5" or "6".
                result &= this.domain.SetField("tbl_P_Student", "SIMPNEEDS", item.Data.Field<string>("FORMULATYPEP") == "4" || item.Data.Field<string>("FORMULATYPEP") == "5" || item.Data.Field<string>("FORMULATYPEP") == "6");
                result &= this.domain.SetField("tbl_P_Student", "PELL_ELIGIBLE", item.Data.Field<string>("PELLFLAG") == "Y");
                // A null EFC_FTI or EFC_PC is stored as 0.
                result &= this.domain.SetField("Tbl_P_Student", "TI", item.Data.Field<int?>("EFC_FTI") ?? 0);
                result &= this.domain.SetField("Tbl_P_Student", "PC", item.Data.Field<int?>("EFC_PC") ?? 0);

                // A VERIFFLAG of "*", or one that is blank, is stored as "N". Any other value is
                // copied as it stands.
                if (string.Equals(item.Data.Field<string>("VERIFFLAG"), "*") || string.IsNullOrWhiteSpace(item.Data.Field<string>("VERIFFLAG")))
                {
                    result &= this.domain.SetField("Tbl_P_Student", "VERTYPE", "N");
                }
                else
                {
                    result &= this.domain.SetField("Tbl_P_Student", "VERTYPE", item.Data.Field<string>("VERIFFLAG"));
                }

                result &= this.domain.SetField("Tbl_P_Student", "ENDDATE", item.Data.Field<DateTime>("PROCDATE"));
                // A null EFC becomes 0. For example, a null EFC stores PELLEFC 0, and an EFC of
                // 1200 stores 1200.
                long pellEfc = item.Data.Field<int?>("EFC") == null ? 0 : item.Data.Field<int>("EFC");
                result &= this.domain.SetField("Tbl_P_Student", "PELLEFC", pellEfc);
                // When EFCMonth is "09", EFC takes the Pell value. Otherwise the EFCPRIM column
                // named by the month is used, for example EFCPRIM06 for "06". If that column is
                // null, EFC keeps its loaded value, and a column name that is not in the row
                // throws.
                if (this.EFCMonth.Equals("09"))
                {
                    result &= this.domain.SetField("Tbl_P_Student", "EFC", pellEfc);
                }
                else if (!DBNull.Value.Equals(item.Data["EFCPRIM" + this.EFCMonth]))
                {
                    result &= this.domain.SetField("Tbl_P_Student", "EFC", (long)item.Data.Field<int>("EFCPRIM" + this.EFCMonth));
                }

                // The housing plan comes from a vendor-specific lookup, or from the default house
                // code when that lookup finds nothing.
                result &= this.domain.SetField("tbl_P_Student", "HOUSEPLAN", this.GetHousePlan(item.Data.Field<string>("SSNORIG"), item.Data.Field<string>("NAMEID"), item.Data.Field<string>("TRANS")));
                result &= this.domain.SetField("tbl_P_Student", "AYPROFILE", this.AcademicYearProgram);
                // "I" marks ISIR-created records, while LoadExternalAdd marks new awards with "E".
                result &= this.domain.SetField("tbl_P_Student", "ORIGSOURCE", "I");

                // The null check comes first so that Equals is never called on a null
                // STUDWORKLOAN. INTWORKSTUDY is true only when the value is "1".
                result &= this.domain.SetField("Tbl_P_Student", "INTWORKSTUDY", (!DBNull.Value.Equals(item.Data["STUDWORKLOAN"]) && item.Data.Field<string>("STUDWORKLOAN").Equals("1")));

                result &= this.domain.SetField("tbl_a_Demographic", "HAS_PACKAGE", true);

                // Each domain error is mapped to its data-dictionary item through "table.field"
                // with owner "P". DateTime values are shown in the current culture's short date
                // format, and other values use ToString.
                if (this.domain.HasErrors())
                {
                    foreach (PkgError error in this.domain.GetErrors())
                    {
                        FieldError fieldError = new FieldError();
                        fieldError.FieldItem = ApplicationObjects.DataDictionary.GetFieldItem(string.Format("{0}.{1}", error.TableName, error.Field), "P");
                        fieldError.Field = ApplicationObjects.DataDictionary.GetText(fieldError.FieldItem);
                        fieldError.IsWarning = false;
                        fieldError.Message = error.Error;
                        if (error.Value != null && error.Value.GetType() == typeof(DateTime))
                        {
                            fieldError.Value = (error.Value as DateTime?).Value.ToString("d");
                        }
                        else
                        {
                            fieldError.Value = error.Value.ToString();
                        }

                        item.FieldErrors.Add(fieldError);
                    }

                    // Any domain error overrides the earlier SetField results and skips Save
                    // entirely.
                    result = false;
                }
                else
                {
                    result = this.domain.Save();
                }

                if (result)
                {
                    // Runs on its own connection and transaction after the domain save. A failure
                    // there is only logged and does not change result.
                    this.SetISIRPackagingPulled(item.Data.Field<string>("SSNORIG"), item.Data.Field<string>("NAMEID"), item.Data.Field<string>("TRANS"));

                    if (this.AddBudget)
                    {
                        // The table is created on first use. Its three-column key rejects a second
                        // row for the same student triple.
                        if (this.addBudgets == null)
                        {
                            this.addBudgets = new DataTable();
                            this.addBudgets.Columns.Add("SSNORIG", typeof(string));
                            this.addBudgets.Columns.Add("NAMEID", typeof(string));
                            this.addBudgets.Columns.Add("Trans", typeof(string));

                            this.addBudgets.PrimaryKey = new DataColumn[] { this.addBudgets.Columns[0], this.addBudgets.Columns[1], this.addBudgets.Columns[2] };
                            this.addBudgets.DefaultView.Sort = "SSNORIG, NAMEID, Trans";
                        }

                        // string.Format with "{0}" turns a null key part into an empty string, so
                        // no DBNull is stored in the key columns.
                        this.addBudgets.Rows.Add(
                            string.Format("{0}", item.Data.Field<string>("SSNORIG")),
                            string.Format("{0}", item.Data.Field<string>("NAMEID")),
                            string.Format("{0}", item.Data.Field<string>("TRANS")));
                    }

                    item.Status = ItemStatus.Success;
                }
                else
                {
                    item.Status = ItemStatus.Error;
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex);
                this.OnError(ex.Message);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns HOUSINGCODE from the first tbl_E_Vendor row matching the student triple and
        /// DefaultSchoolCode. Without a vendor code or a row, it returns DefaultHousingCode as
        /// text, so a code of 3 gives "3".
        /// </summary>
        private string GetHousePlan(string ssnOrig, string nameID, string transnumber)
        {
            string housePlan = string.Empty;
            try
            {
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();

                    using (IDbCommand command = connection.CreateCommand())
                    {
                        DataTable houses = new DataTable();
                        if (!string.IsNullOrWhiteSpace(DefaultSchoolCode))
                        {
                            command.CommandText = "select * from tbl_E_Vendor where SSNORIG = ? AND NAMEID = ? AND TRANS = ? AND VENDOR = ? ";
                            command.Parameters.Clear();
                            command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssnOrig));
                            command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NAMEID", nameID));
                            command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("TRANS", transnumber));
                            command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("VENDOR", this.DefaultSchoolCode));
                            houses.Load(command.ExecuteReader());
                            if (houses.Rows.Count > 0)
                            {
                                housePlan = (string)houses.Rows[0]["HOUSINGCODE"];
                            }
                        }

                        // This also applies when the vendor row's HOUSINGCODE is itself an empty
                        // string.
                        if (housePlan == string.Empty)
                        {
                            housePlan = Convert.ToString(this.DefaultHousingCode);
                        }
                    }
                }
            }
            catch (DbException ex)
            {
                ApplicationObjects.Logger?.LogException(ex, false);
                this.OnError(ex.Message);
            }

            return housePlan;
        }

        /// <summary>
        /// Creates or updates a student from an external add record. It writes every non-null field
        /// marked with DatabaseFieldAttribute, except fields that already carry a warning. It then
        /// fills enrollment descriptions and, when allowed, address and phone data, before checking
        /// errors and saving.
        /// </summary>
        private bool LoadExternalAdd(ExternalAddRL item)
        {
            bool result = true;

            try
            {
                // A null UPDATEDEMO counts as false. Demographic fields are then left alone unless
                // the student turns out to be new.
                bool updateDemographics = item.UPDATEDEMO.HasValue && item.UPDATEDEMO.Value;
                if (!this.domain.LoadStudent(item.SSNORIG, item.NAMEID, item.TRANS, true))
                {
                    // A student that cannot be loaded is created with owner "P", and TRANS is set
                    // explicitly. Demographics are forced on because a new record has none to
                    // keep.
                    this.domain.NewStudent(item.SSNORIG, item.NAMEID, "P");
                    this.domain.SetField("Tbl_P_Student", "Trans", item.TRANS);
                    updateDemographics = true;
                }

                if (this.domain.IsNewAward)
                {
                    this.domain.SetField("Tbl_P_Student", "ORIGSOURCE", "E");
                }

                // Holds the data-field names of fields already flagged as warnings during parsing.
                // Matching fields are compared case-insensitively against the "Table.Field"
                // strings built below and are not written, so warned values never reach the
                // domain.
                HashSet<string> warnings = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (FieldError fieldError in item.FieldErrors)
                {
                    if (fieldError.IsWarning)
                    {
                        warnings.Add((string)ApplicationObjects.DataDictionary.GetItemPart(fieldError.FieldItem, DataDictionaryEnum.DataPart.DataField));
                    }
                }

                // Reflection walks the record's public fields. A null value is skipped, which
                // leaves the loaded value in place rather than clearing it.
                foreach (FieldInfo fieldInfo in item.GetType().GetFields())
                {
                    foreach (Attribute attribute in Attribute.GetCustomAttributes(fieldInfo))
                    {
                        if (attribute as DatabaseFieldAttribute != null && fieldInfo.GetValue(item) != null)
                        {
                            DatabaseFieldAttribute dbfield = attribute as DatabaseFieldAttribute;
                            // The table name is matched case-insensitively. Demographic columns
                            // are written only when updateDemographics is true.
                            if (!updateDemographics && string.Compare(dbfield.Table, "tbl_A_Demographic", true) == 0)
                            {
                                continue;
                            }

                            if (!warnings.Contains(string.Format("{0}.{1}", dbfield.Table, dbfield.Field)))
                            {
                                result &= this.domain.SetField(dbfield.Table, dbfield.Field, fieldInfo.GetValue(item));
                            }
                        }
                    }
                }

                // Term definition rows are filled in order, one for each non-empty ENROLLSTAT
                // slot. Empty slots are skipped and advance neither the row nor position.
                int termDefs = this.domain.GetNumberOfRecords("tbl_P_StudentTermDef");
                this.domain.MoveFirst("tbl_P_StudentTermDef");
                int position = 1;

                if (this.enrollmentStatus == null)
                {
                    this.enrollmentStatus = (DataTable)ApplicationObjects.DataDictionary.GetItemPart("P.F.ENROLLSTATUS_IMPORT", DataDictionaryEnum.DataPart.ValidationList);
                    this.enrollmentStatus.DefaultView.Sort = "Value";
                }

                // Empty slots map to null. Any other slot is parsed with int.Parse, which throws
                // on non-numeric text, and that exception ends the method through its catch.
                foreach (int? enrollstat in Array.ConvertAll(item.ENROLLSTAT, slot => string.IsNullOrEmpty(slot) ? (int?)null : int.Parse(slot)))
                {
                    if (enrollstat != null)
                    {
                        if (termDefs > 0)
                        {
                            {
                                string text = string.Empty;
                                // A code that is not in the validation list writes an empty
                                // ENROLLDESC, and the row cursor still advances.
                                int foundIndex = this.enrollmentStatus.DefaultView.Find(enrollstat.Value.ToString());
                                if (foundIndex > -1)
                                {
                                    text = (string)this.enrollmentStatus.DefaultView[foundIndex]["ToolTip"];
                                }

                                this.domain.SetField("tbl_P_StudentTermDef", "ENROLLDESC", text);
                                this.domain.MoveNext("tbl_P_StudentTermDef");
                                termDefs--;
                            }
                        }
                        else
                        {
                            FieldError fieldError = new FieldError();
                            fieldError.Field = string.Format("{0} {1}", ApplicationObjects.DataDictionary.GetText("P.F.ENROLLSTATUS_IMPORT"), position);
                            fieldError.Value = enrollstat.Value.ToString();
                            fieldError.Message = ApplicationObjects.DataDictionary.GetText("*.M.INVALID_VALUE2");
                            fieldError.IsWarning = true;
                            item.FieldErrors.Add(fieldError);
                        }

                        position++;
                    }
                }

                // The first ADDRESS entry writes P-prefixed columns such as PADDRESS and PCITY.
                // Every later entry writes L-prefixed columns, so a third entry overwrites the
                // second. Owner switches even when the first entry is null.
                if (updateDemographics)
                {
                    string owner = "P";
                    foreach (AddressPhoneRL rl in item.ADDRESS)
                    {
                        if (rl != null)
                        {
                            if (!string.IsNullOrWhiteSpace(rl.ADDRESS))
                            {
                                this.domain.SetField("Tbl_A_Demographic", string.Format("{0}ADDRESS", owner), rl.ADDRESS);
                            }

                            if (!string.IsNullOrWhiteSpace(rl.CITY))
                            {
                                this.domain.SetField("Tbl_A_Demographic", string.Format("{0}CITY", owner), rl.CITY);
                            }

                            if (!string.IsNullOrWhiteSpace(rl.STATE))
                            {
                                this.domain.SetField("Tbl_A_Demographic", string.Format("{0}STATE", owner), rl.STATE);
                            }

                            if (!string.IsNullOrWhiteSpace(rl.ZIP))
                            {
                                this.domain.SetField("Tbl_A_Demographic", string.Format("{0}ZIP", owner), rl.ZIP);
                            }

                            if (!string.IsNullOrWhiteSpace(rl.PHONE))
                            {
                                this.domain.SetField("Tbl_A_Demographic", string.Format("{0}PHONE", owner), rl.PHONE);
                            }
                        }

                        owner = "L";
                    }
                }

                // Domain errors are copied onto the item and replace any earlier result. Save runs
                // only when the domain has no errors.
                if (this.domain.HasErrors())
                {
                    foreach (PkgError error in this.domain.GetErrors())
                    {
                        FieldError fieldError = new FieldError();
                        fieldError.FieldItem = ApplicationObjects.DataDictionary.GetFieldItem(string.Format("{0}.{1}", error.TableName, error.Field), "P");
                        fieldError.Field = ApplicationObjects.DataDictionary.GetText(fieldError.FieldItem);
                        fieldError.IsWarning = false;
                        fieldError.Message = error.Error;
                        fieldError.Value = error.Value.ToString();
                        item.FieldErrors.Add(fieldError);
                    }

                    result = false;
                }
                else
                {
                    result = this.domain.Save();
                }

                if (result)
                {
                    item.Status = ItemStatus.Success;
                }
                else
                {
                    item.Status = ItemStatus.Error;
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex);
                this.OnError(ex.Message);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Applies an external change record to an existing student only. If the student cannot be
        /// loaded, the item is marked Duplicate and nothing is written. Each (table, field, value)
        /// in ChangedFields is written directly or through one of the special cases below, and
        /// enrollment descriptions are collected first and then written to the term rows by slot.
        /// </summary>
        private bool LoadExternalChange(ExternalChangeRL item)
        {
            bool result = true;

            try
            {
                if (this.domain.LoadStudent(item.SSNORIG, item.NAMEID, item.TRANS, false))
                {
                    item.LastName = this.domain.GetField<string>("tbl_A_Demographic", "NAMEL");
                    item.FirstName = this.domain.GetField<string>("tbl_A_Demographic", "NAMEF");
                    item.MiddleName = this.domain.GetField<string>("tbl_A_Demographic", "NAMEM");
                    // Slots 1 to 5 come from the last character of ENROLLDESCn field names. A code
                    // that is not found leaves its slot null, and that term row is left untouched.
                    string[] enrollmentStatus = new string[5];
                    foreach (Tuple<string, string, object> field in item.ChangedFields)
                    {
                        if (field.Item2.StartsWith("ENROLLDESC", StringComparison.OrdinalIgnoreCase))
                        {
                            if (this.enrollmentStatus == null)
                            {
                                this.enrollmentStatus = (DataTable)ApplicationObjects.DataDictionary.GetItemPart("P.F.ENROLLSTATUS_IMPORT", DataDictionaryEnum.DataPart.ValidationList);
                                this.enrollmentStatus.DefaultView.Sort = "Value";
                            }

                            // Only the final character is read. ENROLLDESC3 fills index 2, while a
                            // 0 or a digit above 5 goes outside the array and throws.
                            int position = Convert.ToInt32(field.Item2.Substring(field.Item2.Length - 1, 1));
                            {
                                int foundIndex = this.enrollmentStatus.DefaultView.Find(field.Item3.ToString());
                                if (foundIndex > -1)
                                {
                                    enrollmentStatus[position - 1] = (string)this.enrollmentStatus.DefaultView[foundIndex]["ToolTip"];
                                }
                            }
                        }
                        else if (string.Compare(field.Item2, "VERTYPE", true) == 0
                            && field.Item3.ToString() == "*")
                        {
                            result &= this.domain.SetField(field.Item1, field.Item2, "N");
                        }
                        else if (string.Compare(field.Item2, "PELL_ELIGIBLE", true) == 0
                            || string.Compare(field.Item2, "AUTOZERO", true) == 0)
                        {
                            if (DBNull.Value.Equals(field.Item3))
                            {
                                result &= this.domain.SetField(field.Item1, field.Item2, false);
                            }
                            else
                            {
                                result &= this.domain.SetField(field.Item1, field.Item2, field.Item3);
                            }
                        }
                        else if (string.Compare(field.Item2, "DEFAULTSTATUS", true) == 0
                            && DBNull.Value.Equals(field.Item3))
                        {
                            result &= this.domain.SetField(field.Item1, field.Item2, "N");
                        }
                        else if (string.Compare(field.Item2, "NEXTBATCH", true) == 0
                            && !this.domain.GetField<bool>("Tbl_P_Student", "IsPackaged"))
                        {
                            FieldError fieldError = new FieldError();
                            fieldError.Field = ApplicationObjects.DataDictionary.GetText("P.F.NEXTBATCH");
                            fieldError.Value = field.Item3.ToString();
                            fieldError.Message = ApplicationObjects.DataDictionary.GetText("P.M.MustBePackaged");
                            fieldError.IsWarning = true;
                            item.FieldErrors.Add(fieldError);
                        }
                        else if (string.Compare(field.Item2, "PKGRSLT", true) == 0 && DBNull.Value.Equals(field.Item3))
                        {
                            if (string.IsNullOrEmpty(this.defaultPackagingResult))
                            {
                                this.GetDefaultPackagingResult();
                            }

                            this.domain.SetField(field.Item1, field.Item2, this.defaultPackagingResult);
                        }
                        else
                        {
                            result &= this.domain.SetField(field.Item1, field.Item2, field.Item3);
                        }
                    }

                    // An empty email leaves the stored address unchanged, and "*" clears it to
                    // DBNull. EMAIL2 follows the same rule below.
                    if (!string.IsNullOrEmpty(item.EMAIL))
                    {
                        if (item.EMAIL == "*")
                        {
                            this.domain.SetField("Tbl_A_Demographic", "EMAIL", DBNull.Value);
                        }
                        else
                        {
                            this.domain.SetField("Tbl_A_Demographic", "EMAIL", item.EMAIL);
                        }
                    }

                    if (!string.IsNullOrEmpty(item.EMAIL2))
                    {
                        if (item.EMAIL2 == "*")
                        {
                            this.domain.SetField("Tbl_A_Demographic", "EMAIL2", DBNull.Value);
                        }
                        else
                        {
                            this.domain.SetField("Tbl_A_Demographic", "EMAIL2", item.EMAIL2);
                        }
                    }

                    // Unlike the add loader, the row cursor advances for every slot, empty or not,
                    // so slot n always targets the nth term row. For example, with three rows, a
                    // value in slot 4 becomes a warning numbered 4.
                    int termDefs = this.domain.GetNumberOfRecords("tbl_P_StudentTermDef");
                    this.domain.MoveFirst("tbl_P_StudentTermDef");
                    for (int index = 0; index < enrollmentStatus.Length; index++)
                    {
                        string value = enrollmentStatus[index];
                        if (!string.IsNullOrEmpty(value))
                        {
                            if (termDefs > 0)
                            {
                                this.domain.SetField("tbl_P_StudentTermDef", "ENROLLDESC", value);
                            }
                            else
                            {
                                FieldError fieldError = new FieldError();
                                fieldError.Field = string.Format("{0} {1}", ApplicationObjects.DataDictionary.GetText("P.F.ENROLLSTATUS_IMPORT"), (index + 1));
                                fieldError.Value = value;
                                fieldError.Message = ApplicationObjects.DataDictionary.GetText("*.M.INVALID_VALUE2");
                                fieldError.IsWarning = true;
                                item.FieldErrors.Add(fieldError);
                            }
                        }

                        this.domain.MoveNext("tbl_P_StudentTermDef");
                        termDefs--;
                    }

                    if (this.domain.HasErrors())
                    {
                        foreach (PkgError error in this.domain.GetErrors())
                        {
                            FieldError fieldError = new FieldError();
                            fieldError.FieldItem = ApplicationObjects.DataDictionary.GetFieldItem(string.Format("{0}.{1}", error.TableName, error.Field), "P");
                            fieldError.Field = ApplicationObjects.DataDictionary.GetText(fieldError.FieldItem);
                            fieldError.IsWarning = false;
                            fieldError.Message = error.Error;
                            fieldError.Value = error.Value.ToString();
                            item.FieldErrors.Add(fieldError);
                        }

                        result = false;
                    }
                    else
                    {
                        // ExpExternal is set only on the path that has no errors, immediately
                        // before Save.
                        this.domain.SetField("Tbl_P_Student", "ExpExternal", true);
                        result = this.domain.Save();
                    }

                    if (result)
                    {
                        item.Status = ItemStatus.Success;
                    }
                    else
                    {
                        item.Status = ItemStatus.Error;
                    }
                }
                else
                {
                    item.Status = ItemStatus.Duplicate;
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex);
                this.OnError(ex.Message);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Adds fund amounts to an existing, packaged student. Status starts as Success and is
        /// downgraded to Error only when the student is rejected, the row is missing, the package
        /// status is "N", or Save fails. Skipped funds and domain errors set result false while
        /// Status stays Success.
        /// </summary>
        private bool LoadAddFundAmounts(AddFundAmountsRL item)
        {
            bool result = true;
            try
            {
                if (this.domain.LoadStudent(item.SSNORIG, item.NAMEID, item.TRANS, false))
                {
                    item.LastName = this.domain.GetField<string>("tbl_A_Demographic", "NAMEL");
                    item.FirstName = this.domain.GetField<string>("tbl_A_Demographic", "NAMEF");
                    item.MiddleName = this.domain.GetField<string>("tbl_A_Demographic", "NAMEM");
                    item.Status = ItemStatus.Success;
                    // LoadStudent can succeed with no tbl_P_Student row, and that case is rejected
                    // the same way as a student that does not exist.
                    if (domain.GetTable("tbl_P_Student").Rows.Count <= 0)
                    {
                        item.RecordError = $"{ApplicationObjects.DataDictionary.GetText("P.M.RecordRejected")} - {ApplicationObjects.DataDictionary.GetText("P.M.RecordNotExist")}";
                        item.Status = ItemStatus.Error;
                        result = false;
                    }
                    else if (this.domain.GetField<string>("tbl_P_Student", "PKGSTAT")
                        .Equals("N", StringComparison.OrdinalIgnoreCase))
                    {
                        item.RecordError = $"{ApplicationObjects.DataDictionary.GetText("P.M.RecordRejected")} - {ApplicationObjects.DataDictionary.GetText("P.M.AddFundsNStatusError")}";
                        item.Status = ItemStatus.Error;
                        result = false;
                    }
                    else
                    {
                        // Each tuple is (fund code, amount), looked up by primary key in
                        // Tbl_P_Fund. Funds with AidType "F" are added without checking the fund
                        // count or the balance.
                        foreach (Tuple<string, int> fund in item.FundAmountsAdded)
                        {
                            DataRow fundRow = this.domain.GetTable("Tbl_P_Fund").Rows.Find(fund.Item1);
                            if (fundRow.Field<string>("AidType").Equals(
                                "F", StringComparison.OrdinalIgnoreCase))
                            {
                                this.domain.AddFund(fund.Item1, fund.Item2, "");
                                item.AddFundAmountProcessed(fund.Item1, fund.Item2);
                            }
                            else if (domain.GetNumberOfRecords("tbl_P_StudentFund") >=
                                PackagingConstants.MaximumNumberOfFunds)
                            {
                                item.FieldErrors.Add(new FieldError
                                {
                                    Field = fund.Item1,
                                    Value = PackagingConstants.MaximumNumberOfFunds.ToString(),
                                    Message = $"{ApplicationObjects.DataDictionary.GetText("P.M.RecordSkipped")} - {string.Format(ApplicationObjects.DataDictionary.GetText("P.M.MaxFunds"), PackagingConstants.MaximumNumberOfFunds, fund.Item1)}",
                                    IsWarning = true,
                                });
                                result = false;
                            }
                            else if (fund.Item2 > fundRow.Field<int>("CurrBalance"))
                            {
                                item.FieldErrors.Add(new FieldError
                                {
                                    Field = fund.Item1,
                                    Value = fund.Item2.ToString(),
                                    Message = $"{ApplicationObjects.DataDictionary.GetText("P.M.RecordRejected")} - {string.Format(ApplicationObjects.DataDictionary.GetText("P.M.InsufficientFunds"), fund.Item1)}",
                                    IsWarning = false,
                                });
                            }
                            else if (this.domain.AddFund(fund.Item1, fund.Item2, "") > 0)
                            {
                                item.AddFundAmountProcessed(fund.Item1, fund.Item2);
                            }
                            else
                            {
                                item.FieldErrors.Add(new FieldError
                                {
                                    Field = fund.Item1,
                                    Value = fund.Item2.ToString(),
                                    Message = $"{ApplicationObjects.DataDictionary.GetText("P.M.RecordRejected")} - {string.Format(ApplicationObjects.DataDictionary.GetText("P.M.AddFundsGenericError"), fund.Item1)}",
                                    IsWarning = false,
                                });
                                result = false;
                            }
                        }
                    }

                    // Funds added before a domain error are not saved, because Save runs only when
                    // the domain has no errors.
                    if (this.domain.HasErrors())
                    {
                        foreach (PkgError error in this.domain.GetErrors())
                        {
                            string fieldItem = ApplicationObjects.DataDictionary.GetFieldItem(string.Format("{0}.{1}", error.TableName, error.Field), "P");

                            item.FieldErrors.Add(new FieldError
                            {
                                FieldItem = fieldItem,
                                Field = ApplicationObjects.DataDictionary.GetText(fieldItem),
                                Value = error.Value.ToString(),
                                Message = error.Error,
                                IsWarning = false,
                            });
                        }
                        result = false;
                    }
                    else
                    {
                        if (!this.domain.Save())
                        {
                            item.Status = ItemStatus.Error;
                            result = false;
                        }
                    }
                }
                else
                {
                    item.RecordError = $"{ApplicationObjects.DataDictionary.GetText("P.M.RecordRejected")} - {ApplicationObjects.DataDictionary.GetText("P.M.RecordNotExist")}";
                    item.Status = ItemStatus.Error;
                    result = false;
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex);
                this.OnError(ex.Message);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Starts from "A" and replaces it with RESULTSDEFSTATUS when the scalar is neither null
        /// nor DBNull. ExecuteScalar yields null when tbl_P_ParmGeneral has no rows, and any
        /// failure is logged and leaves "A".
        /// </summary>
        private void GetDefaultPackagingResult()
        {
            defaultPackagingResult = "A";
            try
            {
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();

                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT RESULTSDEFSTATUS FROM tbl_P_ParmGeneral";
                        object result = command.ExecuteScalar();

                        if (result != null && !DBNull.Value.Equals(result))
                        {
                            defaultPackagingResult = result.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Reads NSLDS aggregate totals for the student triple into the out values, which start at
        /// 0. A column that is null or holds the literal "N/A" stays 0. For example, AGGSUBTOT
        /// "N/A" and AGGUNSUBTOT "1500" give aggSub 0 and aggUnsub 1500.
        /// </summary>
        private void GetNSLDSData(string ssnOrig, string nameID, string transNumber, out long aggSub, out long aggUnsub, out long aggPerkins)
        {
            aggSub = 0;
            aggUnsub = 0;
            aggPerkins = 0;
            try
            {
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();

                    using (IDbCommand command = connection.CreateCommand())
                    {
                        DataTable result = new DataTable();
                        command.CommandText = "SELECT AGGSUBTOT, AGGUNSUBTOT, PERKCUMAMT FROM tbl_E_NSLDS WHERE SSNORIG = ? AND NAMEID = ? AND TRANS = ? ";
                        command.Parameters.Clear();
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssnOrig));
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NAMEID", nameID));
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("TRANS", transNumber));
                        result.Load(command.ExecuteReader());
                        if (result.Rows.Count > 0)
                        {
                            if (!DBNull.Value.Equals(result.Rows[0]["AGGSUBTOT"]) && !result.Rows[0]["AGGSUBTOT"].Equals("N/A"))
                            {
                                // Convert.ToInt64 throws on any other non-numeric text. The catch
                                // logs the failure, and totals already assigned keep their values.
                                aggSub = Convert.ToInt64(result.Rows[0]["AGGSUBTOT"]);
                            }

                            if (!DBNull.Value.Equals(result.Rows[0]["AGGUNSUBTOT"]) && !result.Rows[0]["AGGUNSUBTOT"].Equals("N/A"))
                            {
                                aggUnsub = Convert.ToInt64(result.Rows[0]["AGGUNSUBTOT"]);
                            }

                            if (!DBNull.Value.Equals(result.Rows[0]["PERKCUMAMT"]) && !result.Rows[0]["PERKCUMAMT"].Equals("N/A"))
                            {
                                aggPerkins = Convert.ToInt64(result.Rows[0]["PERKCUMAMT"]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Sets PACKAGEPULLED to true on the matching tbl_E_ISIR row inside its own transaction.
        /// Any failure is only logged, and the caller's result does not change.
        /// </summary>
        private void SetISIRPackagingPulled(string ssnOrig, string nameID, string transNumber)
        {
            defaultPackagingResult = "A";
            try
            {
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();
                    IDbTransaction tr = connection.BeginTransaction();

                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.Transaction = tr;
                        // The parameters below are added in the same order as the ? markers,
                        // starting with PACKAGEPULLED.
                        command.CommandText = "UPDATE tbl_E_ISIR set PACKAGEPULLED = ? where SSNORIG = ? AND NAMEID = ? AND TRANS = ? ";
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("PACKAGEPULLED", true));
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssnOrig));
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NAMEID", nameID));
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("TRANS", transNumber));
                        command.ExecuteNonQuery();
                        // The commit is reached only when the update succeeds. An exception before
                        // this point leaves the transaction uncommitted.
                        tr.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex);
            }
        }
    }
}
