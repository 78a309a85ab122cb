using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Imports
{
  /// <summary>
  /// Main execution flow of the ISIRData legacy file type
  /// </summary>
  public class ISIRDataCTL : ImportControllerBase
  {
	private DataTable lookupData;

	#region Properties
  public string AYP { get; set; } = string.Empty;

		public DataTable QueryData{ get; set; }

  	/// <summary>
  	/// Set by GUI, Stating Whether or not to Print a List of new records or changed records
  	/// </summary>
  	public bool PrintList { get; set; }

  	/// <summary>
  	/// Set by GUI, Stating Whether or not to Add Budgets for returning Student
  	/// </summary>
  	public bool AddBudget { get; set; }
  	#endregion

	#region Methods
	/// <summary>
	/// Queries ISIR rows that have not been pulled, then queues the import workers in this order:
	/// reader, IDR processor, xref, print. A failed coordination or a non-query reply returns with
	/// no error raised and ImportResult unchanged.
	/// </summary>
	public  override void StartImport()
    {
		// creates and configures the database reader
		// new reader every time resets the stats and should not cause any problems
		var readerSSNID	= new DatabaseReader<ISIRDataRecordBase>();

		// --- init local vars ---

		var total = 0;

		// --- get query to run from somewhere, its not here ----
		var activeQuery = new CoordinateEventArgs
		{
		  DestinationIdentifierCode = "A",
		  Hint = "GetQueryObject"
		};
		// Without a query object from the coordinator there are no selection criteria, so the
		// import stops here without starting anything.
		if (!PackagingModule.Instance.OnRequestCoordination(ref activeQuery))
		{
		  return;
		}

		// make sure we got the right kind of query back
		var query = activeQuery.Data as QueryBase;
		if (query == null)
		{
		  return;
		}

		// get db connection
	 string sql = "SELECT DISTINCT tbl_E_ISIR.SSNORIG, tbl_E_ISIR.NAMEID, tbl_E_ISIR.TRANS, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF, " +
	           "tbl_A_Demographic.NAMEM, tbl_E_ISIR.NSLDSMATCH, tbl_E_ISIR.AUTO0EFC, tbl_E_ISIR.FORMULATYPEP, tbl_E_ISIR.PELLFLAG, tbl_E_ISIR.EFC_FTI, " +
	           "tbl_E_ISIR.EFC_PC, tbl_E_ISIR.EFC, tbl_E_ISIR.PROCDATE, " +
			   "tbl_E_ISIR.EFCPRIM01, tbl_E_ISIR.EFCPRIM02, tbl_E_ISIR.EFCPRIM03, tbl_E_ISIR.EFCPRIM04, tbl_E_ISIR.EFCPRIM05, tbl_E_ISIR.EFCPRIM06, tbl_E_ISIR.EFCPRIM07," +
               " tbl_E_ISIR.EFCPRIM08, tbl_E_ISIR.EFCPRIM10, tbl_E_ISIR.EFCPRIM11, tbl_E_ISIR.EFCPRIM12, tbl_E_ISIR.VERIFFLAG, " +
               "tbl_E_Parent.PARSTLEGAL, tbl_E_Student.DEGREE, tbl_E_Student.MALE, tbl_E_Student.YRCOLL, tbl_E_EntryISIR.ENTRYDATE, Tbl_E_Student.STUDWORKLOAN " +
               "FROM ((((tbl_E_Student inner JOIN tbl_E_EntryISIR ON(tbl_E_Student.TRANS = tbl_E_EntryISIR.TRANS) AND(tbl_E_Student.NAMEID = tbl_E_EntryISIR.NAMEID) AND(tbl_E_Student.SSNORIG = tbl_E_EntryISIR.SSNORIG)) INNER JOIN tbl_E_Parent ON (tbl_E_Student.TRANS = tbl_E_Parent.TRANS) AND(tbl_E_Student.NAMEID = tbl_E_Parent.NAMEID) AND(tbl_E_Student.SSNORIG = tbl_E_Parent.SSNORIG)) INNER JOIN (tbl_E_Demo_History INNER JOIN tbl_E_ISIR ON(tbl_E_Demo_History.TRANS = tbl_E_ISIR.TRANS) AND(tbl_E_Demo_History.NAMEID = tbl_E_ISIR.NAMEID) AND (tbl_E_Demo_History.SSNORIG = tbl_E_ISIR.SSNORIG)) ON(tbl_E_EntryISIR.TRANS = tbl_E_Demo_History.TRANS) AND(tbl_E_EntryISIR.NAMEID = tbl_E_Demo_History.NAMEID) AND(tbl_E_EntryISIR.SSNORIG = tbl_E_Demo_History.SSNORIG)) INNER join tbl_A_Demographic on (tbl_E_Student.SSNORIG = tbl_A_Demographic.SSNORIG) AND(tbl_E_ISIR.TRANS = tbl_A_Demographic.ACTIVETRANS)) INNER join tbl_a_UserDatabase on (tbl_A_UserDatabase.SSNORIG = tbl_A_Demographic.SSNORIG) Where tbl_E_ISIR.PACKAGEPULLED = No;";
		// The query keeps only ISIR transactions that match the student's ACTIVETRANS and have
		// PACKAGEPULLED = No.
		using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
		{
		  conn.Open();
		  using (var command = conn.CreateCommand())

		  {
			command.CommandText = sql;
				// load the data
				if (readerSSNID.LoadData(command, ref total, this.QueryData, query))
				{
				  // check the total count to make sure we should even think of starting the thread
				  if (total <= 0)
				  {
					// A zero or negative count stops the import before any worker is added, so no
					// thread is started.
					this.ImportResult = false;
					this.OnImportError(ApplicationObjects.DataDictionary.GetText("*.M.NONE_SELECTED"));
					return;
				  }

				  // add reader as a new worker
				  this.Workers.Add(readerSSNID);

				  // save the total for the doc job
				  this.RecordsInFile = total;

				  // show prog bar
				  ((IProgress<ProgressEventArgs>)this.Progress).Report(new ProgressEventArgs(0, this.RecordsInFile, true));

				  // load aux data
				  this.LoadData();

				  //create and configure IDR processor
				  var idr = new ProcessImportISIRData(this.lookupData)
				  {
					  PrintList     = this.PrintList
				  };

				  // Add IDR processor as a worker
				  this.Workers.Add(idr);

				  //create the Linkage and Sturef processor
				  var xref = new DomainWorker();
				  // The xref worker takes AddBudget and the AYP code from the GUI. AYP defaults to
				  // an empty string if the GUI never sets it.
				  xref.SetDefaultVendorCode();
				  xref.AddBudget		=	this.AddBudget;
				  xref.SetDefaultHouseCode();
				  xref.AcademicYearProgram = this.AYP;
				  xref.SetEFCMonth(AYP);
				 
				  //Add Xref as a Worker
				  this.Workers.Add(xref);


				  //create the printing worker
				  var printWorker = new ISIRDataPrintRecordWorker(ApplicationObjects.DataDictionary.GetText("P.L.IMPORTPACKAGINGISIRDATA(2)"))
				  {
					  PrintList = this.PrintList
				  };
				  // The print worker goes in last, after the reader, IDR and xref workers.
				  this.Workers.Add(printWorker);

				  // start the workers
				  this.StartAllWorkers();
				  // On success this return skips the load-failure error below.
				  return;
				}

				// couldnt get data
				this.ImportResult = false;
				// Reached only when LoadData on the reader returned false.
				this.OnImportError(ApplicationObjects.DataDictionary.GetText("*.M.CANNOTLOADDATABASE"));
		  }
		}
	}

	/// <summary>
	/// keeps count up to date on the gui
	/// </summary>
	protected override void Worker_ItemComplete(object sender, ProcessWorkerItemEventArgs<ImportRecordLayoutBase> e)
	{
	  base.Worker_ItemComplete(sender, e);
	} 



	#endregion

	#region Disposing
	protected override void Dispose(bool disposing)
    {
      // Managed state is released only once and only on explicit disposal. The base class is
      // always called.
      if (!this.DisposedValue)
      {
        if (disposing)
        {
            // lookupData is still null if StartImport returned before LoadData ran.
            this.lookupData?.Dispose();
        }
      }
      // make sure we always release our parents resources, period
      base.Dispose(disposing);
    }
    #endregion

    #region Info

    /// <summary>
    /// Cancellation is checked first, so a cancelled run reports as cancelled even if ImportResult
    /// is also false.
    /// </summary>
    protected override string GetDisplayStats()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      //if we have a limit or the user pressed cancel
      if (this.CancelSource.IsCancellationRequested)
      {
        sb.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultCancelled"));
      }
      else if (!this.ImportResult)
      {
        sb.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultTerminated(2)"));
      }
      else
      {
        sb.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultComplete"));
      }

      sb.AppendLine();
	  // The count is clamped at zero. For example, 3 processed and 5 skipped shows 0 instead of
	  // -2.
	  sb.Append(string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultProcessed"), Math.Max(0, (this.ProcessedRecords - this.SkippedRecords)))).AppendLine();
	  sb.Append(string.Format("   {0} {1}", ApplicationObjects.DataDictionary.GetText("*.L.TOTAL_RECORDS_ACCEPTED[:]"), this.Accepted)).AppendLine();
      sb.Append(string.Format("   {0} {1}", ApplicationObjects.DataDictionary.GetText("*.L.TOTAL_RECORDS_IN_ERROR[:]"), this.RejectedRecords)).AppendLine();
      sb.Append(string.Format("   {0} {1}", ApplicationObjects.DataDictionary.GetText("*.L.TOTAL_RECORDS_SKIPPED[:]"), this.SkippedRecords)).AppendLine();
	  sb.Append(string.Format("   {0} {1}", ApplicationObjects.DataDictionary.GetText("*.L.TOTAL_RECORDS_IN_BATCH[:]"), this.RecordsInFile));
      return sb.ToString();
    }


    #endregion
    /// <summary>
    /// Rebuilds lookupData from tbl_P_Student for the IDR processor.
    /// </summary>
    private void LoadData()
    {
      using (var conn = ApplicationObjects.SchoolDatabase.CreateConnection())
      {
        conn.Open();
        using (var command = conn.CreateCommand())
        {
          command.CommandText = "Select SSNORIG, NAMEID, TRANS, PKGSTAT from tbl_P_Student";
          this.lookupData = new DataTable();
          this.lookupData.Load(command.ExecuteReader());
          this.lookupData.DefaultView.Sort = "SSNORIG, NAMEID ";
          // SSNORIG alone is the key, so tbl_P_Student must have one row per SSNORIG, or setting
          // the key throws.
          this.lookupData.PrimaryKey = new DataColumn[] { this.lookupData.Columns["SSNORIG"] };
        }
      }
    }
  } // end class ISIRDataCTL
}
