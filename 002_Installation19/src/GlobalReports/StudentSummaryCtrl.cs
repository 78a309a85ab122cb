// System
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using DradaVia.ED.Gov.Global.Reports;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>The report object for the 'Student Summary' report.</summary>
    /// 
    /// <remarks>
    /// <para>
    /// This control is never intended to be displayed either in the upper or lower window. It is intended soley as a report object.
    /// </para>
    /// </remarks>
    public class StudentSummaryCtrl : GlobalReportCtrlBase
    {
      /// <summary>
      /// Overrides pulling the report's data.
      /// </summary>
      [NextRelease("2.0", "Confirm i fthe Direct Loan, Pell and TEACH module code will need to be updated in Release 2.0")]
      protected override int QueryData()
      {
        // Holds the number of demographic rows that survive the query and the optional filter
        // merge. It stays 0 when nothing is found, and PrintingStarting and PrintRecord assume at
        // least one row was loaded.
        int totalRecords = 0;

        // One connection and one command serve this query and all five Get*Data calls. Those calls
        // must therefore run inside this block, before the connection and command are disposed.
        using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
        {
          conn.Open();
          using (IDbCommand cmd = conn.CreateCommand())
          {
            // The command is reused for every query in this class. Each query clears the
            // parameters first, so only its own single '?' value is bound.
            cmd.Parameters.Clear();
            // The WHERE clause is appended only for a single-student run; otherwise every
            // demographic row is read. The one '?' placeholder is filled by the parameter added
            // just below.
            cmd.CommandText = "SELECT DISTINCT NAMEF, NAMEM, NAMEL, SSNORIG, SSNCURR, DOB, EMAIL, ACTIVETRANS, TRANS_PAID_ON, HAS_LOAN, HAS_PELL, HAS_TEACH, EMAIL2, PELLSTAT FROM tbl_A_Demographic " + $"{(IsSingle ? " WHERE SSNORIG = ?" : string.Empty)}";

            if(IsSingle)
            {
              // Exactly one parameter is added, matching the single '?' in the WHERE clause. The
              // child queries create theirs under the name "1" instead of "SSN".
              cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSN", SSN));
            }

            var sourceDataTable = new DataTable("tbl_A_Demographic");
            // DataTable.Load reads the whole result set into memory before any filtering or
            // sorting happens.
            sourceDataTable.Load(cmd.ExecuteReader());

            // Query.Merge takes the filter table and the loaded rows and returns the table to use
            // from here on. The null test below allows it to return null. Unlike the child
            // loaders, this merge runs even when no rows were read.
            if (this.Filter != null)
            {
              sourceDataTable = this.Query.Merge(this.Filter, sourceDataTable);
            }

            /* This process could generate a very large number of returned rows,
               however instead of restricting the source query, we will instead
               split each 'n' rows in the printing stage.
             */

            if (sourceDataTable != null && sourceDataTable.Rows.Count > 0)
            {
              // Load the rows and set them in the dataset object.
              sourceDataTable.TableName = "tbl_A_Demographic";
              // This is the first table added to reportData, so Tables[0] refers to it.
              // PrintRecord relies on that for its record lookup and its end-of-data test.
              this.reportData.Tables.Add(sourceDataTable);
              totalRecords = this.reportData.Tables[0].Rows.Count;

              // PrintRecord walks DefaultView, so this sort decides print order. Only the exact
              // text "SSN" selects SSN order. Any other value, including null, sorts by last,
              // first and middle name, with SSNORIG breaking ties.
              if(this.SortOrder == "SSN")
              {
                this.reportData.Tables[0].DefaultView.Sort = "SSNORIG";
              }
              else
              {
                this.reportData.Tables[0].DefaultView.Sort = "NAMEL, NAMEF, NAMEM, SSNORIG";
              }

              // The child tables are loaded only when at least one student row exists, and they
              // reuse the open command. On an empty result, reportData never gets these tables.
              this.GetISIRData(cmd);
              this.GetFundsData(cmd);
              this.GetDirectLoanData(cmd);
              this.GetPellData(cmd);
              this.GetTEACHData(cmd);
            }
            else
            {
              // Covers both a null table from the filter merge and a table with no rows.
              totalRecords = 0;
            }
          }
        }

        return totalRecords;
      }

      /// <summary>
      /// Configures the printing engine.
      /// </summary>
      protected override bool SetupEngine()
      {
        // Builds a fixed-format engine and limits its split backlog to MaximumNumberOfSplits (3)
        // before starting the report.
        IFixedFormatReportEngine functionEngine = ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
        functionEngine.MaximumSplitBacklog = MaximumNumberOfSplits;
        functionEngine.NewReport();
        // The sort order goes into the standard header, or an empty string when it is null or
        // blank. PrintRecord repeats this same call after each mid-report split so every part gets
        // a header.
        functionEngine.InitStandardHeader
        (
          System.Windows.Forms.Application.ProductName, 
          this.ReportName, 
          string.Empty, 
          string.IsNullOrWhiteSpace(this.SortOrder) ? string.Empty : this.SortOrder,
          true);

        // Fetch the report's text from the systems glossary.
        LoadReportText("GblStudentSummary");

        // Stored as the base Report. PrintRecord and the Write*Data methods cast it back to
        // IFixedFormatReportEngine, so the engine created here must stay that type.
        this.Report = functionEngine;

        // Setup has no failing path here and always reports success.
        return true;
      }

	    /// <summary>
	    /// Warns when the report will be split and adds the computed Description column.
	    /// PrintRecord reads that column to label each split part. Table lookups here use
	    /// "Tbl_A_Demographic"; DataSet table lookup falls back to a case-insensitive match, so
	    /// they reach the table named "tbl_A_Demographic".
	    /// </summary>
	    protected override bool PrintingStarting()
	    {
        bool result = true;

        // Notify the user when the report will split.
        if (this.reportData.Tables["Tbl_A_Demographic"].DefaultView.Count > MaxRecordsPerReport)
        {
          // The warning appears only when the sorted view holds more than MaxRecordsPerReport
          // rows. For example, 2000 rows shows no message and 2001 rows does.
          ApplicationObjects.DataDictionary.MessageBox("*.M.SplitReport",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
        }

        // If we're going to be sorting by the SSN, then we'll put the SSN in the description.
        // Otherwise, we'll use the student's name formatted 'LastName, FirstName MiddleInitial.'.
        if (this.SortOrder == "SSN")
        {
          // An expression column whose value is just SSNORIG. It lives on the DataTable, so every
          // row in the view gets it without a copy loop.
          this.reportData.Tables["Tbl_A_Demographic"].Columns.Add(new System.Data.DataColumn("Description", typeof(System.String), "SSNORIG"));
        }
        else
        {
          // Builds "Last, First M." from the name columns, and drops each missing part with its
          // separator. With NAMEL "Last", NAMEF "First" and NAMEM "M" the result is "Last, First
          // M.". With only NAMEL the result is "Last". With NAMEL null it is "First M.".
          this.reportData.Tables["Tbl_A_Demographic"].Columns.Add(new System.Data.DataColumn("Description", typeof(System.String), "iif(NAMEL is null, '', NAMEL + iif(NAMEF is not null OR NAMEM is not null, ', ', '')) + iif(NAMEF is null, '', NAMEF) + iif(NAMEM is null, '', ' ' + NAMEM + '.')"));
        }
        
        // There is no condition under which this method stops printing.
        return result;
	    }

      /// <summary>
      /// Overrides printing a particular record.
      /// </summary>
	    protected override bool PrintRecord()
	    {
        // The engine stored by SetupEngine, cast back so tables can be inserted and pages broken.
        var fe = (IFixedFormatReportEngine)this.Report;
        // RecordsPrinted serves as the zero-based index of the current student in the sorted view.
        // Records therefore print in the order set by QueryData.
        DataRowView v = this.reportData.Tables[0].DefaultView[this.RecordsPrinted];
	      int iRow = 0;
        // A two-column block of labels (26 wide) and values (50 wide), with text cut off rather
        // than wrapped. iRow advances only after a row's last cell, so each label shares a row
        // with its value.
        this.table = fe.InsertTable(2);

        this.table.SetColumnStats(0, 26, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
        this.table.SetColumnStats(1, 50, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);

        this.table.InsertText(iRow++, 0, string.Empty);
        this.table.InsertText(iRow, 0, GetText("B.R.Name"));
        // The DataRow column lookup ignores case, so "NameF" finds NAMEF. Null names become empty
        // text, because DBNull converts to an empty string.
        this.table.InsertText(iRow++, 1, Genlib.FormatName(v.Row["NameF"].ToString(), v.Row["NameM"].ToString(), v.Row["NameL"].ToString(), false));
        this.table.InsertText(iRow, 0, GetText("B.R.SSNORIG"));
        this.table.InsertText(iRow++, 1, Genlib.FormatSSN(v.Row["SSNORIG"].ToString()));
        this.table.InsertText(iRow, 0, GetText("B.R.SSNCURR"));
        this.table.InsertText(iRow++, 1, Genlib.FormatSSN(v.Row["SSNCURR"].ToString()));
        this.table.InsertText(iRow, 0, GetText("B.R.DOB"));
        // A null DOB prints blank; otherwise the date uses the current culture's short date
        // pattern ("d").
        this.table.InsertText(iRow++, 1, v.Row["DOB"] == DBNull.Value ? string.Empty : Convert.ToDateTime(v.Row["DOB"]).ToString("d"));
        this.table.InsertText(iRow, 0, GetText("B.R.Email1"));
        this.table.InsertText(iRow++, 1, v.Row["EMAIL"] == DBNull.Value ? string.Empty : v.Row["EMAIL"].ToString());
        this.table.InsertText(iRow, 0, GetText("B.R.Email2"));
        this.table.InsertText(iRow++, 1, v.Row["EMAIL2"] == DBNull.Value ? string.Empty : v.Row["EMAIL2"].ToString());
        this.table.InsertText(iRow, 0, GetText("B.R.PellStat"));
        this.table.InsertText(iRow++, 1, v.Row["PELLSTAT"] == DBNull.Value ? string.Empty : v.Row["PELLSTAT"].ToString());
        this.table.InsertText(iRow++, 0, string.Empty);

        // This block must be written before the section writers run. Each one replaces this.table
        // with its own table, so unwritten rows here would be lost.
        this.table.WriteToReport();
        // The sections always come in this order: ISIR, funds, Direct Loan, Pell, TEACH. Each one
        // writes only when its data and flags are present for this student.
        this.WriteISIRData(v);
        this.WriteFundsData(v);
        this.WriteDLData(v);
        this.WritePellData(v);
        this.WriteTEACHData(v);

        // If we are printing to a screen or other destination that supports breaking
        // up the viewing output, let's break up the data. We cannot break the data for
        // printer output since it would actually start a new page.
        if (!this.OutputTo.HasFlag(PrintingEnum.PrinterOutputOptions.Printer) &&
          this.RecordsPrinted > 0 &&
          (this.RecordsPrinted + 1) % MaxRecordsPerReport == 0 &&
          this.RecordsPrinted < (this.reportData.Tables["Tbl_A_Demographic"].Rows.Count - 1))
        {
          // Labels the finished part with the Description of its first and last student. At
          // RecordsPrinted 1999 that is view rows 0 and 1999. The false argument marks it as not
          // the final part.
          this.Report.Split(this.ReportName,
            (string)this.reportData.Tables["Tbl_A_Demographic"].DefaultView[this.RecordsPrinted + 1 - MaxRecordsPerReport]["Description"],
            (string)this.reportData.Tables["Tbl_A_Demographic"].DefaultView[this.RecordsPrinted]["Description"],
            this.OutputTo,
            this.ReportPassword,
            -1,
            false);
          // The new part starts with the same standard header that SetupEngine set up.
          fe.InitStandardHeader(
            Application.ProductName,
            this.ReportName,
            string.Empty, 
            string.IsNullOrWhiteSpace(this.SortOrder) ? string.Empty : this.SortOrder,
            true);
        }
        else if (this.RecordsPrinted >= (this.reportData.Tables["Tbl_A_Demographic"].Rows.Count - 1) && this.Report.IsSplit)
        {
          // Start index of the final part. With 4500 rows the last index is 4499, giving 4499 -
          // 499 = 4000, so the part runs from view rows 4000 to 4499. With exactly 4000 rows it
          // gives 3999 - 1999 = 2000.
          int lastSplit = this.RecordsPrinted - (this.RecordsPrinted % MaxRecordsPerReport);

          this.Report.Split(
            this.ReportName,
            (string)this.reportData.Tables["Tbl_A_Demographic"].DefaultView[lastSplit]["Description"],
            (string)this.reportData.Tables["Tbl_A_Demographic"].DefaultView[this.RecordsPrinted]["Description"],
            this.OutputTo,
            this.ReportPassword,
            -1,
            true);
   

        }
        else if (this.RecordsPrinted < (this.reportData.Tables["Tbl_A_Demographic"].Rows.Count - 1))
        {
          // Any other record except the last starts a new page, so each student begins on a fresh
          // page.
          fe.NextPage(true, true);
        }

        // Returns true while rows remain after this one. With 3 rows, index 1 returns true and
        // index 2 returns false, which ends printing.
        return(this.RecordsPrinted < (this.reportData.Tables[0].Rows.Count - 1));
	    }

      /// <summary>
      /// Pulls student ISIR data.
      /// </summary>
      /// <param name="cmd"></param>
      private void GetISIRData(IDbCommand cmd)
      {
        // Clears the parameter left over from the demographic query before binding this one.
        cmd.Parameters.Clear();
        // Reads each student's ISIR transactions with their primary and secondary EFC values. In
        // single mode it reads only the one SSN.
        cmd.CommandText = "SELECT SSNORIG, NAMEID, TRANS, EFC, SECEFC FROM tbl_E_ISIR " + $"{(IsSingle ? " WHERE SSNORIG = ?" : string.Empty)}";

        if (IsSingle)
        {
          cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", SSN));
        }

        var dt = new DataTable("tbl_E_ISIR");
        dt.Load(cmd.ExecuteReader());

        // The filter merge is skipped when nothing was read. An empty table then simply falls
        // through the row check below.
        if (this.Filter != null && dt.Rows.Count > 0)
        {
          dt = this.Query.Merge(this.Filter, dt);
        }

        // The table is added only when it has rows. WriteISIRData checks for a missing table,
        // because DataSet lookup returns null for an absent name.
        if (dt != null && dt.Rows.Count > 0)
        {
          dt.TableName = "tbl_E_ISIR";
          this.reportData.Tables.Add(dt);
        }
      }

      /// <summary>
      /// Gets the funds data.
      /// </summary>
      /// <param name="cmd"></param>
      private void GetFundsData(IDbCommand cmd)
      {
        cmd.Parameters.Clear();
        // Joins each student fund row to its fund definition for TITLE, and to the student row on
        // SSNORIG, NAMEID and TRANS together. DISTINCT removes duplicates the joins may produce.
        cmd.CommandText = "SELECT DISTINCT TITLE, DEC, REV, PREVTOTAL, CALC, tbl_P_Student.SSNORIG, tbl_P_Student.NAMEID, tbl_P_Student.TRANS, SPLIT FROM (tbl_P_StudentFund inner join tbl_P_Fund on tbl_P_StudentFund.CODE = tbl_P_Fund.CODE) inner join tbl_P_Student on tbl_P_Student.SSNORIG = tbl_P_StudentFund.SSNORIG and tbl_P_Student.NAMEID = tbl_P_StudentFund.NAMEID and tbl_P_Student.TRANS = tbl_P_StudentFund.TRANS " + $"{(IsSingle ? " WHERE tbl_P_Student.SSNORIG = ?" : string.Empty)}";

        if (IsSingle)
        {
          cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", SSN));
        }

        var dt = new DataTable("tbl_P_StudentFund");
        dt.Load(cmd.ExecuteReader());

        // As in the other loaders, an empty result skips the merge and is not added.
        if (this.Filter != null && dt.Rows.Count > 0)
        {
          dt = this.Query.Merge(this.Filter, dt);
        }

        if (dt != null && dt.Rows.Count > 0)
        {
          dt.TableName = "tbl_P_StudentFund";
          this.reportData.Tables.Add(dt);
        }
      }

      /// <summary>
      /// Gets the Direct Loan data.
      /// </summary>
      /// <param name="cmd"></param>
      private void GetDirectLoanData(IDbCommand cmd)
      {
        cmd.Parameters.Clear();
        // The inner join to disbursements keeps only loans that have at least one disbursement.
        // DISTINCT collapses the joined rows back to one row per loan's selected columns.
        cmd.CommandText = "SELECT DISTINCT L.LOANID, L.TRANS, L.AwardAmount, SSNORIG FROM tbl_D_Loan L inner join tbl_D_Disbursement D on L.LOANID = D.LOANID " + $"{(IsSingle ? " WHERE SSNORIG = ?" : string.Empty)}";

        if (IsSingle)
        {
          cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", SSN));
        }

        var dt = new DataTable("tbl_D_Loan");
        dt.Load(cmd.ExecuteReader());

        if (this.Filter != null && dt.Rows.Count > 0)
        {
          dt = this.Query.Merge(this.Filter, dt);
        }

        if (dt != null && dt.Rows.Count > 0)
        {
          dt.TableName = "tbl_D_Loan";
          this.reportData.Tables.Add(dt);

          // The disbursement query runs only when loans exist, so tbl_D_Disbursement never appears
          // without tbl_D_Loan. The parameters are cleared again because the same command is
          // reused.
          cmd.Parameters.Clear();
          // Loans are tied to students through the demographic table, so disbursements come back
          // only for loans whose SSNORIG has a demographic row.
          cmd.CommandText = "SELECT D.LoanID, D.DisbursementNumber, D.DisbursementOrder, D.Sequence, D.Gross, D.Net, D.DRI, Demo.SSNORIG FROM (tbl_D_Loan L inner join tbl_D_Disbursement D on L.LoanID = D.LoanID) inner join tbl_A_Demographic Demo on Demo.SSNORIG = L.SSNORIG " + $"{(IsSingle ? " WHERE L.SSNORIG = ?" : string.Empty)}";

          if (IsSingle)
          {
            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", SSN));
          }

          var dt2 = new DataTable("tbl_D_Disbursement");
          dt2.Load(cmd.ExecuteReader());

          if (this.Filter != null && dt2.Rows.Count > 0)
          {
            dt2 = this.Query.Merge(this.Filter, dt2);
          }

          if (dt2 != null && dt2.Rows.Count > 0)
          {
            dt2.TableName = "tbl_D_Disbursement";
            this.reportData.Tables.Add(dt2);
          }
        }
      }

      /// <summary>
      /// Gets the PELL data.
      /// </summary>
      /// <param name="cmd"></param>
      private void GetPellData(IDbCommand cmd)
      {
        cmd.Parameters.Clear();
        // Same pattern as the Direct Loan loader, keyed on ORIGID: only Pell awards with at least
        // one disbursement are returned.
        cmd.CommandText = "SELECT DISTINCT S.ORIGID, S.TRANS, S.AwardAmount, SSNORIG FROM tbl_Pell_Student S inner join tbl_Pell_Disbursement D on S.ORIGID = D.ORIGID " + $"{(IsSingle ? " WHERE SSNORIG = ?" : string.Empty)}";

        if (IsSingle)
        {
          cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", SSN));
        }

        var dt = new DataTable("tbl_Pell_Student");
        dt.Load(cmd.ExecuteReader());

        if (this.Filter != null && dt.Rows.Count > 0)
        {
          dt = this.Query.Merge(this.Filter, dt);
        }

        if (dt != null && dt.Rows.Count > 0)
        {
          dt.TableName = "tbl_Pell_Student";
          this.reportData.Tables.Add(dt);

          cmd.Parameters.Clear();
          // Reads every Pell disbursement with its DRI flag and both amounts. WritePellData later
          // groups and totals these per ORIGID.
          cmd.CommandText = "SELECT D.OrigID, D.DisbursementNumber, D.DisbursementOrder, D.DRI, D.AcceptedAmount, D.SubmittedAmount, Demo.SSNORIG FROM (tbl_Pell_Student S inner join tbl_Pell_Disbursement D on S.OrigID = D.OrigID) inner join tbl_A_Demographic Demo on Demo.SSNORIG = S.SSNORIG " + $"{(IsSingle ? " WHERE S.SSNORIG = ?" : string.Empty)}";

          if (IsSingle)
          {
            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", SSN));
          }

          var dt2 = new DataTable("tbl_Pell_Disbursement");
          dt2.Load(cmd.ExecuteReader());

          if (this.Filter != null && dt2.Rows.Count > 0)
          {
            dt2 = this.Query.Merge(this.Filter, dt2);
          }

          if (dt2 != null && dt2.Rows.Count > 0)
          {
            dt2.TableName = "tbl_Pell_Disbursement";
            this.reportData.Tables.Add(dt2);
          }
        }
      }

      /// <summary>
      /// Gets the TEACH data.
      /// </summary>
      /// <param name="cmd"></param>
      private void GetTEACHData(IDbCommand cmd)
      {
        cmd.Parameters.Clear();
        // Same pattern keyed on AWARDID: only TEACH awards with at least one disbursement are
        // returned.
        cmd.CommandText = "SELECT DISTINCT S.AWARDID, S.TRANS, S.AwardAmount, SSNORIG FROM tbl_TEACH_Student S inner join tbl_TEACH_Disbursement D on S.AWARDID = D.AWARDID " + $"{(IsSingle ? " WHERE SSNORIG = ?" : string.Empty)}";

        if (IsSingle)
        {
          cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", SSN));
        }

        var dt = new DataTable("tbl_TEACH_Student");
        dt.Load(cmd.ExecuteReader());

        if (this.Filter != null && dt.Rows.Count > 0)
        {
          dt = this.Query.Merge(this.Filter, dt);
        }

        if (dt != null && dt.Rows.Count > 0)
        {
          dt.TableName = "tbl_TEACH_Student";
          this.reportData.Tables.Add(dt);

          cmd.Parameters.Clear();
          // Reads every TEACH disbursement with its DRI flag and both amounts. WriteTEACHData
          // groups and totals these per AwardID.
          cmd.CommandText = "SELECT D.AwardID, D.DisbursementNumber, D.DisbursementOrder, D.DRI, D.AcceptedAmount, D.SubmittedAmount, Demo.SSNORIG FROM (tbl_TEACH_Student S inner join tbl_TEACH_Disbursement D on S.AwardID = D.AwardID) inner join tbl_A_Demographic Demo on Demo.SSNORIG = S.SSNORIG " + $"{(IsSingle ? " WHERE S.SSNORIG = ?" : string.Empty)}";
          if (IsSingle)
          {
            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", SSN));
          }

          var dt2 = new DataTable("tbl_TEACH_Disbursement");
          dt2.Load(cmd.ExecuteReader());

          if (this.Filter != null && dt2.Rows.Count > 0)
          {
            dt2 = this.Query.Merge(this.Filter, dt2);
          }

          if (dt2 != null && dt2.Rows.Count > 0)
          {
            dt2.TableName = "tbl_TEACH_Disbursement";
            this.reportData.Tables.Add(dt2);
          }
        }
      }

      /// <summary>
      /// Writes the ISIR data.
      /// </summary>
      /// <param name="v"></param>
      private void WriteISIRData(DataRowView v)
      {
        // The student's SSN, used to build the Select filters that pick this student's rows from
        // the preloaded ISIR table.
        string SSN = v.Row["SSNORIG"].ToString();

        // The section is written only when the ISIR table exists, has rows, and has at least one
        // row for this SSN. Otherwise nothing is printed for ISIR.
        if (reportData.Tables["tbl_E_ISIR"] != null && reportData.Tables["tbl_E_ISIR"].Rows.Count > 0 && this.reportData.Tables["tbl_E_ISIR"].Select(string.Format("SSNORIG = '{0}'", SSN)).Length > 0)
        {
          var fe = (IFixedFormatReportEngine)this.Report;
          int iRow = 0;

          // A three-column table: an identifier column, then two right-justified EFC columns.
          this.table = fe.InsertTable(3);
          this.table.SetColumnStats(0, 17, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(1, 11, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(2, 13, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);

          this.table.InsertText(iRow++, 0, GetText("B.R.ISIR"));
          this.table.InsertText(iRow++, 0, string.Empty);
          this.table.InsertText(iRow, 0, GetText("B.R.TransID"));
          this.table.InsertText(iRow, 1, GetText("B.R.PriEFC"));
          this.table.InsertText(iRow++, 2, GetText("B.R.SecEFC"));
          this.table.InsertSeparatorLine(iRow++);

          // This student's ISIR rows in NAMEID, then TRANS, order, one printed line each.
          foreach (DataRow r in this.reportData.Tables["tbl_E_ISIR"].Select(string.Format("SSNORIG = '{0}'", SSN), "NAMEID, TRANS"))
          {
            // The first cell joins the formatted SSN, NAMEID and TRANS with spaces. A null NAMEID
            // or TRANS leaves an empty slot between the spaces.
            this.table.InsertText(iRow, 0, string.Format("{0} {1} {2}", Genlib.FormatSSN(SSN), r["NAMEID"] == DBNull.Value ? string.Empty : r["NAMEID"].ToString(), r["TRANS"] == DBNull.Value ? string.Empty : r["TRANS"].ToString()));
            this.table.InsertText(iRow, 1, r["EFC"] == DBNull.Value ? string.Empty : r["EFC"].ToString());
            this.table.InsertText(iRow++, 2, r["SECEFC"] == DBNull.Value ? string.Empty : r["SECEFC"].ToString());
          }

          this.table.InsertText(iRow++, 0, string.Empty);
          // The active and paid-on transaction values come from the demographic row, not from the
          // ISIR table.
          this.table.InsertText(iRow++, 0, string.Format("{0}  {1}", GetText("B.R.Active"), v.Row["ACTIVETRANS"] == DBNull.Value ? string.Empty : v.Row["ACTIVETRANS"].ToString()));
          this.table.InsertText(iRow++, 0, string.Format("{0} {1}", GetText("B.R.PaidOn"), v.Row["TRANS_PAID_ON"] == DBNull.Value ? string.Empty : v.Row["TRANS_PAID_ON"].ToString()));
          this.table.InsertText(iRow++, 0, string.Empty);
          // Two blank rows separate this section from the next.
          this.table.InsertText(iRow++, 0, string.Empty);
          this.table.WriteToReport();
        }
      }

      /// <summary>
      /// Writes the funding data.
      /// </summary>
      /// <param name="v"></param>
      private void WriteFundsData(DataRowView v)
      {
        string SSN = v.Row["SSNORIG"].ToString();

        // As for ISIR, the funds section appears only when this student has matching fund rows.
        if (reportData.Tables["tbl_P_StudentFund"] != null && reportData.Tables["tbl_P_StudentFund"].Rows.Count > 0 && this.reportData.Tables["tbl_P_StudentFund"].Select(string.Format("SSNORIG = '{0}'", SSN)).Length > 0)
        {
          var fe = (IFixedFormatReportEngine)this.Report;
          int iRow = 0;
          // The transaction number shown in the heading comes from the first matching row. The
          // Select has no sort, so when rows carry different TRANS values, which one appears
          // depends on table order.
          string trans = reportData.Tables["tbl_P_StudentFund"].Select(string.Format("SSNORIG = '{0}'", SSN))[0]["TRANS"] == DBNull.Value ? string.Empty : reportData.Tables["tbl_P_StudentFund"].Select(string.Format("SSNORIG = '{0}'", SSN))[0]["TRANS"].ToString();

          // Five columns: fund title, decision, then the current, previous and original amounts.
          this.table = fe.InsertTable(5);
          this.table.SetColumnStats(0, 25, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(1, 8, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(2, 7, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(3, 8, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(4, 8, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);

          this.table.InsertText(iRow++, 0, GetText("B.R.FUNDS"));
          this.table.InsertText(iRow++, 0, string.Empty);
          this.table.InsertText(iRow++, 0, string.Format("{0}{1}", GetText("B.R.Transaction#"), trans));
          this.table.InsertText(iRow, 2, GetText("B.R.Curr"));
          this.table.InsertText(iRow, 3, GetText("B.R.Prev"));
          this.table.InsertText(iRow++, 4, GetText("B.R.Orig"));
          this.table.InsertText(iRow, 0, GetText("B.R.FundDesc"));
          this.table.InsertText(iRow, 1, GetText("B.R.Dec"));
          this.table.InsertText(iRow, 2, GetText("B.R.Amt"));
          this.table.InsertText(iRow, 3, GetText("B.R.Amt"));
          this.table.InsertText(iRow++, 4, GetText("B.R.Amt"));
          this.table.InsertSeparatorLine(iRow++);

          // Running totals across this student's fund rows. A null amount adds 0.
          int totalRev = 0;
          int totalPrev = 0;
          int totalCalc = 0;

          foreach (DataRow r in this.reportData.Tables["tbl_P_StudentFund"].Select(string.Format("SSNORIG = '{0}'", SSN)))
          {
            string dec = r["DEC"] == DBNull.Value ? string.Empty : r["DEC"].ToString();

            // Maps the one-letter decision code to glossary text. "A", "D", "O" and "S" have their
            // own labels; any other value, including null (turned into an empty string), shows the
            // Unknown label.
            switch (dec)
            {
              case "A":
                dec = GetText("B.R.Accepted");
                break;

              case "D":
                dec = GetText("B.R.Declined");
                break;

              case "O":
                dec = GetText("B.R.Offered");
                break;

              case "S":
                dec = GetText("B.R.Suspend");
                break;

              default:
                dec = GetText("B.R.Unknown");
                break;
            }
            // Column 2 (Curr) shows REV, column 3 (Prev) shows PREVTOTAL, and column 4 (Orig)
            // shows CALC. The totals follow the same mapping.
            totalRev += r["REV"] == DBNull.Value ? 0 : Convert.ToInt32(r["REV"]);
            totalPrev += r["PREVTOTAL"] == DBNull.Value ? 0 : Convert.ToInt32(r["PREVTOTAL"]);
            totalCalc += r["CALC"] == DBNull.Value ? 0 : Convert.ToInt32(r["CALC"]);

            this.table.InsertText(iRow, 0, r["TITLE"] == DBNull.Value ? string.Empty : r["TITLE"].ToString());
            this.table.InsertText(iRow, 1, dec);
            // The cells read values with Field<int>, so these columns must hold Int32 values. A
            // null prints as plain "0", not currency. "C0" is currency with no decimals, so 500
            // prints as "$500" under a US culture.
            this.table.InsertText(iRow, 2, r["REV"] == DBNull.Value ? "0" : r.Field<int>("REV").ToString("C0"));
            this.table.InsertText(iRow, 3, r["PREVTOTAL"] == DBNull.Value ? "0" : r.Field<int>("PREVTOTAL").ToString("C0"));
            this.table.InsertText(iRow++, 4, r["CALC"] == DBNull.Value ? "0" : r.Field<int>("CALC").ToString("C0"));
          }

          this.table.InsertText(iRow++, 0, string.Empty);
          this.table.InsertText(iRow, 0, GetText("B.R.TotAmtAwarded"));
          // Totals use the same "C0" format. For example, rows with REV 500 and 250 print "$750"
          // in the Curr column.
          this.table.InsertText(iRow, 2, totalRev.ToString("C0"));
          this.table.InsertText(iRow, 3, totalPrev.ToString("C0"));
          this.table.InsertText(iRow++, 4, totalCalc.ToString("C0"));
          this.table.InsertText(iRow++, 0, string.Empty);
          this.table.InsertText(iRow++, 0, string.Empty);
          this.table.WriteToReport();
        }
      }

      /// <summary>
      /// Writes the direct loan data.
      /// </summary>
      /// <param name="v"></param>
      private void WriteDLData(DataRowView v)
      {
        // The Direct Loan section is considered only when the demographic row's HAS_LOAN converts
        // to true.
        if(Convert.ToBoolean(v.Row["HAS_LOAN"]))
        {
          // Both tables are required, although GetDirectLoanData adds the disbursement table only
          // when the loan table exists.
          if (reportData.Tables["tbl_D_Loan"] != null && reportData.Tables["tbl_D_Loan"].Rows.Count > 0 &&
            reportData.Tables["tbl_D_Disbursement"] != null && reportData.Tables["tbl_D_Disbursement"].Rows.Count > 0)
          {
            var fe = (IFixedFormatReportEngine)this.Report;

            string SSN = v.Row["SSNORIG"].ToString();
            int iRow = 0;
            // Records whether the heading has been written. The first qualifying loan writes it
            // once, and later loans add rows to the same data table.
            bool bContinue = false;

            // This student's loans in LOANID, then TRANS, order.
            foreach (DataRow rLoan in this.reportData.Tables["tbl_D_Loan"].Select(string.Format("SSNORIG = '{0}'", SSN), "LOANID, TRANS"))
            {
              string sLoanId = rLoan["LOANID"].ToString();
              string sGross = "$0.00";
              string sNet = "$0.00";

              // Gross and net are summed over disbursements of this loan with DRI true and
              // Sequence at most 90. With no matching rows, Compute returns DBNull, and the
              // "$0.00" default stays.
              object oGross = this.reportData.Tables["tbl_D_Disbursement"].Compute("sum(Gross)", string.Format("Sequence <= 90 and DRI = true and LoanID = '{0}'", sLoanId));
              object oNet = this.reportData.Tables["tbl_D_Disbursement"].Compute("sum(Net)", string.Format("Sequence <= 90 and DRI = true and LoanID = '{0}'", sLoanId));

              if (!DBNull.Value.Equals(oGross))
              {
                sGross = Convert.ToDouble(oGross).ToString("c");
              }
              if (!DBNull.Value.Equals(oNet))
              {
                sNet = Convert.ToDouble(oNet).ToString("c");
              }

              // A loan is printed only when neither the gross nor the net text equals the literal
              // "$0.00". A loan with a gross amount but zero net is left out.
              if (sGross != "$0.00" && sNet != "$0.00")
              {
                if (!bContinue)
                {
                  // The heading is a separate table with left-justified columns, written at once.
                  // The rows then go into a second table of the same widths, with centered and
                  // right-justified columns.
                  this.table = fe.InsertTable(5);
                  this.table.SetColumnStats(0, 23, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                  this.table.SetColumnStats(1, 7, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);
                  this.table.SetColumnStats(2, 12, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);
                  this.table.SetColumnStats(3, 9, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);
                  this.table.SetColumnStats(4, 9, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);

                  this.table.InsertText(iRow++, 0, GetText("B.R.DIRECT"));

                  this.table.InsertText(iRow, 2, GetText("B.R.Loan"));
                  this.table.InsertText(iRow, 3, GetText("B.R.Actual"));
                  this.table.InsertText(iRow++, 4, GetText("B.R.Actual"));
                  this.table.InsertText(iRow, 1, GetText("B.R.CPS"));
                  this.table.InsertText(iRow, 2, GetText("B.R.Amt"));
                  this.table.InsertText(iRow, 3, GetText("B.R.Disb"));
                  this.table.InsertText(iRow++, 4, GetText("B.R.Disb"));
                  this.table.InsertText(iRow, 0, GetText("B.R.LoanID"));
                  this.table.InsertText(iRow, 1, GetText("B.R.Trans#"));
                  this.table.InsertText(iRow, 2, GetText("B.R.Approved"));
                  this.table.InsertText(iRow, 3, GetText("B.R.Gross"));
                  this.table.InsertText(iRow++, 4, GetText("B.R.Net"));
                  this.table.InsertSeparatorLine(iRow++);
                  this.table.WriteToReport();
                  this.table = fe.InsertTable(5);
                  this.table.SetColumnStats(0, 23, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
                  this.table.SetColumnStats(1, 7, PrintingEnum.Justification.Center, 3, PrintingEnum.WrappingMode.Truncate);
                  this.table.SetColumnStats(2, 12, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
                  this.table.SetColumnStats(3, 9, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
                  this.table.SetColumnStats(4, 9, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);

                  // Row numbering restarts for the data table that replaced the heading table.
                  iRow = 0;
                  bContinue = true;
                }

                this.table.InsertText(iRow, 0, sLoanId);
                this.table.InsertText(iRow, 1, this.GetFieldValue<string>(rLoan["TRANS"], string.Empty));
                this.table.InsertText(iRow, 2, this.GetFieldValue<double>(rLoan["AwardAmount"], "c"));
                this.table.InsertText(iRow, 3, sGross);
                this.table.InsertText(iRow++, 4, sNet);
              }
            }

            // Check if we wrote anything. If yes, insert some whitespace.
            if (bContinue)
            {
              // The trailing blank rows and the write happen only when at least one loan printed.
              // If no loan qualifies, the section does not appear at all.
              this.table.InsertText(iRow++, 0, string.Empty);
              this.table.InsertText(iRow++, 0, string.Empty);
              this.table.WriteToReport();
            }
          }
        }
      }

      /// <summary>
      /// Writes the PELL data.
      /// </summary>
      /// <param name="v"></param>
      private void WritePellData(DataRowView v)
      {
        // Unlike the ISIR and funds sections, this does not check for rows matching this SSN. The
        // heading prints whenever HAS_PELL is true and the Pell table has any rows.
        if (Convert.ToBoolean(v.Row["HAS_PELL"]) && reportData.Tables["tbl_Pell_Student"] != null && reportData.Tables["tbl_Pell_Student"].Rows.Count > 0)
        {
          var fe = (IFixedFormatReportEngine)this.Report;

          string SSN = v.Row["SSNORIG"].ToString();
          int iRow = 0;

          // A left-justified heading table, written immediately, is followed by a data table of
          // equal widths with centered and right-justified columns.
          this.table = fe.InsertTable(5);
          this.table.SetColumnStats(0, 23, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(1, 7, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(2, 12, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(3, 11, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(4, 11, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);

          this.table.InsertText(iRow++, 0, GetText("B.R.PELL"));
          this.table.InsertText(iRow++, 2, GetText("B.R.AwdAmt"));
          this.table.InsertText(iRow, 1, GetText("B.R.CPS"));
          this.table.InsertText(iRow, 2, GetText("B.R.ForEntire"));
          this.table.InsertText(iRow, 3, GetText("B.R.Anticipated"));
          this.table.InsertText(iRow++, 4, GetText("B.R.Actual"));
          this.table.InsertText(iRow, 0, GetText("B.R.AwdID"));
          this.table.InsertText(iRow, 1, GetText("B.R.Trans#"));
          this.table.InsertText(iRow, 2, GetText("B.R.SchYr"));
          this.table.InsertText(iRow, 3, GetText("B.R.Disbursement"));
          this.table.InsertText(iRow++, 4, GetText("B.R.Disbursement"));
          this.table.InsertSeparatorLine(iRow++);
          this.table.WriteToReport();

          this.table = fe.InsertTable(5);
          this.table.SetColumnStats(0, 23, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(1, 7, PrintingEnum.Justification.Center, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(2, 12, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(3, 11, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(4, 11, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
          iRow = 0;

          // One line per Pell award for this student, in ORIGID, then TRANS, order.
          foreach (DataRow rStudent in this.reportData.Tables["tbl_Pell_Student"].Select(string.Format("SSNORIG = '{0}'", SSN), "ORIGID, TRANS"))
          {
            string origID = rStudent["ORIGID"].ToString();
            string actualDisb = "$0.00";
            string antDisb = "$0.00";

            this.table.InsertText(iRow, 0, origID);
            this.table.InsertText(iRow, 1, this.GetFieldValue<string>(rStudent["Trans"], string.Empty));
            this.table.InsertText(iRow, 2, this.GetFieldValue<int>(rStudent["AwardAmount"], "c"));

            // Actual disbursements are the rows with DRI true for this award, grouped by
            // disbursement number and order. Each group sums its submitted and accepted amounts,
            // with null counted as 0.
            var actual = (from d in this.reportData.Tables["tbl_Pell_Disbursement"].AsEnumerable()
                              where d.Field<bool>("DRI") == true &&
                                d.Field<string>("OrigID") == origID
                              group d by new { DisbNum = d["DisbursementNumber"], DisbOrder = d["DisbursementOrder"] } into g
                              select new
                              {
                                DisbursementNumber = g.Key.DisbNum,
                                DisbursementOrder = g.Key.DisbOrder,
                                OrigID = g.First().Field<string>("OrigID"),
                                DRI = g.First().Field<bool>("DRI"),
                                SubmittedAmount = g.Sum(r => double.Parse(DBNull.Value.Equals(r["SubmittedAmount"]) ? "0" : r["SubmittedAmount"].ToString())),
                                AcceptedAmount = g.Sum(r => double.Parse(DBNull.Value.Equals(r["AcceptedAmount"]) ? "0" : r["AcceptedAmount"].ToString()))
                              }).ToList();

            // Anticipated disbursements are the same grouping over rows with DRI false.
            var antic = (from d in this.reportData.Tables["tbl_Pell_Disbursement"].AsEnumerable()
                              where d.Field<bool>("DRI") == false &&
                                d.Field<string>("OrigID") == origID
                              group d by new { DisbNum = d["DisbursementNumber"], DisbOrder = d["DisbursementOrder"] } into g
                              select new
                              {
                                DisbursementNumber = g.Key.DisbNum,
                                DisbursementOrder = g.Key.DisbOrder,
                                OrigID = g.First().Field<string>("OrigID"),
                                DRI = g.First().Field<bool>("DRI"),
                                SubmittedAmount = g.Sum(r => double.Parse(DBNull.Value.Equals(r["SubmittedAmount"]) ? "0" : r["SubmittedAmount"].ToString())),
                                AcceptedAmount = g.Sum(r => double.Parse(DBNull.Value.Equals(r["AcceptedAmount"]) ? "0" : r["AcceptedAmount"].ToString()))
                              }).ToList();

            // Each group contributes its submitted amount when non-zero, otherwise its accepted
            // amount. For example, groups (1000 submitted, 900 accepted) and (0, 500) give 1000 +
            // 500 = 1500, shown as "$1,500.00" under a US culture.
            if (actual.Count > 0)
            {
              double actDisb = new double();

              foreach(var act in actual)
              {
                if (act.SubmittedAmount != 0)
                {
                  actDisb += act.SubmittedAmount;
                }
                else if (act.AcceptedAmount != 0)
                {
                  actDisb += act.AcceptedAmount;
                }
              }

              // With no actual groups, the "$0.00" default set above is kept.
              actualDisb = actDisb.ToString("c");
            }
            if (antic.Count > 0)
            {
              double antDis = new double();

              foreach (var ant in antic)
              {
                if (ant.SubmittedAmount != 0)
                {
                  antDis += ant.SubmittedAmount;
                }
                else if (ant.AcceptedAmount != 0)
                {
                  antDis += ant.AcceptedAmount;
                }
              }

              antDisb = antDis.ToString("c");
            }

            // Anticipated goes in column 3 and actual in column 4, matching the heading order.
            this.table.InsertText(iRow, 3, antDisb);
            this.table.InsertText(iRow++, 4, actualDisb);
          }

          // Two blank rows separate the Pell section from the TEACH section.
          this.table.InsertText(iRow++, 0, string.Empty);
          this.table.InsertText(iRow++, 0, string.Empty);
          this.table.WriteToReport();
        }
      }

      /// <summary>
      /// Writes the TEACH data.
      /// </summary>
      /// <param name="v"></param>
      private void WriteTEACHData(DataRowView v)
      {
        // Same structure as the Pell section, keyed on AwardID and gated by HAS_TEACH.
        if (System.Convert.ToBoolean(v.Row["HAS_TEACH"]) && reportData.Tables["tbl_TEACH_Student"] != null && reportData.Tables["tbl_TEACH_Student"].Rows.Count > 0)
        {
          var fe = (IFixedFormatReportEngine)this.Report;

          string SSN = v.Row["SSNORIG"].ToString();
          int iRow = 0;

          this.table = fe.InsertTable(5);
          this.table.SetColumnStats(0, 23, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(1, 7, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(2, 12, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(3, 12, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(4, 12, PrintingEnum.Justification.Left, 3, PrintingEnum.WrappingMode.Truncate);

          this.table.InsertText(iRow++, 0, GetText("B.R.TEACH"));
          this.table.InsertText(iRow++, 2, GetText("B.R.AwdAmt"));
          this.table.InsertText(iRow, 1, GetText("B.R.CPS"));
          this.table.InsertText(iRow, 2, GetText("B.R.ForEntire"));
          this.table.InsertText(iRow, 3, GetText("B.R.Anticipated"));
          this.table.InsertText(iRow++, 4, GetText("B.R.Actual"));
          this.table.InsertText(iRow, 0, GetText("B.R.AwdID"));
          this.table.InsertText(iRow, 1, GetText("B.R.Trans#"));
          this.table.InsertText(iRow, 2, GetText("B.R.SchYr"));
          this.table.InsertText(iRow, 3, GetText("B.R.Disbursement"));
          this.table.InsertText(iRow++, 4, GetText("B.R.Disbursement"));
          this.table.InsertSeparatorLine(iRow++);
          this.table.WriteToReport();

          this.table = fe.InsertTable(5);
          this.table.SetColumnStats(0, 23, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(1, 7, PrintingEnum.Justification.Center, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(2, 12, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(3, 12, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
          this.table.SetColumnStats(4, 12, PrintingEnum.Justification.Right, 3, PrintingEnum.WrappingMode.Truncate);
          iRow = 0;

          foreach (DataRow rStudent in this.reportData.Tables["tbl_TEACH_Student"].Select(string.Format("SSNORIG = '{0}'", SSN), "AwardID, Trans"))
          {
            string awardID = rStudent["AwardID"].ToString();
            string actualDisb = "$0.00";
            string antDisb = "$0.00";

            this.table.InsertText(iRow, 0, awardID);
            this.table.InsertText(iRow, 1, this.GetFieldValue<string>(rStudent["Trans"], string.Empty));
            this.table.InsertText(iRow, 2, this.GetFieldValue<int>(rStudent["AwardAmount"], "c"));

            // Groups this award's DRI true disbursements by number and order, summing both
            // amounts. The projection's OrigID member holds the AwardID.
            var actual = (from d in this.reportData.Tables["tbl_TEACH_Disbursement"].AsEnumerable()
                          where d.Field<bool>("DRI") == true &&
                            d.Field<string>("AwardID") == awardID
                          group d by new { DisbNum = d["DisbursementNumber"], DisbOrder = d["DisbursementOrder"] } into g
                          select new
                          {
                            DisbursementNumber = g.Key.DisbNum,
                            DisbursementOrder = g.Key.DisbOrder,
                            OrigID = g.First().Field<string>("AwardID"),
                            DRI = g.First().Field<bool>("DRI"),
                            SubmittedAmount = g.Sum(r => double.Parse(DBNull.Value.Equals(r["SubmittedAmount"]) ? "0" : r["SubmittedAmount"].ToString())),
                            AcceptedAmount = g.Sum(r => double.Parse(DBNull.Value.Equals(r["AcceptedAmount"]) ? "0" : r["AcceptedAmount"].ToString()))
                          }).ToList();

            // Same grouping for DRI false rows, which are totalled as anticipated disbursements.
            var antic = (from d in this.reportData.Tables["tbl_TEACH_Disbursement"].AsEnumerable()
                         where d.Field<bool>("DRI") == false &&
                           d.Field<string>("AwardID") == awardID
                         group d by new { DisbNum = d["DisbursementNumber"], DisbOrder = d["DisbursementOrder"] } into g
                         select new
                         {
                           DisbursementNumber = g.Key.DisbNum,
                           DisbursementOrder = g.Key.DisbOrder,
                           OrigID = g.First().Field<string>("AwardID"),
                           DRI = g.First().Field<bool>("DRI"),
                           SubmittedAmount = g.Sum(r => double.Parse(DBNull.Value.Equals(r["SubmittedAmount"]) ? "0" : r["SubmittedAmount"].ToString())),
                           AcceptedAmount = g.Sum(r => double.Parse(DBNull.Value.Equals(r["AcceptedAmount"]) ? "0" : r["AcceptedAmount"].ToString()))
                         }).ToList();

            // Same rule as Pell: each group adds its submitted amount, or its accepted amount when
            // the submitted amount is zero.
            if (actual.Count > 0)
            {
              double actDisb = new double();

              foreach (var act in actual)
              {
                if (act.SubmittedAmount != 0)
                {
                  actDisb += act.SubmittedAmount;
                }
                else if (act.AcceptedAmount != 0)
                {
                  actDisb += act.AcceptedAmount;
                }
              }

              actualDisb = actDisb.ToString("c");
            }
            if (antic.Count > 0)
            {
              double antDis = new double();

              foreach (var ant in antic)
              {
                if (ant.SubmittedAmount != 0)
                {
                  antDis += ant.SubmittedAmount;
                }
                else if (ant.AcceptedAmount != 0)
                {
                  antDis += ant.AcceptedAmount;
                }
              }

              antDisb = antDis.ToString("c");
            }

            this.table.InsertText(iRow, 3, antDisb);
            this.table.InsertText(iRow++, 4, actualDisb);
          }

          // No blank rows follow this last section; PrintRecord then splits or starts the next
          // page.
          this.table.WriteToReport();
        }
      }

      /// <summary>
      /// Holds every table loaded by QueryData for the run, and is read by all printing methods.
      /// </summary>
      private DataSet reportData = new DataSet();
      /// <summary>
      /// The table currently being built. PrintRecord and each section writer replace it in turn,
      /// so each must write its table before the next call.
      /// </summary>
      private IFixedFormatReportTable table;
      /// <summary>
      /// Used both as the size of each screen split and as the threshold for the split warning.
      /// </summary>
      private const int MaxRecordsPerReport = 2000;
      /// <summary>
      /// Passed to the engine as its split backlog in SetupEngine.
      /// </summary>
      private const int MaximumNumberOfSplits = 3;

      /// <summary>The student's SSN to be processed for the report.</summary>
      public string SSN
      {
        // Only read when IsSingle is true, to fill the '?' parameter in every query.
        protected get;
        set;
      }

      /// <summary>
      /// Only the exact value "SSN" changes behavior: SSN sort order and SSN split labels. The raw
      /// value also appears in the standard header.
      /// </summary>
      public string SortOrder
      {
        protected get;
        set;
      }

      /// <summary>
      /// When true, every query gets a WHERE on SSNORIG bound to SSN; when false, all students are
      /// read.
      /// </summary>
      public bool IsSingle
      {
        protected get;
        set;
      }

      /// <summary>
      /// Provides a filter table that is used in determining the records that
      /// are extracted from the source database.
      /// </summary>
      public DataTable Filter
      {
        // When non-null, every loaded table is passed through Query.Merge with this table, so
        // Query must also be set.
        protected get;
        set;
      }

      public string Module
      {
        protected get;
        set;
      }

      /// <summary>
      /// The object whose Merge combines Filter with each loaded table. It is used only when Filter
      /// is non-null.
      /// </summary>
      public QueryBase Query
      {
        protected get;
        set;
      }
        
    }
}
