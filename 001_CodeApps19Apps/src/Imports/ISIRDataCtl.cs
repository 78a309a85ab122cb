/*
 * Imports a fixed-length ISIR file: the first record is read as a query header and every later
 * record as an ISIRDataRL, and StartImport sends them through a chain of workers (the file reader,
 * a ProcessImportItem holding the existing key table and the duplicate prompt, a DomainWorker and
 * a PrintRecordWorker). Before any worker starts, the controller loads DataTable lookups from the
 * school database (student/vendor keys, demographic rows and SSNs, NSLDS keys, vendor keys and,
 * optionally, ISIR rows). Worker_ItemComplete reads and extends these tables as each record
 * completes, so later records in the same file see earlier ones. When CompareWithDemo or
 * IdentifyActivatedTransactions is set, differences between stored values and the file are written
 * to an in-memory report stream that is handed to the print worker. A duplicate prompt whose
 * discontinue option is chosen makes the next completed item cancel the import.
 */
using FileHelpers;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
  public class ISIRDataCtl : ImportControllerBase
  {
    /// <summary>
    /// Keys (SSNORIG, NAMEID, TRANS, VENDOR) of existing student transactions joined to their
    /// vendor. The same table object is passed to ProcessImportItem, and it gains a row for each
    /// new key as records complete.
    /// </summary>
    private DataTable lookupData;
    /// <summary>
    /// Only the SSNORIG of each demographic row. It is loaded once and then extended with each new
    /// SSN from the file, and it decides DemoExists.
    /// </summary>
    private DataTable lookupDemoData;
    /// <summary>
    /// Full demographic rows keyed by SSNORIG. They supply the stored values compared against the
    /// file, the active transaction and the HAS_ flags. New students from the file are added here
    /// in memory only.
    /// </summary>
    private DataTable lookupDemo;
    /// <summary>
    /// NSLDS keys (SSNORIG, NAMEID) with their TRANS. They are loaded on the first LoadNSLDSData
    /// call and extended in memory afterwards.
    /// </summary>
    private DataTable lookupNSLDS;
    /// <summary>
    /// ISIR rows keyed by SSNORIG, NAMEID and TRANS, with EFC and NSLDSMATCH. They are loaded and
    /// read only when IdentifyActivatedTransactions is set.
    /// </summary>
    private DataTable lookupISIR;
    /// <summary>
    /// Distinct vendor keys. A record whose key is already here, or was added by an earlier record,
    /// is flagged NewVendorOnly.
    /// </summary>
    private DataTable lookupVendor;
    /// <summary>
    /// Report buffer. It stays null unless CompareWithDemo or IdentifyActivatedTransactions is set,
    /// and it is handed to the print worker either way.
    /// </summary>
    private MemoryStream reportData;
    private StreamWriter reportStreamWriter;
    /// <summary>
    /// Set by the first RecordType call. Nothing in this class resets it, so one instance reads one
    /// file.
    /// </summary>
    private bool headerProcessed;
    string rule = string.Empty;

    public string ImportID { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;

    public bool PromptForDups { get; set; }

    public bool ImportNSLDSData { get; set; }

    public bool IdentifyActivatedTransactions { get; set; }

    public bool IdentifyISIRsWithExistingPkgDlPellTEACHRecords { get; set; }

    public bool CompareWithDemo { get; set; }

    public bool UpdateDemo { get; set; }

    /// <summary>
    /// Set by the duplicate prompt's discontinue option. Once it is true, Worker_ItemComplete
    /// cancels on the next completed item.
    /// </summary>
    public bool Discontinue { get; set; }

    /// <summary>
    /// Re-exposes the base value. When it is empty, StartImport uses "ArchiveFile" as FileName and
    /// GetDisplayStats omits the processed-file line.
    /// </summary>
    public string ImportFileName
    {
      get { return base.ImportFileName; }
      set { base.ImportFileName = value; }
    }

    public override void StartImport()
    {
      // The two layouts the reader can produce; RecordType picks one of them per line.
      Type[] recordTypes = new Type[]
      {
        typeof(ISIRQueryHeaderRL),
        typeof(ISIRDataRL)
      };

      FixedLengthMuliRecordFileReader fileReader = new FixedLengthMuliRecordFileReader(ImportFile, recordTypes, RecordType);
      Workers.Add(fileReader);

      // Both are filled by ValidateFile through ref, and totalLength counts the header line too.
      int invalidLength = 0;
      int totalLength = 0;
      // A timestamp to the second that the domain worker and the report share as this run's id.
      // Two runs started in the same second get the same id.
      ImportID = DateTime.Now.ToString("yyyyMMddHHmmss");

      if (string.IsNullOrEmpty(ImportFileName))
      {
        FileName = "ArchiveFile";
      }
      else
      {
        FileName = Path.GetFileName(ImportFileName);
      }

      if (fileReader.ValidateFile(ref invalidLength, ref totalLength))
      {
        // For example, a header plus 250 data lines gives totalLength 251 and RecordsInFile 250.
        RecordsInFile = totalLength - 1; //the header is not counted in the report as an actual record
        Progress.Report(new ProgressEventArgs(0, RecordsInFile, true));
        // The lookups must exist before the workers start, because Worker_ItemComplete reads them
        // without null checks. Called here with no item, LoadDemoData loads both demographic
        // tables.
        LoadData();
        LoadDemoData();

        if (CompareWithDemo || IdentifyActivatedTransactions)
        {
          // The writer exists only under these two options, and SaveReportData is called only
          // under the same condition.
          reportData = new MemoryStream();
          reportStreamWriter = new StreamWriter(reportData);
        }

        if (IdentifyActivatedTransactions)
        {
          // lookupISIR stays null otherwise. SetActiveTransactionData, which reads it, runs only
          // under this same flag.
          LoadISIRData();
        }

        // This first call only loads the table. The empty arguments are ignored because
        // lookupNSLDS is still null.
        LoadNSLDSData("", "", "");
        LoadVendorData();

        // The duplicate key columns match lookupData's primary key.
        ProcessImportItem processItem = new ProcessImportItem(lookupData, new string[]{"SSNORIG", "NAMEID", "TRANS", "VENDOR"}, PromptForDups);

        processItem.PromptForDuplicates += DuplicateFound;
        Workers.Add(processItem);

        Workers.Add(new DomainWorker(this.FileName));

        // reportData may still be null here when neither report option is set.
        PrintRecordWorker reportWorker = new PrintRecordWorker(ApplicationObjects.DataDictionary.GetText("A.L.ISIRDATAREPORT"), ImportID, reportData);

        reportWorker.FileName = FileName;
        // GetWorker must return the DomainWorker added just above. The option flags are copied
        // onto it and onto the report worker before any worker runs.
        SetDefaults((DomainWorker)GetWorker(ImportEnums.ProcessWorkers.Import), reportWorker);

        Workers.Add(reportWorker);
        StartAllWorkers();
      }
      else
      {
        ImportResult = false;
        // The message receives the stream's byte length and invalidLength + 2.
        OnImportError(string.Format(ApplicationObjects.DataDictionary.GetText("*.M.INVALID_RECORD_LENGTH(2)"), ImportFile.BaseStream.Length, (invalidLength + 2)));
      }
    }

    /// <summary>
    /// Runs once per item per worker, and all branches end in the base handler. Only successful
    /// data items from worker 1 update the lookup tables.
    /// </summary>
    protected override void Worker_ItemComplete(object sender, ProcessWorkerItemEventArgs<ImportRecordLayoutBase> e)
    {
      if (Discontinue)
      {
        // After a discontinue, the first completion from any worker other than 999 shrinks
        // RecordsInFile to the records counted so far, so the summary matches the partial run. It
        // then cancels.
        if ((sender as ProcessWorker).ID != 999)
        {
          RecordsInFile = SkippedRecords + Accepted + RejectedRecords;
          this.Cancel();
        }
      }
      else if (e.Item is ISIRQueryHeaderRL && (sender as ProcessWorker).ID != 999) // marked for deletion.  Otherwise the list has to be parsed putting 999 at the beginning.
      {
        // Header items jump straight to worker 999 from any other worker. Data items continue
        // along the normal chain.
        e.RouteTo = 999;
      }
      else if ((sender as ProcessWorker).ID == 1)
      {
        if (e.Success)
        {
          ISIRDataRL item = (ISIRDataRL)e.Item;

          // Registering the key here means a later record in this file with the same four values
          // is found in lookupData.
          if (lookupData.Rows.Find(new string[] { item.SSNORIG, item.NAMEID, item.TRANS, item.VENDOR }) == null)
          {
            DataRow row = lookupData.NewRow();

            row["SSNORIG"] = item.SSNORIG;
            row["NAMEID"] = item.NAMEID;
            row["TRANS"] = item.TRANS;
            row["VENDOR"] = item.VENDOR;
            lookupData.Rows.Add(row);
          }

          // Only items whose Status equals 999 get the demographic, NSLDS and vendor steps below.
          if (item.Status.Equals(999))
          {
            // DemoExists is fixed before LoadDemoData adds a new student. As a result, a student
            // first seen in this file is never written to the report.
            bool demoExists = (item.DemoExists = lookupDemoData.Rows.Find(item.SSNORIG) != null);

            if (demoExists)
            {
              if (CompareWithDemo)
              {
                SetCurrentItemDemoData(item);
              }

              if (IdentifyActivatedTransactions)
              {
                SetActiveTransactionData(item);
              }

              if (IdentifyISIRsWithExistingPkgDlPellTEACHRecords)
              {
                GetHasFlags(item);
              }

              // A known key copies its TRANS. Otherwise, a record carrying NSLDS data adds its key
              // with NSLDSTRANNUM, so a later record for the same SSNORIG and NAMEID gets that
              // value. For example, the first record adds (S, N, "02") and the second gets
              // NSLDSTrans "02".
              if (lookupNSLDS.Rows.Count > 0 && lookupNSLDS.Rows.Find(new object[] { item.SSNORIG, item.NAMEID }) != null)
              {
                item.NSLDSTrans = lookupNSLDS.Rows.Find(new object[] { item.SSNORIG, item.NAMEID }).Field<string>("TRANS");
              }
              else if (item.NSLDSData != null)
              {
                LoadNSLDSData(item.SSNORIG, item.NAMEID, item.NSLDSTRANNUM);
              }

              // The first record with an unknown vendor key adds it and keeps its NewVendorOnly
              // value. Any later record with the same SSNORIG, NAMEID and TRANS, or one already in
              // tbl_E_Vendor, is set true.
              if (lookupVendor.Rows.Count > 0 && lookupVendor.Rows.Find(new object[] { item.SSNORIG, item.NAMEID, item.TRANS }) != null)
              {
                item.NewVendorOnly = true;
              }
              else
              {
                DataRow row = lookupVendor.NewRow();

                row["SSNORIG"] = item.SSNORIG;
                row["NAMEID"] = item.NAMEID;
                row["TRANS"] = item.TRANS;
                lookupVendor.Rows.Add(row);
              }
            }
            else // new demo record will be added
            {
              // Adds the student to lookupDemo and lookupDemoData, so later records with the same
              // SSN take the branch above.
              LoadDemoData(item);

              if (lookupNSLDS.Rows.Count > 0 && lookupNSLDS.Rows.Find(new object[] { item.SSNORIG, item.NAMEID }) != null)
              {
                item.NSLDSTrans = lookupNSLDS.Rows.Find(new object[] { item.SSNORIG, item.NAMEID }).Field<string>("TRANS");
              }
              else if (item.NSLDSData != null)
              {
                LoadNSLDSData(item.SSNORIG, item.NAMEID, item.NSLDSTRANNUM);
              }

              if (lookupVendor.Rows.Count > 0 && lookupVendor.Rows.Find(new object[] { item.SSNORIG, item.NAMEID, item.TRANS }) != null)
              {
                item.NewVendorOnly = true;
              }
              else
              {
                DataRow row = lookupVendor.NewRow();

                row["SSNORIG"] = item.SSNORIG;
                row["NAMEID"] = item.NAMEID;
                row["TRANS"] = item.TRANS;
                lookupVendor.Rows.Add(row);
              }
            }

            if (CompareWithDemo || IdentifyActivatedTransactions)
            {
              // DemoExists still holds the value from before LoadDemoData ran, so only students
              // already on file are reported.
              if (item.DemoExists)
              {
                SaveReportData(item);
              }
            }
          }
        }
      }

      // Every item reaches the base handler after the bookkeeping above, including header and
      // discontinued items.
      base.Worker_ItemComplete(sender, e);
    }

    /// <summary>
    /// Builds an outcome line, an optional processed-file line, then the skipped and data record
    /// counts. After a discontinue, the data count is skipped + accepted + rejected rather than the
    /// file's record count.
    /// </summary>
    protected override string GetDisplayStats()
    {
      StringBuilder returnValue = new StringBuilder();

      // Cancellation is checked first, so a cancelled run is never shown as terminated, even when
      // ImportResult is false.
      if (CancelSource.IsCancellationRequested)
      {//Cancelled
        returnValue.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultCancelled"));//run the risk of being "Completed" if it finished before it was processed;
      }
      else
      {
        if (!ImportResult)//Stopped, with error message
        {
          returnValue.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultTerminated(2)"));
        }
        else//Completed
        {
          returnValue.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultComplete"));
        }
      }

      returnValue.AppendLine(); // blank line before records processed, so you can see that both lines belong together

      if (!string.IsNullOrEmpty(ImportFileName))
      {
        returnValue.Append(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultProcessed(1)"), RecordsInFile, ImportFileName)).AppendLine();
      }

      returnValue.Append(string.Format("{0}: {1}", ApplicationObjects.DataDictionary.GetText("*.L.SKIPPEDRECORDS"), Convert.ToString(SkippedRecords))).AppendLine();
      returnValue.Append(string.Format("{0}: {1}", ApplicationObjects.DataDictionary.GetText("*.L.DATARECORDS"), Convert.ToString(RecordsInFile))).AppendLine();

      return returnValue.ToString();
    }

    protected override void Dispose(bool disposing)
    {
      // Any exception raised while disposing is logged and swallowed. If an earlier Dispose call
      // throws, base.Dispose is not reached.
      try
      {
        if (!(DisposedValue) && (disposing))
        {
          // Free other state (managed objects).
          lookupData?.Dispose();
          lookupDemo?.Dispose();
          lookupDemoData?.Dispose();
          lookupNSLDS?.Dispose();
          lookupVendor?.Dispose();
          lookupISIR?.Dispose();
          reportData?.Dispose();
          reportStreamWriter?.Dispose();
        }
        base.Dispose(disposing);
      }
      catch (Exception ex)
      {
        ApplicationObjects.Logger.LogException(ex);
      }
    }

    private void SaveReportData(ISIRDataRL item)
    {
      // Set by any difference line, not only SSN or name changes. It decides whether the closing
      // divider is written.
      bool ssnOrNameChanged = false;
      // Column widths: labels take 24 characters and stored values 35, so the file's value starts
      // after 59 characters.
      int strlen1 = 24;
      int strlen2 = 35;

      // The heading line for each student is the formatted SSN (24), NAMEID (9), current active
      // transaction (26), NAMEID again (9), then the file's TRANS. It is written even when no
      // difference line follows.
      reportStreamWriter.WriteLine(string.Format("{0}{1}{2}{3}{4}", Genlib.FormatSSN(item.SSNORIG).PadRight(strlen1), item.NAMEID.PadRight(9, ' '), item.CurrentActiveTransaction.PadRight(26, ' '), item.NAMEID.PadRight(9, ' '), item.TRANS));
      reportStreamWriter.Flush();

      // Stored values come from SetCurrentItemDemoData. Most of them are turned into empty strings
      // rather than null, so the null checks below skip only the raw fields (CurrentSSN,
      // CitizenshipStatus, DependencyStatus).
      if (CompareWithDemo && item.DemoExists)
      {
        // The stored value is compared with the trimmed file value, but the untrimmed file value
        // is printed.
        if (!(item.LastName == null) && !item.LastName.Equals(item.NAMEL.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.NAMEL").PadRight(strlen1, ' '), item.LastName.PadRight(strlen2, ' '), item.NAMEL));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        if (!(item.FirstName == null) && !item.FirstName.Equals(item.NAMEF.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.NAMEF").PadRight(strlen1), item.FirstName.PadRight(strlen2), item.NAMEF));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        if (!(item.MiddleInitial == null) && !item.MiddleInitial.Equals(item.NAMEM.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.NAMEM").PadRight(strlen1), item.MiddleInitial.PadRight(strlen2), item.NAMEM));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        if (!(item.PermanentAddress == null) && !item.PermanentAddress.Equals(item.PADDRESS.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.PADDRESS(1)").PadRight(strlen1), item.PermanentAddress.PadRight(strlen2), item.PADDRESS));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        if (!(item.PermanentCity == null) && !item.PermanentCity.Equals(item.PCITY.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.PCITY(1)").PadRight(strlen1), item.PermanentCity.PadRight(strlen2), item.PCITY));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        if (!(item.PermanentState == null) && !item.PermanentState.Equals(item.PSTATE.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.PSTATE(1)").PadRight(strlen1), item.PermanentState.PadRight(strlen2), item.PSTATE));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        if (!(item.PermanentZip == null) && !item.PermanentZip.Equals(item.PZIP.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.PZIP(1)").PadRight(strlen1), item.PermanentZip.PadRight(strlen2), item.PZIP));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        if (!(item.PermanentPhone == null) && !item.PermanentPhone.Equals(item.PPHONE.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.PPHONE(1)").PadRight(strlen1), item.PermanentPhone.PadRight(strlen2), item.PPHONE));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        if (!(item.CurrentSSN == null) && !item.CurrentSSN.Equals(item.SSNCURR.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.SSNCURR(1)").PadRight(strlen1), item.CurrentSSN.PadRight(strlen2), item.SSNCURR));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        //item.DOB is nullable, but item.DateOfBirth is not nullable.
        if (!item.DateOfBirth.Equals(item.DOB))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.DOB").PadRight(strlen1), item.DateOfBirth.ToShortDateString().PadRight(strlen2), item.DOB == null ? string.Empty : item.DOB.Value.ToShortDateString()));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        if (!(item.LicenseNumber == null) && !item.LicenseNumber.Equals(item.LICNUM.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.LICNUM(1)").PadRight(strlen1), item.LicenseNumber.PadRight(strlen2), item.LICNUM));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        if (!(item.LicenseState == null) && !item.LicenseState.Equals(item.LICSTATE.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.LICSTATE(1)").PadRight(strlen1), item.LicenseState.PadRight(strlen2), item.LICSTATE));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        if (!(item.CitizenshipStatus == null) && !item.CitizenshipStatus.Equals(item.CITIZEN.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.CITIZEN(1)").PadRight(strlen1), item.CitizenshipStatus.PadRight(strlen2), item.CITIZEN));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        if (!(item.AlienRegistrationNumber == null) && !item.AlienRegistrationNumber.Equals(item.ARN.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.ARN(1)").PadRight(strlen1), item.AlienRegistrationNumber.PadRight(strlen2), item.ARN));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        if (!(item.DependencyStatus == null) && !item.DependencyStatus.Equals(item.DEPENDENCYSTATUS.Trim()))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("B.F.DEPENDENCYSTATUS").PadRight(strlen1), item.DependencyStatus.PadRight(strlen2), item.DEPENDENCYSTATUS));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }
      }

      if (IdentifyActivatedTransactions)
      {
        // CurrentActiveTransaction comes from SetActiveTransactionData, which sets it only when
        // the demographic row has ACTIVETRANS.
        if (!item.CurrentActiveTransaction.Equals(item.TRANS))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("B.F.ACTIVETRANS").PadRight(strlen1), item.CurrentActiveTransaction.PadRight(strlen2), item.TRANS));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        // Both sides are nullable ints. A missing current EFC prints as an empty column, because
        // Convert.ToString returns an empty string for null.
        if (item.EFC != item.CurrentEFC)
        {
          if (!DBNull.Value.Equals(item.CurrentEFC) && !DBNull.Value.Equals(item.EFC))
          {
            reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.EFC").PadRight(strlen1), Convert.ToString(item.CurrentEFC).PadRight(strlen2), item.EFC));
          }
          else if (!DBNull.Value.Equals(item.EFC))
          {
            reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.EFC").PadRight(strlen1), string.Empty.PadRight(strlen2), item.EFC));
          }
          else
          {
            reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.EFC").PadRight(strlen1), string.Empty.PadRight(strlen2), item.EFC));
          }

          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }

        // The file flag is trimmed before comparing. The stored flag is empty when the ISIR row
        // had none.
        if (!item.NSLDSMATCH.Trim().Equals(item.CurrentNSLDSMatchFlag))
        {
          reportStreamWriter.WriteLine(string.Format("{0}{1}{2}", ApplicationObjects.DataDictionary.GetText("A.F.NSLDSMATCH").PadRight(strlen1), item.CurrentNSLDSMatchFlag.PadRight(strlen2), item.NSLDSMATCH));
          reportStreamWriter.Flush();
          ssnOrNameChanged = true;
        }
      }

      if (ssnOrNameChanged)
      {
        // A 94-dash divider closes the block, written only for students that had at least one
        // difference line.
        reportStreamWriter.WriteLine(string.Format("{0}", "-".PadRight(94, '-')));
        reportStreamWriter.Flush();
      }
    }

    /// <summary>
    /// Reads ACTIVETRANS from the student's demographic row and, when present, the EFC and
    /// NSLDSMATCH of that transaction from lookupISIR. When either row is missing, the item's
    /// current values are left as they were.
    /// </summary>
    private void SetActiveTransactionData(ISIRDataRL item)
    {
      DataRow drecord = lookupDemo.Rows.Find(item.SSNORIG);

      if (drecord != null && !DBNull.Value.Equals(drecord.Field<string>("ACTIVETRANS")) && drecord.Field<string>("ACTIVETRANS") != null)
      {
        item.CurrentActiveTransaction = drecord.Field<string>("ACTIVETRANS");

        // The lookup uses the file's NAMEID combined with the stored active TRANS.
        DataRow row = lookupISIR.Rows.Find(new string[] { item.SSNORIG, item.NAMEID, item.CurrentActiveTransaction });

        if (row != null)
        {
          item.CurrentEFC = row.Field<int?>("EFC");
          item.CurrentNSLDSMatchFlag = row.Field<string>("NSLDSMATCH") ?? string.Empty;
        }
      }
    }

    /// <summary>
    /// Joins the set flags with slashes in the fixed order PKG, DL, PELL, TEACH. For example,
    /// HAS_PACKAGE and HAS_PELL give "PKG/PELL", and no flags give an empty string.
    /// </summary>
    private void GetHasFlags(ISIRDataRL item)
    {
      if (lookupDemo.Rows.Count > 0)
      {
        DataRow row = lookupDemo.Rows.Find(item.SSNORIG);

        if (row != null)
        {
          string hasFlags = string.Empty;

          // Field<bool> needs non-null column values. Rows added by LoadDemoData set all four to
          // false.
          if (row.Field<bool>("HAS_PACKAGE"))
          {
            hasFlags = "PKG";
          }

          if (row.Field<bool>("HAS_LOAN"))
          {
            if (hasFlags.Equals(string.Empty))
            {
              hasFlags = "DL";
            }
            else
            {
              hasFlags += "/DL";
            }
          }

          if (row.Field<bool>("HAS_PELL"))
          {
            if (hasFlags.Equals(string.Empty))
            {
              hasFlags = "PELL";
            }
            else
            {
              hasFlags += "/PELL";
            }
          }

          if (row.Field<bool>("HAS_TEACH"))
          {
            if (hasFlags.Equals(string.Empty))
            {
              hasFlags = "TEACH";
            }
            else
            {
              hasFlags += "/TEACH";
            }
          }

          item.HasFlags = hasFlags;
        }
      }
    }

    /// <summary>
    /// Copies the stored demographic values onto the item for SaveReportData. Text fields are
    /// trimmed and null becomes empty, except SSNCURR, CITIZEN and DEPENDENCYSTATUS, which may stay
    /// null so their comparison is skipped.
    /// </summary>
    private void SetCurrentItemDemoData(ISIRDataRL item)
    {
      DataRow row = lookupDemo.Rows.Find(item.SSNORIG);
      if (row != null)
      {
        item.LastName = row.Field<string>("NAMEL") == null ? string.Empty : row.Field<string>("NAMEL").Trim();
        item.FirstName = row.Field<string>("NAMEF") == null ? string.Empty : row.Field<string>("NAMEF").Trim();
        item.MiddleInitial = row.Field<string>("NAMEM") == null ? string.Empty : row.Field<string>("NAMEM").Trim();
        item.PermanentAddress = row.Field<string>("PADDRESS") == null ? string.Empty : row.Field<string>("PADDRESS").Trim();
        item.PermanentCity = row.Field<string>("PCITY") == null ? string.Empty : row.Field<string>("PCITY").Trim();
        item.PermanentState = row.Field<string>("PSTATE") == null ? string.Empty : row.Field<string>("PSTATE").Trim();
        item.PermanentZip = row.Field<string>("PZIP") == null ? string.Empty : row.Field<string>("PZIP").Trim();
        item.PermanentPhone = row.Field<string>("PPHONE") == null ? string.Empty : row.Field<string>("PPHONE").Trim();
        item.CurrentSSN = row.Field<string>("SSNCURR");

        // DateOfBirth is left untouched when the stored DOB is null.
        if (row.Field<DateTime?>("DOB").HasValue)
        {
          item.DateOfBirth = row.Field<DateTime>("DOB");
        }
        item.LicenseNumber = row.Field<string>("LICNUM") == null ? string.Empty : row.Field<string>("LICNUM").Trim();
        item.LicenseState = row.Field<string>("LICSTATE") == null ? string.Empty : row.Field<string>("LICSTATE").Trim();
        item.CitizenshipStatus = row.Field<string>("CITIZEN");
        item.AlienRegistrationNumber = row.Field<string>("ARN") == null ? string.Empty : row.Field<string>("ARN").Trim();
        item.DependencyStatus = row.Field<string>("DEPENDENCYSTATUS");
      }
    }

    /// <summary>
    /// Must run after both workers exist and before StartAllWorkers. The report worker receives
    /// only three of the flags.
    /// </summary>
    private void SetDefaults(DomainWorker domainWorker, PrintRecordWorker reportWorker)
    {
      domainWorker.CompareWithDemo = CompareWithDemo;
      domainWorker.IdentifyActivatedTransactions = IdentifyActivatedTransactions;
      domainWorker.IdentifyISIRsWithExistingPkgDlPellTEACHRecords = IdentifyISIRsWithExistingPkgDlPellTEACHRecords;
      domainWorker.ImportID = ImportID;
      domainWorker.ImportNSLDSData = ImportNSLDSData;
      domainWorker.UpdateDemo = UpdateDemo;

      reportWorker.CompareWithDemo = CompareWithDemo;
      reportWorker.UpdateDemo = UpdateDemo;
      reportWorker.IdentifyActivatedTransactions = IdentifyActivatedTransactions;
    }

    /// <summary>
    /// The reader calls this for each line in order, so headerProcessed alone decides the type.
    /// </summary>
    private Type RecordType(string record)
    {
      Type returnValue;
      //The first record in the file is the header; every record after it is a data record.
      if (headerProcessed)
      {
        returnValue = typeof(ISIRDataRL);
      }
      else
      {
        headerProcessed = true;
        returnValue = typeof(ISIRQueryHeaderRL);
      }

      return returnValue;
    }

    /// <summary>
    /// The first call (from StartImport, with item null) loads the full demographic table and the
    /// SSN list. Every later call must pass an item, which is added to whichever table lacks its
    /// SSN.
    /// </summary>
    private void LoadDemoData(ISIRDataRL item = null)
    {
      if (lookupDemo == null)
      {
        lookupDemo = new DataTable();

        using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
        {
          conn.Open();

          using (IDbCommand comm = conn.CreateCommand())
          {
            comm.CommandText = "Select SSNORIG, NAMEL, NAMEF, NAMEM, PADDRESS, PCITY, PSTATE, PZIP, PPHONE, SSNCURR, DOB, LICNUM, LICSTATE, CITIZEN, ARN, EMAIL, STATELEGAL, STATELEGALDATE, TRANS, DEPENDENCYSTATUS, ATBCODE, SOURCE, FTRANSNO, HAS_ATB, HAS_NSLDS, HAS_PACKAGE, HAS_LOAN, HAS_PELL, HAS_TEACH, ACTIVETRANS FROM Tbl_A_Demographic ";
            lookupDemo = new DataTable();
            lookupDemo.Load(comm.ExecuteReader());
            lookupDemo.DefaultView.Sort = "SSNORIG";
            lookupDemo.PrimaryKey = new DataColumn[] { lookupDemo.Columns["SSNORIG"] };
          }
        }
      }
      else if (lookupDemo.Rows.Find(new string[] { item.SSNORIG }) == null)
      {
        // Only non-blank file values are set; the other columns stay DBNull.
        DataRow row = lookupDemo.NewRow();
        row["SSNORIG"] = item.SSNORIG;

        if (!string.IsNullOrWhiteSpace(item.NAMEL))
        {
          row["NAMEL"] = item.NAMEL;
        }

        if (!string.IsNullOrWhiteSpace(item.NAMEF))
        {
          row["NAMEF"] = item.NAMEF;
        }

        if (!string.IsNullOrWhiteSpace(item.NAMEM))
        {
          row["NAMEM"] = item.NAMEM;
        }

        if (!string.IsNullOrWhiteSpace(item.PADDRESS))
        {
          row["PADDRESS"] = item.PADDRESS;
        }

        if (!string.IsNullOrWhiteSpace(item.PCITY))
        {
          row["PCITY"] = item.PCITY;
        }

        if (!string.IsNullOrWhiteSpace(item.PSTATE))
        {
          row["PSTATE"] = item.PSTATE;
        }

        if (!string.IsNullOrWhiteSpace(item.PZIP))
        {
          row["PZIP"] = item.PZIP;
        }

        if (!string.IsNullOrWhiteSpace(item.PPHONE))
        {
          row["PPHONE"] = item.PPHONE;
        }

        if (!string.IsNullOrWhiteSpace(item.SSNCURR))
        {
          row["SSNCURR"] = item.SSNCURR;
        }

        if (item.DOB.HasValue)
        {
          row["DOB"] = item.DOB;
        }

        if (!string.IsNullOrWhiteSpace(item.LICNUM))
        {
          row["LICNUM"] = item.LICNUM;
        }

        if (!string.IsNullOrWhiteSpace(item.LICSTATE))
        {
          row["LICSTATE"] = item.LICSTATE;
        }

        if (!string.IsNullOrWhiteSpace(item.CITIZEN))
        {
          row["CITIZEN"] = item.CITIZEN;
        }

        if (!string.IsNullOrWhiteSpace(item.ARN))
        {
          row["ARN"] = item.ARN;
        }

        if (!string.IsNullOrWhiteSpace(item.EMAIL))
        {
          row["EMAIL"] = item.EMAIL;
        }

        if (!string.IsNullOrWhiteSpace(item.STATELEGAL))
        {
          row["STATELEGAL"] = item.STATELEGAL;
        }

        if (item.STATELEGALDATE.HasValue)
        {
          row["STATELEGALDATE"] = item.STATELEGALDATE;
        }

        if (!string.IsNullOrWhiteSpace(item.TRANS))
        {
          row["TRANS"] = item.TRANS;
        }

        if (!string.IsNullOrWhiteSpace(item.DEPENDENCYSTATUS))
        {
          row["DEPENDENCYSTATUS"] = item.DEPENDENCYSTATUS;
        }

        // A GRADFLAG other than "1", "2" or "3" leaves ATBCODE unset.
        if (!string.IsNullOrWhiteSpace(item.GRADFLAG))
        {
          if (item.GRADFLAG.Equals("1"))
          {
            row["ATBCODE"] = "06";//Graduated from College with Associate's Degree
          }
          else if (item.GRADFLAG.Equals("2"))
          {
            row["ATBCODE"] = "07";//Graduated from College with Bachelor's Degree
          }
          else if (item.GRADFLAG.Equals("3"))
          {
            row["ATBCODE"] = "04";//Graduated from High School
          }
        }

        row["SOURCE"] = "I";
        row["FTRANSNO"] = "NNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNN";
        // DBNull converts to an empty string, so HAS_ATB is false when no GRADFLAG matched.
        row["HAS_ATB"] = !string.IsNullOrWhiteSpace(row["ATBCODE"].ToString());
        row["HAS_NSLDS"] = item.NSLDSData != null;
        // New students start with all four flags false, which GetHasFlags then reads.
        row["HAS_PACKAGE"] = false;
        row["HAS_LOAN"] = false;
        row["HAS_PELL"] = false;
        row["HAS_TEACH"] = false;

        // ACTIVETRANS is set to the file's TRANS only when the record carries an EFC, which
        // SetActiveTransactionData later relies on.
        if (item.EFC.HasValue)
        {
          row["ACTIVETRANS"] = item.TRANS;
        }

        lookupDemo.Rows.Add(row);
      }

      // Handled separately from lookupDemo, so the SSN list gets the same new SSN.
      if (lookupDemoData == null)
      {
        lookupDemoData = new DataTable();

        using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
        {
          conn.Open();

          using (IDbCommand comm = conn.CreateCommand())
          {
            comm.CommandText = "Select SSNORIG FROM Tbl_A_Demographic ";
            lookupDemoData = new DataTable();
            lookupDemoData.Load(comm.ExecuteReader());
            lookupDemoData.DefaultView.Sort = "SSNORIG";
            lookupDemoData.PrimaryKey = new DataColumn[] { lookupDemoData.Columns["SSNORIG"] };
          }
        }
      }
      else if (lookupDemoData.Rows.Find(new string[] { item.SSNORIG }) == null)
      {
        DataRow row = lookupDemoData.NewRow();
        row["SSNORIG"] = item.SSNORIG;
        lookupDemoData.Rows.Add(row);
      }
    }
    /// <summary>
    /// Reloads unconditionally, replacing any earlier table.
    /// </summary>
    private void LoadISIRData()
    {
      using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
      {
        conn.Open();

        using (IDbCommand comm = conn.CreateCommand())
        {
          comm.CommandText = "Select SSNORIG, NAMEID, TRANS, EFC, NSLDSMATCH FROM Tbl_E_ISIR ";
          lookupISIR = new DataTable();
          lookupISIR.Load(comm.ExecuteReader());
          lookupISIR.DefaultView.Sort = "SSNORIG, NAMEID, TRANS ";
          lookupISIR.PrimaryKey = new DataColumn[] { lookupISIR.Columns["SSNORIG"], lookupISIR.Columns["NAMEID"], lookupISIR.Columns["TRANS"] };
        }
      }
    }

    /// <summary>
    /// The first call loads the table and ignores the arguments. Later calls add one row; callers
    /// do so only after the key was not found, because the key is SSNORIG plus NAMEID.
    /// </summary>
    private void LoadNSLDSData(string ssnOrig = "", string nameID = "", string trans = "")
    {
      if (lookupNSLDS == null)
      {
        lookupNSLDS = new DataTable();

        using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
        {
          conn.Open();

          using (IDbCommand comm = conn.CreateCommand())
          {
            comm.CommandText = "Select SSNORIG, NAMEID, TRANS FROM tbl_E_NSLDS ";
            lookupNSLDS.Load(comm.ExecuteReader());
            lookupNSLDS.DefaultView.Sort = "SSNORIG, NAMEID ";
            lookupNSLDS.PrimaryKey = new DataColumn[] { lookupNSLDS.Columns["SSNORIG"], lookupNSLDS.Columns["NAMEID"] };
          }
        }
      }
      else
      {
        DataRow row = lookupNSLDS.NewRow();

        row["SSNORIG"] = ssnOrig;
        row["NAMEID"] = nameID;
        row["TRANS"] = trans;
        lookupNSLDS.Rows.Add(row);
      }
    }

    /// <summary>
    /// DISTINCT keeps the three-column primary key unique even when a key has several vendor rows.
    /// </summary>
    private void LoadVendorData()
    {
      using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
      {
        conn.Open();

        using (IDbCommand comm = conn.CreateCommand())
        {
          comm.CommandText = "Select DISTINCT SSNORIG, NAMEID, TRANS FROM tbl_E_Vendor ";
          lookupVendor = new DataTable();
          lookupVendor.Load(comm.ExecuteReader());
          lookupVendor.DefaultView.Sort = "SSNORIG, NAMEID, TRANS ";
          lookupVendor.PrimaryKey = new DataColumn[] { lookupVendor.Columns["SSNORIG"], lookupVendor.Columns["NAMEID"], lookupVendor.Columns["TRANS"] };
        }
      }
    }

    /// <summary>
    /// The LEFT JOIN gives one row per student transaction and matching vendor. The four columns
    /// form the key that ProcessImportItem and Worker_ItemComplete check.
    /// </summary>
    private void LoadData()
    {
      using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
      {
        conn.Open();

        using (IDbCommand comm = conn.CreateCommand())
        {
          comm.CommandText = "Select Tbl_E_Student.SSNORIG, Tbl_E_Student.NAMEID, Tbl_E_Student.TRANS, Tbl_E_Vendor.VENDOR FROM tbl_E_Student LEFT JOIN tbl_E_Vendor ON (tbl_E_Student.TRANS = tbl_E_Vendor.TRANS) AND (tbl_E_Student.NAMEID = tbl_E_Vendor.NAMEID) AND (tbl_E_Student.SSNORIG = tbl_E_Vendor.SSNORIG) ";
          lookupData = new DataTable();
          lookupData.Load(comm.ExecuteReader());
          lookupData.DefaultView.Sort = "SSNORIG, NAMEID, TRANS, VENDOR ";
          lookupData.PrimaryKey = new DataColumn[] { lookupData.Columns["SSNORIG"], lookupData.Columns["NAMEID"], lookupData.Columns["TRANS"], lookupData.Columns["VENDOR"] };
        }
      }
    }

    private void DuplicateFound(object sender, PromptForDuplicatesEventArgs args)
    {
      // Formats the SSN as 3-2-rest, so "123456789" becomes "SSN:123-45-6789". SSNORIG must be at
      // least five characters long.
      string ssnNameID = string.Format("SSN:{0}-{1}-{2}  NAMEID:{3}", ((ISIRDataRL)args.Item).SSNORIG.Substring(0, 3), ((ISIRDataRL)args.Item).SSNORIG.Substring(3, 2), ((ISIRDataRL)args.Item).SSNORIG.Substring(5), ((ISIRDataRL)args.Item).NAMEID);

      // The prompt is owned by the active form, or else the first open form. When there is none,
      // it runs on the current thread.
      Form owner = Form.ActiveForm ?? (Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null);
      {
        Action showPrompt = new Action(() =>
        {
          string[] promptOptions = new string[] { ApplicationObjects.DataDictionary.GetText("*.L.SKIPBUTTON"), ApplicationObjects.DataDictionary.GetText("*.L.SKIPALLBUTTON"), ApplicationObjects.DataDictionary.GetText("*.L.DISCONTINUEBUTTON") };

          // The third and fourth arguments are both the discontinue label.
          using (FrmCustomButtonMessage prompt = new FrmCustomButtonMessage(ssnNameID, promptOptions, promptOptions[2], promptOptions[2]))
          {
            prompt.Text = ApplicationObjects.DataDictionary.GetText("*.M.RecordAlreadyOnFile");

            prompt.ShowDialog();

            // Each button sets args.Result for ProcessImportItem. Discontinue also sets the flag
            // that Worker_ItemComplete acts on.
            if (prompt.SelectedOption.Equals(promptOptions[0]))
            {
              args.Result = ImportEnums.PromptForDuplicate.Skip;
            }
            else if (prompt.SelectedOption.Equals(promptOptions[1]))
            {
              args.Result = ImportEnums.PromptForDuplicate.IgnoreAll;
            }
            else if (prompt.SelectedOption.Equals(promptOptions[2]))
            {
              //Skip current record, Stop Import, Show Form.Save Message.
              args.Result = ImportEnums.PromptForDuplicate.Skip;
              Discontinue = true;
            }
          }
        });

        // Invoke runs the prompt on the owner's thread and waits, so args.Result is set before
        // this handler returns.
        if (owner != null && owner.InvokeRequired)
        {
          owner.Invoke(showPrompt);
        }
        else
        {
          showPrompt();
        }
      }
    }
  }
}
