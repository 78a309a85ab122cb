/*
 * Drains a queue of import records on a worker loop and writes each ISIRDataRL record to the
 * school database, using one transaction per record. Start dequeues items, screens Staged ones by
 * batch year and passes them to LoadISIRData. LoadISIRData either updates only the demographic row
 * (for items already Valid) or runs the full chain: demographic insert or update, then student,
 * parent, entry, history, ISIR, vendor and optional NSLDS rows. Each helper that takes an
 * IDbCommand receives the single command LoadISIRData creates; it clears the parameters and
 * replaces the text, so the helpers must run one after another. Most inserts reflect over fields
 * tagged with DatabaseFieldAttribute, leave out blank strings and empty nullable values, and add
 * one positional '?' parameter per column in the same order. Most helpers set Status to Error and
 * RecordError before returning false, and any false return makes LoadISIRData roll the record
 * back.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using System.Threading;
using static DradaVia.ED.Gov.ApplicationObjects;
using static DradaVia.ED.Gov.ExceptionLoggingEnum;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    /// <summary>
    /// Queue worker that turns ISIRDataRL import records into database rows; the option properties
    /// below decide which tables LoadISIRData writes to.
    /// </summary>
    internal class DomainWorker : ProcessWorker
    {
        /// <summary>
        /// Compared with a record's string RESULTSFLAG by formatting the integer value, so MATCHED
        /// matches "1" and REAL_TIME matches "5". Only these two members gate the MPN, HAS_NSLDS
        /// and NSLDS writes in this class.
        /// </summary>
        private enum ResultsFlags
        {
            MATCHED = 1,
            SSN_ONLY = 2,
            SSN_NOT_FOUND = 3,
            MATCHED_NO_DATA = 4,
            REAL_TIME = 5
        }

        #region Public Properties

        /// <summary>
        /// Written into the IMPORTID column of each tbl_E_EntryISIR row that AddEntryISIRRecord
        /// creates; empty by default.
        /// </summary>
        public string ImportID { get; set; } = string.Empty;

        /// <summary>
        /// Set by the constructor and stored, cut to its first 50 characters, in the IMPORTFILENAME
        /// column of tbl_E_EntryISIR.
        /// </summary>
        public string ImportFileName { get; set; } = string.Empty;

        public bool PromptForDups { get; set; }

        /// <summary>
        /// When true, LoadISIRData can add NSLDS, Pell, loan and TEACH rows, AddDemoRecord can mark
        /// HAS_NSLDS, and UpdateDemoRecord can set HAS_NSLDS. Each of these also depends on the
        /// record's result flag and its transaction numbers.
        /// </summary>
        public bool ImportNSLDSData { get; set; }

        public bool IdentifyActivatedTransactions { get; set; }

        public bool IdentifyISIRsWithExistingPkgDlPellTEACHRecords { get; set; }

        public bool CompareWithDemo { get; set; }

        /// <summary>
        /// Decides how an existing demographic row is handled. True rewrites changed columns
        /// through UpdateDemoRecord. False refreshes only the MPN flags and, for a full import,
        /// advances TRANS, ACTIVETRANS and NAMEID through UpdateTransData.
        /// </summary>
        public bool UpdateDemo { get; set; }

        #endregion Public Properties

        #region Private Properties

        private object domain;

        #endregion Private Properties

        #region Constructor

        /// <summary>
        /// Tags the worker with the DATA worker id and keeps the import file name for the
        /// entry-ISIR rows.
        /// </summary>
        public DomainWorker(string fileName) : base ()
        {
            ID = (int)WorkerIDs.DATA;
            ImportFileName = fileName;
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Runs until the token is cancelled or IsStopped becomes true. Each pass handles one
        /// queued item; when the queue is empty it waits on WaitProcess until signalled. An item
        /// that is neither Staged nor Valid, or a Staged item that is not ISIRDataRL, is dequeued
        /// with no database work, but WaitItemComplete is still set for it.
        /// </summary>
        public override void Start(CancellationToken token)
        {
            while ((token.IsCancellationRequested == false) && (IsStopped == false))
            {
                if (Items.Count > 0)
                {
                    // With a zero timeout this call returns at once, so it never pauses the loop
                    // while items remain.
                    WaitProcess.WaitOne(0);

                    ImportRecordLayoutBase item;
                    Items.TryDequeue(out item);

                    // Staged items are new records: they are checked against the award year and
                    // imported in full only when they pass.
                    if (item.Status == (int)ImportStatus.Staged)
                    {
                        if (item is ISIRDataRL)
                        {
                            // BATCHYEAR may be empty. A null batchYear never equals ayEnd, so a
                            // record with no batch year is rejected as the wrong cycle.
                            var batchYear = ((ISIRDataRL)item).BATCHYEAR.HasValue ? Convert.ToInt64(((ISIRDataRL)item).BATCHYEAR) : (long?)null;
                            // Only the last character of Constants.AwardYearEnd is used, as one
                            // digit. For example, an AwardYearEnd ending in "6" gives ayEnd 6, and
                            // a record passes only when its BATCHYEAR is 6.
                            var ayEnd = Convert.ToInt64(Constants.AwardYearEnd.Substring(Constants.AwardYearEnd.Length - 1, 1));

                            if (!(batchYear == ayEnd))
                            {
                                // A wrong-cycle record gets status Valid with the INCORRECT_CY
                                // text instead of Error, and is reported to OnItemComplete as
                                // unsuccessful from the Staged state.
                                item.Status = (int)ImportStatus.Valid;
                                item.RecordError = DataDictionary.GetText("A.M.INCORRECT_CY");

                                OnItemComplete(item, false, (int)ImportStatus.Staged);
                            }
                            else
                            {
                                // A record in the right cycle goes through the full import.
                                // OnItemComplete receives true here, and the actual outcome is
                                // left in item.Status by LoadISIRData.
                                LoadISIRData(item as ISIRDataRL);
                                OnItemComplete(item, true, (int)ImportStatus.Staged);
                            }
                        }
                    }
                    else if (item.Status == (int)ImportStatus.Valid)
                    {
                        // Valid items take only the demographic path. No OnItemComplete call is
                        // made for them here, and their status changes only if the update fails.
                        LoadISIRData(item as ISIRDataRL, updateDemoOnly: true);
                    }

                    // Signalled after every dequeued item, whatever its state, so a waiter can
                    // tell that one item has been handled.
                    WaitItemComplete.Set();
                }
                else
                {
                    // With the queue empty the owner is told, then the loop blocks until
                    // WaitProcess is signalled. When IsStopped is already true the wait is skipped
                    // and the while condition ends the loop.
                    OnQueueEmpty();

                    if (!IsStopped)
                    {
                        WaitProcess.WaitOne();
                    }
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Writes one record inside a single transaction and sets item.Status from the result. With
        /// updateDemoOnly false, the status ends as Imported on success or Error on failure. With
        /// it true, success leaves the status unchanged and only failure sets Error. Any exception
        /// from a helper, such as a failed Convert call or a missing dictionary key, is logged,
        /// copied into RecordError and counted as failure.
        /// </summary>
        private void LoadISIRData(ISIRDataRL item, bool updateDemoOnly = false)
        {
            // Starts true so that a path that calls no helper still commits an empty transaction.
            bool success = true;

            try
            {
                // Each record gets its own connection and transaction, so no record shares
                // uncommitted work with the next.
                using (IDbConnection conn = SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    // Every statement below runs through cmd inside this transaction. Commit or
                    // rollback happens once at the end, so a failure at any step undoes the
                    // earlier writes for the same record.
                    IDbTransaction transaction = conn.BeginTransaction();

                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        // A command on a connection with an open local transaction must carry that
                        // transaction, which puts every helper's statement into it.
                        cmd.Transaction = transaction;

                        // Demographic-only path, taken for Valid items whose demographic row
                        // exists while UpdateDemo is on. If any of the three conditions is false,
                        // control goes to the else branch, where updateDemoOnly still stops the
                        // later insert chain from running.
                        if (updateDemoOnly && item.DemoExists && UpdateDemo)
                        {
                            success = UpdateDemoRecord(item, cmd);

                            //update demo mpns
                            if (success)
                            {
                                // MPN flags are refreshed only for MATCHED ("1") or REAL_TIME
                                // ("5") records that have an NSLDSTRANNUM above the stored
                                // NSLDSTrans, or when nothing is stored. For example, NSLDSTRANNUM
                                // "04" against NSLDSTrans "03" compares 4 > 3 and updates, while
                                // "03" against "03" does not.
                                if (item.RESULTSFLAG.Equals(((int)ResultsFlags.MATCHED).ToString()) || item.RESULTSFLAG.Equals(((int)ResultsFlags.REAL_TIME).ToString()))
                                {
                                    if (!string.IsNullOrWhiteSpace(item.NSLDSTRANNUM))
                                    {
                                        if ((string.IsNullOrWhiteSpace(item.NSLDSTrans)) || (Convert.ToInt32(item.NSLDSTRANNUM) > Convert.ToInt32(item.NSLDSTrans)))
                                        {
                                            success = UpdateDemoMPNFlags(item, cmd);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A NewVendorOnly record adds only its vendor row and skips both the
                            // demographic step and the insert chain.
                            if (item.NewVendorOnly)
                            {
                                success = AddSchoolOnly(item, cmd);
                            }
                            else
                            {
                                // Without a demographic row, one is inserted together with its
                                // user-database row. With a row present, UpdateDemo chooses
                                // between a full column update and the narrower handling below.
                                if (!item.DemoExists)
                                {
                                    success = AddDemoRecord(item, cmd);
                                }
                                else if (UpdateDemo)
                                {
                                    success = UpdateDemoRecord(item, cmd);
                                }
                                else if (item.DemoExists)
                                {
                                    if (success)
                                    {
                                        if (!string.IsNullOrWhiteSpace(item.NSLDSTRANNUM))
                                        {
                                            if (item.RESULTSFLAG.Equals(((int)ResultsFlags.MATCHED).ToString()) || item.RESULTSFLAG.Equals(((int)ResultsFlags.REAL_TIME).ToString()))
                                            {
                                                if ((string.IsNullOrWhiteSpace(item.NSLDSTrans)) || (Convert.ToInt32(item.NSLDSTRANNUM) > Convert.ToInt32(item.NSLDSTrans)))
                                                {
                                                    success = UpdateDemoMPNFlags(item, cmd);
                                                }
                                            }
                                        }
                                    }
                                }

                                // Full insert chain, run only for a new import that is not
                                // vendor-only and whose demographic step succeeded.
                                if (!updateDemoOnly && (!item.NewVendorOnly) && success)
                                {
                                    if (item.DemoExists && success)
                                    {
                                        // UpdateDemoRecord already advances TRANS and ACTIVETRANS,
                                        // so this narrower update runs only when UpdateDemo is
                                        // off.
                                        if (!UpdateDemo)
                                        {
                                            success = UpdateTransData(item, cmd);
                                        }
                                    }

                                    // The student row is inserted first. Because &&
                                    // short-circuits, the parent row is attempted only after the
                                    // student insert reports success.
                                    if (AddStudentRecord(item, cmd) && AddParentRecord(item, cmd))
                                    {
                                        // Each later step runs only while success holds, in this
                                        // order: entry ISIR, demo history, ISIR, vendors.
                                        success = AddEntryISIRRecord(item, cmd);

                                        if (success)
                                        {
                                            success = AddDemoHistory(item, cmd);
                                        }

                                        if (success)
                                        {
                                            success = AddISIRRecord(item, cmd);
                                        }

                                        if (success)
                                        {
                                            // Vendor rows follow the ISIR row. AddVendors sets no
                                            // status itself, so a vendor failure is turned into
                                            // Error by the final status step of this method.
                                            success = AddVendors(item, cmd);
                                        }


                                        if (success)
                                        {
                                            // NSLDS rows require ImportNSLDSData and an
                                            // NSLDSTRANNUM on the record. The test that follows
                                            // compares the record's TRANS with the stored
                                            // NSLDSTrans; for example, TRANS "05" against
                                            // NSLDSTrans "04" passes.
                                            if (ImportNSLDSData && !string.IsNullOrWhiteSpace(item.NSLDSTRANNUM))
                                            {
                                                // for nslds data to populate need to check trans num
                                                if ((string.IsNullOrWhiteSpace(item.NSLDSTrans)) || (Convert.ToInt32(item.TRANS) > Convert.ToInt32(item.NSLDSTrans)))
                                                {
                                                    // Only MATCHED or REAL_TIME results write NSLDS
                                                    // rows.
                                                    if (item.RESULTSFLAG.Equals(((int)ResultsFlags.MATCHED).ToString()) || item.RESULTSFLAG.Equals(((int)ResultsFlags.REAL_TIME).ToString()))
                                                    {
                                                        // When an NSLDS transaction is already stored, the
                                                        // existing tbl_E_NSLDS rows for this SSNORIG and
                                                        // NAMEID are deleted first, so the new row replaces
                                                        // them.
                                                        if (!string.IsNullOrWhiteSpace(item.NSLDSTrans))
                                                        {
                                                            //DELETE ALL THE RECORDS
                                                            cmd.CommandText = "DELETE * FROM tbl_E_NSLDS WHERE SSNORIG = ? AND NAMEID = ? ";
                                                            // Parameters are cleared and added again in the
                                                            // order of the '?' markers, because the markers are
                                                            // matched by position, not by name.
                                                            cmd.Parameters.Clear();
                                                            cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));
                                                            cmd.Parameters.Add(SchoolDatabase.CreateParameter("NAMEID", item.NAMEID));
                                                            cmd.ExecuteNonQuery();
                                                        }

                                                        // The summary NSLDS row goes in first, then the
                                                        // Pell, loan and TEACH detail rows. Each step runs
                                                        // only while all earlier steps have succeeded.
                                                        success = AddNSLDSRecord(item, cmd);

                                                        if (success)
                                                        {
                                                            success = AddNSLDSPellRecords(item, cmd);
                                                        }

                                                        if (success)
                                                        {
                                                            success = AddNSLDSLoanRecords(item, cmd);
                                                        }

                                                        if (success)
                                                        {
                                                            success = AddNSLDSTEACHRecords(item, cmd);
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            } 
                        }

                        // One success flag decides the fate of every statement run for this
                        // record.
                        if (success)
                        {
                            transaction.Commit();
                        }
                        else
                        {
                            // Rollback undoes everything this record wrote, including any delete
                            // of older NSLDS rows done above.
                            transaction.Rollback();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Logged as a database exception without an event-log entry; the exception message
                // becomes the record's error text.
                ApplicationObjects.Logger?.LogException(exception, EventLog: false, exceptionType: ExceptionType.Database, verbosity: LoggingVerbosity.LOW);
                item.RecordError = exception.Message;
                success = false;
                item.Status = (int)ImportStatus.Error;
            }

            // Placed outside the try, so it also runs after an exception. A successful
            // demographic-only update leaves Status as it was, which is Valid for items coming
            // from Start.
            if (!updateDemoOnly)
            {
                if (success)
                {
                    item.Status = (int)ImportStatus.Imported;
                }
                else
                {
                    item.Status = (int)ImportStatus.Error;
                }
            }
            else if (!success)
            {
                item.Status = (int)ImportStatus.Error;
            }
        }

        /// <summary>
        /// Copies the MPN values from the first NSLDSData entry onto the demographic row, setting
        /// only values that are not blank. UPDID and UPDDATETIME are always written, so the UPDATE
        /// is valid even when no MPN value is present. Returns false, with Status Error, unless
        /// exactly one row is updated. NSLDSData must have an element at index 0.
        /// </summary>
        private bool UpdateDemoMPNFlags(ISIRDataRL item, IDbCommand cmd)
        {
            bool success = true;
            DataTable demo = new DataTable();
            cmd.CommandText = "select * from tbl_a_demographic where ssnorig = ?";
            cmd.Parameters.Clear();
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));
            demo.Load(cmd.ExecuteReader());

            // The SET list is built as text. Each added column ends with ", ", and the fixed tail
            // below closes the list.
            string sqlCmd = "update tbl_a_demographic set ";
            cmd.Parameters.Clear();

            // Repeats the callers' result-flag test, so MPN columns are written only for MATCHED
            // or REAL_TIME records.
            if (item.RESULTSFLAG.Equals(((int)ResultsFlags.MATCHED).ToString()) || item.RESULTSFLAG.Equals(((int)ResultsFlags.REAL_TIME).ToString()))
            {
                if (!string.IsNullOrWhiteSpace(item.NSLDSData[0].DLMPN))
                {
                    sqlCmd += "ISIRDLMPN = ?, ";
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("ISIRDLMPN", item.NSLDSData[0].DLMPN));
                }

                if (!string.IsNullOrWhiteSpace(item.NSLDSData[0].DLPLUSMPN))
                {
                    sqlCmd += "ISIRDLPLUSMPN = ?, ";
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("ISIRDLPLUSMPN", item.NSLDSData[0].DLPLUSMPN));
                }

                if (!string.IsNullOrWhiteSpace(item.NSLDSData[0].ISIRDLGRADMPN))
                {
                    sqlCmd += "ISIRDLGRADMPN = ?, ";
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("ISIRDLGRADMPN", item.NSLDSData[0].ISIRDLGRADMPN));
                }
            }

            sqlCmd += "UPDID = ?, UPDDATETIME = Now() where SSNORIG = ?";
            cmd.CommandText = sqlCmd;

            // UPDID comes from the thread's current principal when it is a SecurityAccess;
            // otherwise the parameter value is null.
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("UPDID", (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));

            // Exactly one demographic row per SSNORIG is expected; zero or several affected rows
            // count as failure.
            if (cmd.ExecuteNonQuery() != 1)
            {
                item.Status = (int)ImportStatus.Error;
                item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Inserts the record's own vendor row, then one row per filled VENDORS slot. The slots are
        /// read only when the first slot holds a vendor, and the loop stops at the first failed
        /// insert. For example, with slots 0 and 2 filled, three rows are inserted; with slot 0
        /// empty and slot 2 filled, only the record's own row is inserted. VENDORS needs at least
        /// nine elements.
        /// </summary>
        private bool AddVendors(ISIRDataRL item, IDbCommand cmd)
        {
            bool success;

            success = AddSchool(item.SSNORIG, item.NAMEID, item.TRANS, item.VENDOR, item.HOUSINGCODE, item.ETI, cmd);

            if (success && (item.VENDORS[0] != null) && !string.IsNullOrWhiteSpace(item.VENDORS[0].VENDOR))
            {
                // Nine slots, indexes 0 to 8. Null or empty slots in between are skipped and do
                // not end the loop.
                for (int loop = 0; success && (loop < 9); loop++)
                {
                    if (item.VENDORS[loop] != null && !string.IsNullOrWhiteSpace(item.VENDORS[loop].VENDOR))
                    {
                        success = AddSchool(item.SSNORIG, item.NAMEID, item.TRANS, item.VENDORS[loop].VENDOR, item.VENDORS[loop].HOUSINGCODE, item.ETI, cmd);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Inserts one tbl_E_NSLDSTEACH row for each of up to three TEACH entries that has a
        /// TEACHSEQUENCE, and stops at the first insert that does not affect exactly one row. The
        /// columns are every public field of the entry that carries a DatabaseFieldAttribute,
        /// whatever table the attribute names, followed by SSNORIG, NAMEID and TRANS from the
        /// parent record.
        /// </summary>
        private bool AddNSLDSTEACHRecords(ISIRDataRL item, IDbCommand cmd)
        {
            bool success = true;

            for (int registration = 0; (success) && (registration < 3); registration++)
            {
                // Null entries and entries without a sequence are skipped. For example, entries 0
                // and 2 filled give two inserts.
                if (item.NSLDSTEACHData[registration] != null && (!string.IsNullOrWhiteSpace(item.NSLDSTEACHData[registration].TEACHSEQUENCE)))
                {
                    string sqlCmd = "insert into tbl_E_NSLDSTEACH (";
                    string values = " values (";
                    // Each row starts with a fresh column list and parameter set; the command text
                    // is replaced just before it runs.
                    cmd.Parameters.Clear();

                    System.Reflection.FieldInfo[] fields = item.NSLDSTEACHData[registration].GetType().GetFields();
                    foreach (System.Reflection.FieldInfo field in fields)
                    {
                        object obj = field.GetValue(item.NSLDSTEACHData[registration]);
                        foreach (var attribute in System.Attribute.GetCustomAttributes(field))
                        {
                            if (attribute is DatabaseFieldAttribute)
                            {
                                if (field.FieldType.Equals(typeof(string)))
                                {
                                    // A blank string leaves the column out of the INSERT, so the
                                    // table's default or NULL applies. A null string field throws
                                    // NullReferenceException here, which LoadISIRData catches as a
                                    // failed record.
                                    if (string.IsNullOrWhiteSpace(obj.ToString()))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        obj = ((string)obj).Trim();
                                    }
                                }
                                else if ((field.FieldType.Equals(typeof(System.DateTime?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))) ||
                                    (field.FieldType.Equals(typeof(int?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))))
                                {
                                    // Nullable DateTime and int fields are left out when they have
                                    // no value; other value types are always written.
                                    continue;
                                }
                                // Each column is written with a trailing comma, and the key
                                // columns added after the loop close the list. For example, with
                                // two fields the text becomes "insert into tbl_E_NSLDSTEACH
                                // (A,B,SSNORIG,NAMEID,TRANS ) values (?,?,?,?,?) ".
                                sqlCmd += string.Format("{0},", (attribute as DatabaseFieldAttribute).Field);
                                values += "?,";
                                // The parameter is added at the same position as its '?', which is
                                // how the positional markers are matched.
                                cmd.Parameters.Add(SchoolDatabase.CreateParameter((attribute as DatabaseFieldAttribute).Field, obj));
                            }
                        }
                    }
                    sqlCmd += "SSNORIG,NAMEID,TRANS ) ";
                    values += "?,?,?) ";

                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("NAMEID", item.NAMEID));
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("TRANS", item.TRANS));

                    cmd.CommandText = sqlCmd + values;

                    // Any row count other than one marks the record Error and ends the loop.
                    if (cmd.ExecuteNonQuery() != 1)
                    {
                        item.Status = (int)ImportStatus.Error;
                        item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                        success = false;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Uses the same column-building approach as AddNSLDSTEACHRecords, over up to six loan
        /// entries keyed by SEQUENCE, and writes to tbl_E_NSLDSLoan.
        /// </summary>
        private bool AddNSLDSLoanRecords(ISIRDataRL item, IDbCommand cmd)
        {
            bool success = true;

            for (int loan = 0; (success) && (loan < 6); loan++)
            {
                // Entries without a SEQUENCE are skipped, and the loop also ends once an insert
                // fails.
                if (item.NSLDSLoanData[loan] != null && (!string.IsNullOrWhiteSpace(item.NSLDSLoanData[loan].SEQUENCE)))
                {
                    string sqlCmd = "insert into tbl_E_NSLDSLoan (";
                    string values = " values (";
                    cmd.Parameters.Clear();

                    System.Reflection.FieldInfo[] fields = item.NSLDSLoanData[loan].GetType().GetFields();
                    foreach (System.Reflection.FieldInfo field in fields)
                    {
                        object obj = field.GetValue(item.NSLDSLoanData[loan]);
                        foreach (var attribute in System.Attribute.GetCustomAttributes(field))
                        {
                            if (attribute is DatabaseFieldAttribute)
                            {
                                // Blank strings are left out and the others are trimmed, so stored
                                // values carry no leading or trailing spaces.
                                if (field.FieldType.Equals(typeof(string)))
                                {
                                    if (string.IsNullOrWhiteSpace(obj.ToString()))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        obj = ((string)obj).Trim();
                                    }
                                }
                                else if ((field.FieldType.Equals(typeof(System.DateTime?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))) ||
                                    (field.FieldType.Equals(typeof(int?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))))
                                {
                                    continue;
                                }
                                sqlCmd += string.Format("{0},", (attribute as DatabaseFieldAttribute).Field);
                                values += "?,";
                                cmd.Parameters.Add(SchoolDatabase.CreateParameter((attribute as DatabaseFieldAttribute).Field, obj));
                            }
                        }
                    }
                    // The record's key columns close the list after the entry's own columns.
                    sqlCmd += "SSNORIG,NAMEID,TRANS) ";
                    values += "?,?,?) ";

                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("NAMEID", item.NAMEID));
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("TRANS", item.TRANS));

                    cmd.CommandText = sqlCmd + values;

                    // A row count other than one sets Error and the shared database error text,
                    // and stops the loop.
                    if (cmd.ExecuteNonQuery() != 1)
                    {
                        item.Status = (int)ImportStatus.Error;
                        item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                        success = false;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Uses the same approach for up to three Pell entries keyed by PELLSEQUENCE, writing to
        /// tbl_E_NSLDSPell.
        /// </summary>
        private bool AddNSLDSPellRecords(ISIRDataRL item, IDbCommand cmd)
        {
            bool success = true;

            for (int pell = 0; (success) && (pell < 3); pell++)
            {
                // Null entries or entries with a blank PELLSEQUENCE add no row.
                if (item.NSLDSPellData[pell] != null && (!string.IsNullOrWhiteSpace(item.NSLDSPellData[pell].PELLSEQUENCE)))
                {
                    string sqlCmd = "insert into tbl_E_NSLDSPell (";
                    string values = " values (";
                    cmd.Parameters.Clear();

                    System.Reflection.FieldInfo[] fields = item.NSLDSPellData[pell].GetType().GetFields();
                    foreach (System.Reflection.FieldInfo field in fields)
                    {
                        object obj = field.GetValue(item.NSLDSPellData[pell]);
                        foreach (var attribute in System.Attribute.GetCustomAttributes(field))
                        {
                            if (attribute is DatabaseFieldAttribute)
                            {
                                if (field.FieldType.Equals(typeof(string)))
                                {
                                    if (string.IsNullOrWhiteSpace(obj.ToString()))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        obj = ((string)obj).Trim();
                                    }
                                }
                                else if ((field.FieldType.Equals(typeof(System.DateTime?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))) ||
                                    (field.FieldType.Equals(typeof(int?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))))
                                {
                                    continue;
                                }
                                sqlCmd += string.Format("{0},", (attribute as DatabaseFieldAttribute).Field);
                                values += "?,";
                                cmd.Parameters.Add(SchoolDatabase.CreateParameter((attribute as DatabaseFieldAttribute).Field, obj));
                            }
                        }
                    }
                    // SSNORIG, NAMEID and TRANS follow the entry's columns, with three matching
                    // markers.
                    sqlCmd += "SSNORIG,NAMEID,TRANS ) ";
                    values += "?,?,?) ";

                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("NAMEID", item.NAMEID));
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("TRANS", item.TRANS));

                    cmd.CommandText = sqlCmd + values;

                    // A row count other than one marks the record Error and ends the loop.
                    if (cmd.ExecuteNonQuery() != 1)
                    {
                        item.Status = (int)ImportStatus.Error;
                        item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                        success = false;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Inserts the summary tbl_E_NSLDS row and, in the same call, copies demographic-bound
        /// NSLDS values onto tbl_a_demographic. The INSERT takes REASONCODE from the record and
        /// every tbl_E_NSLDS field of NSLDSData[0], then the record's keys, result flag and
        /// processing date. Non-blank NSLDSData[0] fields tagged for tbl_A_Demographic go into a
        /// separate UPDATE. A failed INSERT sets Error, but the UPDATE is still tried.
        /// </summary>
        private bool AddNSLDSRecord(ISIRDataRL item, IDbCommand cmd)
        {
            bool success = true;

            string components = "insert into tbl_E_NSLDS (";
            string values = " values (";
            string updateDemoValList = "update tbl_a_demographic set ";
            // Keeps column names and values in order so their parameters can be added again after
            // the insert's parameters are cleared.
            var updateDemoValues = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>();

            cmd.Parameters.Clear();

            System.Reflection.FieldInfo[] fields = item.GetType().GetFields();

            foreach (System.Reflection.FieldInfo field in fields)
            {
                object obj = field.GetValue(item);

                foreach (var attribute in System.Attribute.GetCustomAttributes(field))
                {
                    // Only attributes that name tbl_E_NSLDS count, and of those only the
                    // REASONCODE field passes the next test.
                    if ((attribute is DatabaseFieldAttribute) && (attribute as DatabaseFieldAttribute).Table.Equals("tbl_E_NSLDS", StringComparison.OrdinalIgnoreCase))
                    {
                        if ((attribute as DatabaseFieldAttribute).Field.Equals("REASONCODE")) //the NSLDS file lists reason code at the same posision as ISIR file, hence setting the blank information on top of the ISIR reason code for merge. 
                        {
                            if (field.FieldType.Equals(typeof(string)))
                            {
                                if (string.IsNullOrWhiteSpace(obj.ToString()))
                                {
                                    continue;
                                }
                                else
                                {
                                    obj = ((string)obj).Trim();
                                }
                            }
                            else if ((field.FieldType.Equals(typeof(System.DateTime?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))) ||
                                (field.FieldType.Equals(typeof(int?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))))
                            {
                                continue;
                            }

                            components += string.Format("{0},", (attribute as DatabaseFieldAttribute).Field);
                            values += "?,";
                            cmd.Parameters.Add(SchoolDatabase.CreateParameter((attribute as DatabaseFieldAttribute).Field, obj));
                        }
                    }
                }
            }

            // Second pass, over the first NSLDS entry, whose fields can go to either of two
            // tables.
            fields = item.NSLDSData[0].GetType().GetFields();
            foreach (System.Reflection.FieldInfo field in fields)
            {
                object obj = field.GetValue(item.NSLDSData[0]);

                foreach (var attribute in System.Attribute.GetCustomAttributes(field))
                {
                    if ((attribute is DatabaseFieldAttribute) && (attribute as DatabaseFieldAttribute).Table.Equals("tbl_E_NSLDS", StringComparison.OrdinalIgnoreCase))
                    {
                        if (field.FieldType.Equals(typeof(string)))
                        {
                            if (string.IsNullOrWhiteSpace(obj.ToString()))
                            {
                                continue;
                            }
                            else
                            {
                                obj = ((string)obj).Trim();
                            }
                        }
                        else if ((field.FieldType.Equals(typeof(System.DateTime?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))) ||
                            (field.FieldType.Equals(typeof(int?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))))
                        {
                            continue;
                        }

                        components += string.Format("{0},", (attribute as DatabaseFieldAttribute).Field);
                        values += "?,";
                        cmd.Parameters.Add(SchoolDatabase.CreateParameter((attribute as DatabaseFieldAttribute).Field, obj));

                    }
                    else if ((attribute is DatabaseFieldAttribute) && (attribute as DatabaseFieldAttribute).Table.Equals("tbl_A_Demographic", StringComparison.OrdinalIgnoreCase) && (!string.IsNullOrWhiteSpace((string)obj)))
                    {
                        // Demographic values are cast to string, so fields tagged for
                        // tbl_A_Demographic must be strings. Comparing with the bare prefix tells
                        // whether a separator is needed; for example, two fields give "set A = ? ,
                        // B = ? ".
                        if (!updateDemoValList.Equals("update tbl_a_demographic set "))
                        {
                            updateDemoValList += ", ";
                        }

                        updateDemoValList += string.Format("{0} = ? ", (attribute as DatabaseFieldAttribute).Field);
                        updateDemoValues.Add(new System.Collections.Generic.KeyValuePair<string, object>((attribute as DatabaseFieldAttribute).Field, ((string)obj).Trim()));
                    }
                }
            }
            // The INSERT always ends with these five values from the record, so it is valid even
            // when no optional column was collected.
            components += "SSNORIG,NAMEID,TRANS,RESULTSFLAG,PROCDATE ) ";
            values += "?,?,?,?,?) ";

            cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("NAMEID", item.NAMEID));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("TRANS", item.TRANS));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("RESULTSFLAG", item.RESULTSFLAG));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("PROCDATE", item.PROCDATE));

            cmd.CommandText = components + values;

            // A row count other than one sets Error, but the demographic update below still runs.
            if (cmd.ExecuteNonQuery() != 1)
            {
                item.Status = (int)ImportStatus.Error;
                item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                success = false;
            }

            // Runs only when a demographic column was collected; otherwise the text still equals
            // its starting prefix.
            if (!updateDemoValList.Equals("update tbl_a_demographic set "))
            {
                // The insert's parameters are discarded and rebuilt from the saved list, followed
                // by SSNORIG for the WHERE clause.
                cmd.Parameters.Clear();
                updateDemoValList += " WHERE SSNORIG = ? ";
                foreach (var updateDemoValue in updateDemoValues)
                {
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter(updateDemoValue.Key, updateDemoValue.Value));
                }
                cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));
                cmd.CommandText = updateDemoValList;
                if (cmd.ExecuteNonQuery() != 1)
                {
                    item.Status = (int)ImportStatus.Error;
                    item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                    success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Inserts the tbl_E_ISIR row from the record's fields tagged for that table, with REJECTS
        /// and COMMENTS rewritten as comma-separated code lists. No fixed columns are appended, so
        /// the separator is written before each column instead of after it.
        /// </summary>
        private bool AddISIRRecord(ISIRDataRL item, IDbCommand cmd)
        {
            bool success = true;

            string components = "insert into tbl_E_ISIR (";
            string values = " values (";

            cmd.Parameters.Clear();

            System.Reflection.FieldInfo[] fields = item.GetType().GetFields();

            foreach (System.Reflection.FieldInfo field in fields)
            {
                object obj = field.GetValue(item);

                foreach (var attribute in System.Attribute.GetCustomAttributes(field))
                {
                    if ((attribute is DatabaseFieldAttribute) && (attribute as DatabaseFieldAttribute).Table.Equals("tbl_E_ISIR", StringComparison.OrdinalIgnoreCase))
                    {
                        if (field.FieldType.Equals(typeof(string)))
                        {
                            if (string.IsNullOrWhiteSpace(obj.ToString()))
                            {
                                continue;
                            }

                            // REJECTS is not trimmed, which keeps its two-character groups at
                            // their original offsets for ReformatRejects; every other string is
                            // trimmed.
                            if (!(attribute as DatabaseFieldAttribute).Field.Equals("REJECTS"))
                            {
                                obj = ((string)obj).Trim();
                            }
                            // A REJECTS value made only of spaces never reaches this point,
                            // because blank strings are skipped above.
                            if ((attribute as DatabaseFieldAttribute).Field.Equals("REJECTS"))//rejects
                            {
                                obj = ReformatRejects(obj);
                            }
                            else if ((attribute as DatabaseFieldAttribute).Field.Equals("COMMENTS"))//comments
                            {
                                obj = ReformatComments(obj);
                            }
                        }
                        else if ((field.FieldType.Equals(typeof(System.DateTime?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))) ||
                            (field.FieldType.Equals(typeof(int?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))))
                        {
                            continue;
                        }

                        // A column list still equal to its prefix means this is the first column,
                        // so no leading comma is written. For example, two columns give "(A,B" and
                        // "(?,?".
                        if (!components.Equals("insert into tbl_E_ISIR ("))
                        {
                            components += string.Format(",{0}", (attribute as DatabaseFieldAttribute).Field);
                            values += ",?";
                        }
                        else
                        {
                            components += string.Format("{0}", (attribute as DatabaseFieldAttribute).Field);
                            values += "?";
                        }
                        cmd.Parameters.Add(SchoolDatabase.CreateParameter((attribute as DatabaseFieldAttribute).Field, obj));
                    }
                }
            }
            // The lists are closed directly; no key or audit columns are added to this table here.
            components += ") ";
            values += ") ";

            cmd.CommandText = components + values;

            if (cmd.ExecuteNonQuery() != 1)
            {
                item.Status = (int)ImportStatus.Error;
                item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Splits the trimmed comment string into three-character codes joined by commas, so
        /// "012345678" becomes "012,345,678". An empty string gives an empty result. The length
        /// must be a multiple of three: for "01234", Substring(3, 3) runs past the end and throws,
        /// which LoadISIRData catches as a record failure.
        /// </summary>
        private object ReformatComments(object newValue)
        {
            string orig = (string)newValue;
            orig = orig.Trim();
            string valList = string.Empty;

            if (!orig.Equals(string.Empty))
            {
                for (int chr = 0; chr < orig.Length; chr = chr + 3)
                {
                    valList = valList + orig.Substring(chr, 3) + ",";
                }

                // Removes the comma left after the last code.
                valList = string.IsNullOrWhiteSpace(valList) ? string.Empty : valList.TrimEnd(new char[] { ',' });
            }

            return (valList);
        }

        /// <summary>
        /// Splits the untrimmed rejects string into two-character codes joined by commas, stopping
        /// at the first pair of two spaces, so "0105  07" becomes "01,05". Before that stop the
        /// string must have an even length: "010" throws on its last Substring. A leading blank
        /// pair gives an empty result.
        /// </summary>
        private object ReformatRejects(object newValue)
        {
            string orig = (string)newValue;
            string valList = string.Empty;

            if (!orig.Equals(string.Empty))
            {
                for (int chr = 0; chr < orig.Length; chr = chr + 2)
                {
                    if (orig.Substring(chr, 2).Equals("  "))
                    {
                        break;
                    }
                    valList = valList + orig.Substring(chr, 2) + ",";
                }

                // Drops the comma after the last code; when no code was read the result is empty.
                valList = string.IsNullOrWhiteSpace(valList) ? string.Empty : valList.TrimEnd(new char[] { ',' });
            }

            return (valList);
        }

        /// <summary>
        /// Inserts a tbl_E_Demo_History row from the record's fields tagged for that table,
        /// followed by a TYPE column fixed to "S".
        /// </summary>
        private bool AddDemoHistory(ISIRDataRL item, IDbCommand cmd)
        {
            bool success = true;

            string components = "insert into tbl_E_Demo_History (";
            string values = " values (";

            cmd.Parameters.Clear();

            System.Reflection.FieldInfo[] fields = item.GetType().GetFields();

            foreach (System.Reflection.FieldInfo field in fields)
            {
                object obj = field.GetValue(item);

                foreach (var attribute in System.Attribute.GetCustomAttributes(field))
                {
                    if ((attribute is DatabaseFieldAttribute) && (attribute as DatabaseFieldAttribute).Table.Equals("tbl_E_Demo_History", StringComparison.OrdinalIgnoreCase))
                    {
                        if (field.FieldType.Equals(typeof(string)))
                        {
                            if (string.IsNullOrWhiteSpace(obj.ToString()))
                            {
                                continue;
                            }
                            else
                            {
                                obj = ((string)obj).Trim();
                            }
                        }
                        else if ((field.FieldType.Equals(typeof(System.DateTime?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))) ||
                            (field.FieldType.Equals(typeof(int?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))))
                        {
                            continue;
                        }

                        components += string.Format("{0},", (attribute as DatabaseFieldAttribute).Field);
                        values += "?,";
                        cmd.Parameters.Add(SchoolDatabase.CreateParameter((attribute as DatabaseFieldAttribute).Field, obj));
                    }
                }

            }

            // TYPE closes the column list that the last collected field left open with its
            // trailing comma.
            components += "TYPE) ";
            values += "?) ";

            cmd.CommandText = components + values;
            // Added after the command text is set but still last in the collection, which matches
            // TYPE being the final '?'.
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("TYPE", "S"));

            if (cmd.ExecuteNonQuery() != 1)
            {
                item.Status = (int)ImportStatus.Error;
                item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Inserts the tbl_E_EntryISIR row from the fields tagged for that table, then appends TYPE
        /// "S", the worker's ImportID and its file name.
        /// </summary>
        private bool AddEntryISIRRecord(ISIRDataRL item, IDbCommand cmd)
        {
            bool success = true;

            string components = "insert into tbl_E_EntryISIR (";
            string values = " values (";

            cmd.Parameters.Clear();

            System.Reflection.FieldInfo[] fields = item.GetType().GetFields();

            foreach (System.Reflection.FieldInfo field in fields)
            {
                object obj = field.GetValue(item);
                foreach (var attribute in System.Attribute.GetCustomAttributes(field))
                {
                    if ((attribute is DatabaseFieldAttribute) && (attribute as DatabaseFieldAttribute).Table.Equals("tbl_E_EntryISIR", StringComparison.OrdinalIgnoreCase))
                    {
                        if (field.FieldType.Equals(typeof(string)))
                        {
                            if (string.IsNullOrWhiteSpace(obj.ToString()))
                            {
                                continue;
                            }
                            else
                            {
                                obj = ((string)obj).Trim();
                            }
                        }
                        else if ((field.FieldType.Equals(typeof(System.DateTime?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))) ||
                            (field.FieldType.Equals(typeof(int?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))))
                        {
                            continue;
                        }

                        components += string.Format("{0},", (attribute as DatabaseFieldAttribute).Field);
                        values += "?,";
                        cmd.Parameters.Add(SchoolDatabase.CreateParameter((attribute as DatabaseFieldAttribute).Field, obj));
                    }
                }

            }

            // TYPE, IMPORTID and IMPORTFILENAME close the column list in that order, matching the
            // three parameters added after the text is set.
            components += "TYPE,IMPORTID,IMPORTFILENAME) ";
            values += "?,?,?) ";

            cmd.CommandText = components + values;
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("TYPE", "S"));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("IMPORTID", ImportID));
            // The file name is cut to its first 50 characters, so a 64-character name keeps
            // characters 0 to 49; shorter names pass through unchanged.
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("IMPORTFILENAME", string.Format("{0}", ImportFileName.Length > 50 ? ImportFileName.Substring(0, 50) : ImportFileName)));

            if (cmd.ExecuteNonQuery() != 1)
            {
                item.Status = (int)ImportStatus.Error;
                item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Inserts the tbl_E_Parent row from the fields tagged for that table, then TYPE "S" and
        /// audit columns. ADDID and UPDID come from the current principal, and both timestamps come
        /// from the database's Now() instead of parameters.
        /// </summary>
        private bool AddParentRecord(ISIRDataRL item, IDbCommand cmd)
        {
            bool success = true;

            string components = "insert into tbl_E_Parent (";
            string values = " values (";

            cmd.Parameters.Clear();

            System.Reflection.FieldInfo[] fields = item.GetType().GetFields();

            foreach (System.Reflection.FieldInfo field in fields)
            {
                object obj = field.GetValue(item);

                foreach (var attribute in System.Attribute.GetCustomAttributes(field))
                {
                    if ((attribute is DatabaseFieldAttribute) && (attribute as DatabaseFieldAttribute).Table.Equals("tbl_E_Parent", StringComparison.OrdinalIgnoreCase))
                    {
                        if (field.FieldType.Equals(typeof(string)))
                        {
                            if (string.IsNullOrWhiteSpace(obj.ToString()))
                            {
                                continue;
                            }
                            else
                            {
                                obj = ((string)obj).Trim();
                            }
                        }
                        else if ((field.FieldType.Equals(typeof(System.DateTime?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))) ||
                            (field.FieldType.Equals(typeof(int?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))))
                        {
                            continue;
                        }

                        components += string.Format("{0},", (attribute as DatabaseFieldAttribute).Field);
                        values += "?,";
                        cmd.Parameters.Add(SchoolDatabase.CreateParameter((attribute as DatabaseFieldAttribute).Field, obj));
                    }
                }

            }

            components += "TYPE,ADDID,ADDDATETIME,UPDID,UPDDATETIME) ";
            // Now() is written inline, so only three '?' markers follow the collected ones,
            // matching the three parameters added below.
            values += "?,?,Now(),?,Now()) ";

            cmd.CommandText = components + values;
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("TYPE", "S"));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("ADDID", (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("UPDID", (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId));

            if (cmd.ExecuteNonQuery() != 1)
            {
                item.Status = (int)ImportStatus.Error;
                item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Inserts the tbl_E_Student row the same way, with audit columns but no TYPE. A nullable
        /// DateTime or int is left out only when it is null; a set value always formats to
        /// non-blank text, so the result is the same as in the other inserts.
        /// </summary>
        private bool AddStudentRecord(ISIRDataRL item, IDbCommand cmd)
        {
            bool success = true;

            string components = "insert into tbl_E_Student (";
            string values = " values (";

            cmd.Parameters.Clear();

            System.Reflection.FieldInfo[] fields = item.GetType().GetFields();

            foreach (System.Reflection.FieldInfo field in fields)
            {
                object obj = field.GetValue(item);

                foreach (var attribute in System.Attribute.GetCustomAttributes(field))
                {
                    if ((attribute is DatabaseFieldAttribute) && (attribute as DatabaseFieldAttribute).Table.Equals("tbl_E_Student", StringComparison.OrdinalIgnoreCase))
                    {
                        if (field.FieldType.Equals(typeof(string)))
                        {
                            if (string.IsNullOrWhiteSpace(obj.ToString()))
                            {
                                continue;
                            }
                            else
                            {
                                obj = ((string)obj).Trim();
                            }
                        }
                        else if ((field.FieldType.Equals(typeof(System.DateTime?)) && (obj == null)) ||
                                 (field.FieldType.Equals(typeof(int?)) && (obj == null)))
                        {
                            continue;
                        }

                        components += string.Format("{0},", (attribute as DatabaseFieldAttribute).Field);
                        values += "?,";
                        cmd.Parameters.Add(SchoolDatabase.CreateParameter((attribute as DatabaseFieldAttribute).Field, obj));
                    }
                }
            }

            // Audit columns close the list; ADDDATETIME and UPDDATETIME use the database's Now()
            // inline.
            components += "ADDID,ADDDATETIME,UPDID,UPDDATETIME) ";
            values += "?,Now(),?,Now()) ";

            cmd.CommandText = components + values;
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("ADDID", (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("UPDID", (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId));

            if (cmd.ExecuteNonQuery() != 1)
            {
                item.Status = (int)ImportStatus.Error;
                item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Vendor-only import: inserts the single vendor row and, on failure, sets Error with the
        /// vendor-insert message, because AddSchool sets no status itself.
        /// </summary>
        private bool AddSchoolOnly(ISIRDataRL item, IDbCommand cmd)
        {
            bool success;
            success = AddSchool(item.SSNORIG, item.NAMEID, item.TRANS, item.VENDOR, item.HOUSINGCODE, item.ETI, cmd);

            if (!success)
            {
                item.Status = (int)ImportStatus.Error;
                item.RecordError = DataDictionary.GetText("A.M.ERR_INS_VEN_REC_IN_DB");
            }
            return success;
        }

        /// <summary>
        /// Inserts one tbl_E_Vendor row with TYPE "S"; the caller supplies every other value.
        /// housingCode and eti are trimmed, so they must not be null. Returns false, without
        /// touching any status, when the row count is not one.
        /// </summary>
        private bool AddSchool(string ssnOrig, string nameID, string transaction, string schoolCode, string housingCode, string eti, IDbCommand cmd)
        {
            bool success = true;

            // The column list and its seven markers are fixed, so the seven parameters below must
            // stay in this order.
            string components = "INSERT into tbl_E_Vendor (SSNORIG, NAMEID, TRANS, VENDOR, TYPE, HOUSINGCODE, ETI)";
            string values = " values (?,?,?,?,?,?,?)";

            cmd.Parameters.Clear();
            cmd.CommandText = components + values;

            cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", ssnOrig));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("NAMEID", nameID));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("TRANS", transaction));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("VENDOR", schoolCode));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("TYPE", "S"));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("HOUSINGCODE", housingCode.Trim()));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("ETI", eti.Trim()));

            if (cmd.ExecuteNonQuery() != 1)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Inserts a new tbl_a_demographic row, then its tbl_A_UserDatabase row. Columns come from
        /// fields tagged for tbl_A_Demographic, but both column and parameter names are the C#
        /// field names, not the attribute's Field, so field names must match the table. Derived
        /// columns follow: ATBCODE and HAS_ATB from GRADFLAG, then HAS_NSLDS, PELLSTAT,
        /// ACTIVETRANS, TRANS, SOURCE "I", the FTRANSNO string and audit columns.
        /// </summary>
        private bool AddDemoRecord(ISIRDataRL item, IDbCommand cmd)
        {
            bool success = true;

            // Every position starts as 'N'. When a column changes, UpdateDemoRecord later sets
            // that column's position to 'Y' through SetFTransNumber.
            string ftransno = "NNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNN";
            string components = "insert into tbl_a_demographic (";
            string values = " values (";
            cmd.Parameters.Clear();

            System.Reflection.FieldInfo[] fields = item.GetType().GetFields();
            foreach (System.Reflection.FieldInfo field in fields)
            {
                object obj = field.GetValue(item);

                foreach (var attribute in System.Attribute.GetCustomAttributes(field))
                {
                    if ((attribute is DatabaseFieldAttribute) && (attribute as DatabaseFieldAttribute).Table.Equals("tbl_A_Demographic", StringComparison.OrdinalIgnoreCase))
                    {
                        if (field.FieldType.Equals(typeof(string)))
                        {
                            if (string.IsNullOrWhiteSpace(obj.ToString()))
                            {
                                continue;
                            }
                            else
                            {
                                obj = ((string)obj).Trim();
                            }
                        }
                        else if ((field.FieldType.Equals(typeof(System.DateTime?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))) ||
                            (field.FieldType.Equals(typeof(int?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))))
                        {
                            continue;
                        }

                        // field.Name, not the attribute's Field, names both the column and the
                        // parameter here.
                        components += string.Format("{0},", field.Name);
                        values += "?,";
                        cmd.Parameters.Add(SchoolDatabase.CreateParameter(field.Name, obj));
                    }
                }
            }

            bool addedATB = false;
            // GRADFLAG maps to ATBCODE as "1" to "06", "2" to "07" and "3" to "04". Any other
            // value, including empty, adds neither ATBCODE nor HAS_ATB. GRADFLAG must not be null.
            if (item.GRADFLAG.Equals("1"))
            {
                components += "ATBCODE,";
                values += "?,";
                cmd.Parameters.Add(SchoolDatabase.CreateParameter("ATBCODE", "06"));
                addedATB = true;
            }
            else if (item.GRADFLAG.Equals("2"))
            {
                components += "ATBCODE,";
                values += "?,";
                cmd.Parameters.Add(SchoolDatabase.CreateParameter("ATBCODE", "07"));
                addedATB = true;
            }
            else if (item.GRADFLAG.Equals("3"))
            {
                components += "ATBCODE,";
                values += "?,";
                cmd.Parameters.Add(SchoolDatabase.CreateParameter("ATBCODE", "04"));
                addedATB = true;
            }

            if (addedATB)
            {
                components += "HAS_ATB, ";
                values += "?,";
                cmd.Parameters.Add(SchoolDatabase.CreateParameter("HAS_ATB", true));
            }

            // HAS_NSLDS is set only when NSLDS import is on and the result flag is "1" or "5";
            // here it does not depend on NSLDSTRANNUM.
            if ((ImportNSLDSData) && 
                (item.RESULTSFLAG.Equals(((int)ResultsFlags.MATCHED).ToString()) || 
                item.RESULTSFLAG.Equals(((int)ResultsFlags.REAL_TIME).ToString())))
            {
                components += "HAS_NSLDS, ";
                values += "?,";
                cmd.Parameters.Add(SchoolDatabase.CreateParameter("HAS_NSLDS", true));
            }

            // A VERIFFLAG of "Y" starts PELLSTAT as "W"; otherwise the column is left out.
            if (item.VERIFFLAG.Equals("Y"))
            {
                components += "PELLSTAT, ";
                values += "?,";
                cmd.Parameters.Add(SchoolDatabase.CreateParameter("PELLSTAT", "W"));
            }

            // A record with an EFC becomes the active transaction, so ACTIVETRANS takes the
            // record's TRANS.
            if (item.EFC != null)
            {
                components += "ACTIVETRANS, ";
                values += "?,";
                cmd.Parameters.Add(SchoolDatabase.CreateParameter("ACTIVETRANS", item.TRANS));
            }

            // TRANS is always written, as the last derived column before the fixed audit tail.
            components += "TRANS, ";
            values += "?,";
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("TRANS", item.TRANS));

            components += "SOURCE,FTRANSNO,ADDID,ADDDATETIME,UPDID,UPDDATETIME) ";
            values += "?,?,?,Now(),?,Now()) ";

            cmd.CommandText = components + values;
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("SOURCE", "I"));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("FTRANSNO", ftransno));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("ADDID", (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("UPDID", (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId));

            // Only a successful demographic insert goes on to the user-database row, and that
            // call's result becomes this method's result.
            if (cmd.ExecuteNonQuery() != 1)
            {
                item.Status = (int)ImportStatus.Error;
                item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                success = false;
            }
            else
            {
                success = AddUserDatabaseRecord(item, cmd);
            }
            return success;
        }

        /// <summary>
        /// Adds the user database record that every student of the demographic table has, unless it is there
        /// </summary>
        private bool AddUserDatabaseRecord(ISIRDataRL item, IDbCommand cmd)
        {
            // The count from ExecuteScalar is converted with Convert.ToInt32; any count above zero
            // returns true at once without touching Status.
            cmd.Parameters.Clear();
            cmd.CommandText = "SELECT COUNT(*) FROM tbl_A_UserDatabase WHERE SSNORIG = ?";
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));
            if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
            {
                return true;
            }

            cmd.Parameters.Clear();
            cmd.CommandText = "INSERT INTO tbl_A_UserDatabase (SSNORIG, ADDID, ADDDATETIME, UPDID, UPDDATETIME) VALUES (?, ?, Now(), ?, Now())";
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("ADDID", (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("UPDID", (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId));
            // A failed insert sets Error and the shared database error text, which makes
            // AddDemoRecord and the whole record fail.
            if (cmd.ExecuteNonQuery() != 1)
            {
                item.Status = (int)ImportStatus.Error;
                item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used for an existing demographic row when UpdateDemo is off. It advances ACTIVETRANS and
        /// TRANS when the record is newer and fills a blank NAMEID, leaving every other column
        /// alone. The row for SSNORIG must exist, because Rows[0] is read directly. When nothing
        /// qualifies, no UPDATE runs and true is returned.
        /// </summary>
        private bool UpdateTransData(ISIRDataRL item, IDbCommand cmd)
        {
            bool success = true;
            DataTable demo = new DataTable();
            cmd.CommandText = "select * from tbl_a_demographic where ssnorig = ?";
            cmd.Parameters.Clear();
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));
            demo.Load(cmd.ExecuteReader());

            // A NULL column comes back as DBNull, whose ToString() is empty, so each of these
            // strings is empty for a NULL value.
            string activetranid = demo.Rows[0]["ACTIVETRANID"] == null ? string.Empty : demo.Rows[0]["ACTIVETRANID"].ToString();
            string activetrans = demo.Rows[0]["ACTIVETRANS"] == null ? string.Empty : demo.Rows[0]["ACTIVETRANS"].ToString();
            string nameid = demo.Rows[0]["NAMEID"] == null ? string.Empty : demo.Rows[0]["NAMEID"].ToString();

            string sqlCmd = "update tbl_a_demographic set ";
            cmd.Parameters.Clear();

            // ACTIVETRANS moves only for a record with an EFC, only while ACTIVETRANID is blank,
            // and only when the stored number is blank or smaller. For example, stored "02" and
            // record TRANS "03" compare 2 < 3 and update; stored "03" does not. Both are parsed as
            // Int16, so non-numeric text throws.
            if (item.EFC != null && string.IsNullOrWhiteSpace(activetranid))
            {
                if (string.IsNullOrWhiteSpace(activetrans) || (Convert.ToInt16(activetrans) < Convert.ToInt16(item.TRANS)))
                {
                    sqlCmd += "ACTIVETRANS = ?, ";
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("ACTIVETRANS", item.TRANS));
                }
            }


            string trans = demo.Rows[0]["TRANS"] == null ? string.Empty : demo.Rows[0]["TRANS"].ToString();

            // TRANS follows the same higher-number rule without the EFC and ACTIVETRANID
            // conditions.
            if (string.IsNullOrWhiteSpace(trans) || Convert.ToInt16(trans) < Convert.ToInt16(item.TRANS))
            {
                sqlCmd += "TRANS = ?, ";
                cmd.Parameters.Add(SchoolDatabase.CreateParameter("TRANS", item.TRANS));
            }

            // NAMEID is filled only when the stored one is blank; this method never overwrites an
            // existing NAMEID.
            if (string.IsNullOrWhiteSpace(nameid))
            {
                sqlCmd += "NAMEID = ?, ";
                cmd.Parameters.Add(SchoolDatabase.CreateParameter("NAMEID", item.NAMEID));
            }

            // An unchanged prefix means no column qualified, so the statement is skipped instead
            // of running with an empty SET list.
            if (!sqlCmd.Equals("update tbl_a_demographic set "))
            {
                sqlCmd += "UPDID = ?, UPDDATETIME = Now() where SSNORIG = ?";
                cmd.CommandText = sqlCmd;

                cmd.Parameters.Add(SchoolDatabase.CreateParameter("UPDID", (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId));
                cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));

                if (cmd.ExecuteNonQuery() != 1)
                {
                    item.Status = (int)ImportStatus.Error;
                    item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Rewrites an existing tbl_a_demographic row from the record. Each tagged field whose
        /// trimmed value differs from the stored one is set, and each changed column sets its
        /// FTRANSNO position to 'Y'. It then applies ATB, PELLSTAT, ACTIVETRANS, TRANS and
        /// HAS_NSLDS rules that only add or advance values. The row must exist with non-null
        /// FTRANSNO and HAS_ATB, because both are cast directly.
        /// </summary>
        private bool UpdateDemoRecord(ISIRDataRL item, IDbCommand cmd)
        {
            // Replaced straight away by the stored FTRANSNO below, so the stored flags are kept
            // and only added to.
            string ftransno = "NNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNN";
            bool success = true;
            DataTable demo = new DataTable();
            cmd.CommandText = "select * from tbl_a_demographic where ssnorig = ?";
            cmd.Parameters.Clear();
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));
            demo.Load(cmd.ExecuteReader());
            ftransno = (string)demo.Rows[0]["FTRANSNO"];
            string sqlCmd = "update tbl_a_demographic set ";
            cmd.Parameters.Clear();

            System.Reflection.FieldInfo[] fields = item.GetType().GetFields();
            foreach (System.Reflection.FieldInfo field in fields)
            {
                object obj = field.GetValue(item);

                // SSNORIG is the WHERE key and never appears in the SET list.
                if (!field.Name.Equals("SSNORIG"))
                {
                    foreach (var attribute in System.Attribute.GetCustomAttributes(field))
                    {
                        if ((attribute is DatabaseFieldAttribute) && (attribute as DatabaseFieldAttribute).Table.Equals("tbl_A_Demographic", StringComparison.OrdinalIgnoreCase))
                        {
                            // The stored value is read from the column named after the field, so
                            // field names must match column names, as in AddDemoRecord.
                            object oldValue = demo.Rows[0][field.Name];
                            if (field.FieldType.Equals(typeof(string)))
                            {
                                // A blank incoming string never clears a stored value; it is
                                // skipped.
                                if (string.IsNullOrWhiteSpace(obj.ToString()))
                                {
                                    continue;
                                }
                                else
                                {
                                    obj = ((string)obj).Trim();

                                    // A stored NULL is compared as an empty string and stored text
                                    // is trimmed, so spacing differences alone cause no update.
                                    // For example, stored "ABC  " and incoming " ABC" are equal.
                                    if (oldValue.Equals(System.DBNull.Value))
                                    {
                                        oldValue = string.Empty;
                                    }
                                    else
                                    {
                                        oldValue = ((string)oldValue).Trim();
                                    }
                                }
                            }
                            else if ((field.FieldType.Equals(typeof(System.DateTime?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))) ||
                                (field.FieldType.Equals(typeof(int?)) && ((obj == null) || string.IsNullOrWhiteSpace(obj.ToString()))))
                            {
                                continue;
                            }

                            // A value is compared only when the stored one is NULL or has the same
                            // runtime type. An incoming int against a stored Int16 is skipped, and
                            // an incoming non-string against a stored NULL is always written.
                            if (oldValue.Equals(System.DBNull.Value) || obj.GetType() == oldValue.GetType())
                            {
                                if (!(obj.Equals(oldValue)))
                                {
                                    sqlCmd += string.Format("{0} = ?,", field.Name);
                                    cmd.Parameters.Add(SchoolDatabase.CreateParameter(field.Name, obj));

                                    // Marks this column's position in FTRANSNO; the map from
                                    // column name to position comes from the module constants.
                                    SetFTransNumber(field.Name, ref ftransno);
                                }
                            }
                        }
                    }
                }
            }

            // ATB columns are written only while HAS_ATB is false, so an existing ATBCODE is not
            // replaced; the mapping is the same as in AddDemoRecord.
            if (!(bool)demo.Rows[0]["HAS_ATB"])
            {
                bool addedATB = false;
                if (item.GRADFLAG.Equals("1"))
                {
                    sqlCmd += "ATBCODE = ?,";
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("ATBCODE", "06"));
                    addedATB = true;
                }
                else if (item.GRADFLAG.Equals("2"))
                {
                    sqlCmd += "ATBCODE = ?,";
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("ATBCODE", "07"));
                    addedATB = true;
                }
                else if (item.GRADFLAG.Equals("3"))
                {
                    sqlCmd += "ATBCODE = ?,";
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("ATBCODE", "04"));
                    addedATB = true;
                }

                if (addedATB)
                {
                    sqlCmd += "HAS_ATB = ?, ";
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("HAS_ATB", true));
                }
            }

            if (item.VERIFFLAG.Equals("Y"))
            {
                // PELLSTAT is set to "W" only when it is NULL or blank. The DBNull test comes
                // first, so the string cast never sees DBNull.
                if (System.DBNull.Value.Equals(demo.Rows[0]["PELLSTAT"]) || string.IsNullOrWhiteSpace((string)demo.Rows[0]["PELLSTAT"]))
                {
                    sqlCmd += "PELLSTAT = ?, ";
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("PELLSTAT", "W"));
                }
            }

            // Reads NULL as empty and applies the same ACTIVETRANS rule as UpdateTransData.
            string activetranid = demo.Rows[0]["ACTIVETRANID"] == null ? string.Empty : demo.Rows[0]["ACTIVETRANID"].ToString();
            string activetrans = demo.Rows[0]["ACTIVETRANS"] == null ? string.Empty : demo.Rows[0]["ACTIVETRANS"].ToString();

            if (item.EFC != null && string.IsNullOrWhiteSpace(activetranid))
            {
                if (string.IsNullOrWhiteSpace(activetrans) || (Convert.ToInt16(activetrans) < Convert.ToInt16(item.TRANS)))
                {
                    sqlCmd += "ACTIVETRANS = ?, ";
                    cmd.Parameters.Add(SchoolDatabase.CreateParameter("ACTIVETRANS", item.TRANS));
                }
            }

            string trans = demo.Rows[0]["TRANS"] == null ? string.Empty : demo.Rows[0]["TRANS"].ToString();

            // TRANS only moves forward: it is written when the stored value is blank or the
            // record's number is higher.
            if (string.IsNullOrWhiteSpace(trans) || Convert.ToInt16(trans) < Convert.ToInt16(item.TRANS))
            {
                sqlCmd += "TRANS = ?, ";
                cmd.Parameters.Add(SchoolDatabase.CreateParameter("TRANS", item.TRANS));
            }

            //Only update if there's the data
            if (ImportNSLDSData && !string.IsNullOrWhiteSpace(item.NSLDSTRANNUM))
            {
                // HAS_NSLDS is set when the record's NSLDSTRANNUM is newer than the stored
                // NSLDSTrans, or none is stored, and the result flag is "1" or "5". This method
                // never resets it to false.
                if (string.IsNullOrWhiteSpace(item.NSLDSTrans) || (Convert.ToInt16(item.NSLDSTrans) < Convert.ToInt16(item.NSLDSTRANNUM)))
                {
                    if (item.RESULTSFLAG.Equals(((int)ResultsFlags.MATCHED).ToString()) || item.RESULTSFLAG.Equals(((int)ResultsFlags.REAL_TIME).ToString()))
                    {
                        sqlCmd += "HAS_NSLDS = ?, ";
                        cmd.Parameters.Add(SchoolDatabase.CreateParameter("HAS_NSLDS", true));
                    }
                }
            }

            // The fixed tail always writes FTRANSNO, UPDID and the timestamp. This keeps the
            // statement valid when no field changed and closes the trailing comma left by every
            // earlier fragment.
            sqlCmd += "FTRANSNO = ?, UPDID = ?, UPDDATETIME = Now() where SSNORIG = ?";
            cmd.CommandText = sqlCmd;

            // These three come after all SET parameters, in the order of their markers in the
            // tail.
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("FTRANSNO", ftransno));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("UPDID", (System.Threading.Thread.CurrentPrincipal as SecurityAccess)?.UserId));
            cmd.Parameters.Add(SchoolDatabase.CreateParameter("SSNORIG", item.SSNORIG));

            if (cmd.ExecuteNonQuery() != 1)
            {
                item.Status = (int)ImportStatus.Error;
                item.RecordError = DataDictionary.GetText("A.M.ERR_UPD_DB");
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Sets the character at the position mapped to the column name to 'Y'; for example, a map
        /// entry of 3 turns "NNNNN" into "NNNYN". If the module constant is missing, the string is
        /// left unchanged. A name missing from the map throws KeyNotFoundException and a position
        /// past the end throws too; LoadISIRData treats either as a failed record.
        /// </summary>
        private void SetFTransNumber(string name, ref string valueFTrans)
        {
            System.Collections.Generic.Dictionary<string, int> dicFields = new System.Collections.Generic.Dictionary<string, int>();
            dicFields = (System.Collections.Generic.Dictionary<string, int>)Constants.GetModuleConstant<System.Collections.Generic.Dictionary<string, int>>("B", "FTRANSNO");

            if (dicFields != null)
            {
                int number = dicFields[name];
                char[] chars = valueFTrans.ToCharArray();
                chars[number] = 'Y';
                valueFTrans = new string(chars);
            }
        }

        #endregion Private Methods
    }
}
