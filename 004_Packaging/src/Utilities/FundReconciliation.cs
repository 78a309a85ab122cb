/*
 * Recomputes each fund's current balance and award figure from the summed student award-term
 * amounts. It prints a reconciliation report and writes the corrected figures back to the fund
 * table. It first locks Tbl_P_Fund under a registered process id and confirms with the user. Both
 * tables are loaded into one DataSet, joined by a parent-child relation, with expression columns
 * added. The report and the database update then run as two concurrent tasks over that DataSet.
 * The report is routed to printer, screen or file, and the update is awaited before the DataSet is
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Threading.Tasks;

namespace DradaVia.ED.Gov.Packaging
{
    internal class FundReconciliation : IMenuItem
    {
        #region IMenuItem Implementation
        public bool IsSeperator
        {
            get { return false; }
        }

        public string[] MenuPath
        {
            get
            {
                return new string[] { 
                    ApplicationObjects.DataDictionary.GetText("*.L.TOOLSMENU"),
                    ApplicationObjects.DataDictionary.GetText("*.L.TOOLSUTILITIESMENU"),
                    ApplicationObjects.DataDictionary.GetText("P.L.FUNDRECONCILIATION[...]")
                };
            }
        }

        public void Initialize(System.Windows.Forms.ToolStripMenuItem menuitem)
        {
            menuitem.Click += Perform_FundReconcilation;
            menuitem.ToolTipText = menuitem.AccessibleDescription = ApplicationObjects.DataDictionary.GetText("P.L.FUNDRECONCILIATION(2)");
        }
        #endregion

		#region Fund Reconcilation

        private void Perform_FundReconcilation(object sender, EventArgs e)
        {
            // The process id ties the table lock to this run, and the finally block unregisters it
            // whether the lock, the confirmation or the work succeeded or not.
            Guid processid = ApplicationObjects.RecordLock.RegisterProcess();
            try
            {
                // If the lock is not granted, the method does nothing further.
                if (ApplicationObjects.RecordLock.LockTable(processid, "Tbl_P_Fund", true))
                {
                    if (ApplicationObjects.DataDictionary.MessageBox("P.M.CONFIRMFUNDRECON", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        using (FrmFundReconciliation frm = new FrmFundReconciliation())
                        {
                            if (frm.ShowDialog() == DialogResult.OK)
                            {
                                using (DataSet ds = GetData())
                                {
                                    //start tasks
                                    Task<IReportEngine> reportTask = Task.Factory.StartNew<IReportEngine>(new Func<IReportEngine>(() => { return PrintReport(ds); }));
                                    // Both tasks only read from the DataSet, and both are waited
                                    // on before the using block disposes it.
                                    Task updateTask = Task.Factory.StartNew(new Action(() => UpdateDatabase(ds)));

                                    //wait for results
                                    reportTask.Wait();
                                    //output our report
                                    switch (frm.OutputTo)
                                    {
                                        case PrintingEnum.PrinterOutputOptions.Printer:
                                            reportTask.Result.Print();
                                            break;
                                        case PrintingEnum.PrinterOutputOptions.Screen:
                                            // Screen output goes through a uniquely named
                                            // temporary PDF, which the parent application
                                            // previews.
                                            String path = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString() + ".pdf");
                                            reportTask.Result.Save(path);
                                            PackagingModule.Instance.ParentApplication.PrintPreview(path);
                                            break;
                                        case PrintingEnum.PrinterOutputOptions.File:
                                            reportTask.Result.Save(frm.ReportFile);
                                            break;
                                    }//end switch
                                    // Waiting here keeps the DataSet alive until the update
                                    // finishes. An exception from either task surfaces through
                                    // Wait as an AggregateException and reaches the catch below.
                                    updateTask.Wait();
                                }
                            }//end form result
                        }
                    }//end confirmation
                }//end lock successful
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex, true);
            }
            finally
            {
                ApplicationObjects.RecordLock.UnregisterProcess(processid);
            }
        }

        /// <summary>
        /// Loads the fund rows and one summed-amount row per fund code. They are linked by Code,
        /// and two expression columns are added that derive the reconciled figures from the linked
        /// sum.
        /// </summary>
        private DataSet GetData()
        {
            DataSet ds = new DataSet();

            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    //fund table
                    cmd.CommandText = "Select [Code], [BEGINBALANCE], [AdjToBalance], [FundAward] from tbl_P_Fund";
                    DataTable fundTable = new DataTable("tbl_P_Fund");
                    fundTable.Load(cmd.ExecuteReader());
                    ds.Tables.Add(fundTable);
                    //fund amounts, from student award terms
                    cmd.CommandText = "SELECT [Code], clng(Sum([Amount])) as Amt from tbl_P_StudentAwardTerms group by [code]";
                    fundTable = new DataTable("tbl_P_StudentAwardTerms");
                    fundTable.Load(cmd.ExecuteReader());
                    ds.Tables.Add(fundTable);
                    //create our relations + supplimental fields
                    ds.Relations.Add(new DataRelation("FundToAwards", ds.Tables["Tbl_P_Fund"].Columns["Code"], ds.Tables["Tbl_P_StudentAwardTerms"].Columns["Code"]));
                    // Take BeginBalance 10,000, AdjToBalance 500 and a summed Amt of 7,000: this
                    // gives CurrentAmount 3,500. A fund with no award rows gets 0 from IsNull and
                    // shows 10,500.
                    ds.Tables["Tbl_P_Fund"].Columns.Add(new DataColumn("CurrentAmount", typeof(long), "(BeginBalance + AdjToBalance) - IsNull(Sum(Child(FundToAwards).Amt),0)"));
                    // FundAward 8,000 with 7,000 distributed gives a Delta of 1,000; a negative
                    // Delta means more was distributed than the fund records as awarded.
                    ds.Tables["Tbl_P_Fund"].Columns.Add(new DataColumn("Delta", typeof(long), "FundAward - isnull(Sum(Child(FundToAwards).Amt),0)"));
                }
            }//end using connection
            return ds;
        }

        /// <summary>
        /// Builds a fixed-format report with one seven-column line per fund, followed by a totals
        /// block. It returns the engine without printing so the caller can choose the output.
        /// </summary>
        private IReportEngine PrintReport(DataSet ds)
        {
            //DEFAULT TO A FIXED FORMAT REPORT
            IFixedFormatReportEngine rpt = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
            //New Report
            rpt.NewReport();

            //Standard Header...
            rpt.InitStandardHeader(Application.ProductName, ApplicationObjects.DataDictionary.GetText("P.L.FundReconReport"), string.Empty, string.Empty, false);

            //List Header
            rpt.SetListHeader(0, string.Empty);
            rpt.SetListHeader(1, ApplicationObjects.DataDictionary.GetText("P.L.FundReconReportListHeader1(2)"));
            rpt.SetListHeader(2, ApplicationObjects.DataDictionary.GetText("P.L.FundReconReportListHeader2(2)"));
            rpt.SetListHeader(3, ApplicationObjects.DataDictionary.GetText("P.L.FundReconReportListHeader3(2)"));
            rpt.ListHeaderOn = true;

            //Report Columns
            IFixedFormatReportColumns cols = rpt.InsertColumns(7);
            cols.SetColumnStats(0, 8, PrintingEnum.Justification.Left, 0);
            cols.SetColumnStats(1, 12, PrintingEnum.Justification.Right, 0);
            cols.SetColumnStats(2, 13, PrintingEnum.Justification.Right, 0);
            cols.SetColumnStats(3, 12, PrintingEnum.Justification.Right, 0);
            cols.SetColumnStats(4, 12, PrintingEnum.Justification.Right, 0);
            cols.SetColumnStats(5, 12, PrintingEnum.Justification.Right, 0);
            cols.SetColumnStats(6, 13, PrintingEnum.Justification.Right, 0);

            int row = 0;
            foreach (DataRowView item in ds.Tables["Tbl_P_Fund"].DefaultView)
            {
                cols.SetText(row, 0, item.Row.Field<string>("Code"));
                // Field<int> requires BeginBalance, AdjToBalance and FundAward to load as 32-bit
                // integers. CurrentAmount and Delta are read as long because their expression
                // columns were declared typeof(long).
                cols.SetText(row, 1, item.Row.Field<int>("BeginBalance").ToString("N0"));
                cols.SetText(row, 2, item.Row.Field<int>("AdjToBalance").ToString("N0"));
                cols.SetText(row, 3, item.Row.Field<long>("CurrentAmount").ToString("N0"));
                cols.SetText(row, 4, item.Row.Field<int>("FundAward").ToString("N0"));

                DataRow[] children = item.Row.GetChildRows("FundToAwards");
                if (children.Length > 0)
                {
                    // The grouped query yields at most one award row per code, so the first child
                    // holds the fund's whole distributed amount; funds without awards print 0.
                    cols.SetText(row, 5, children[0].Field<int>("Amt").ToString("N0"));
                }
                else
                {
                    cols.SetText(row, 5, "0");
                }
                cols.SetText(row, 6, item.Row.Field<long>("Delta").ToString("N0"));

                row++;
            }//end foreach

            cols.WriteToReport();
			
            rpt.WriteLine(string.Empty);
            rpt.WriteLine(string.Empty);
            rpt.MarkGroup();
            //Report Footer
            IFixedFormatNewspaper newspaper = rpt.InsertNewspaper(57);
            // Each total is aggregated with Compute over the same tables the rows came from, so
            // the footer matches the listed lines.
            newspaper.AddLine("Totals:", "");
            ////begin
            newspaper.AddLine(string.Format("  {0}", ApplicationObjects.DataDictionary.GetText("P.F.FUNDBEGINBALANCE[:]")), GetComputedValue(ds.Tables["Tbl_P_Fund"].Compute("sum(BeginBalance)", string.Empty)));
            ////adjust
            newspaper.AddLine(string.Format("  {0}", ApplicationObjects.DataDictionary.GetText("P.F.FUNDADJUSTMENT[:]")), GetComputedValue(ds.Tables["Tbl_P_Fund"].Compute("sum(AdjToBalance)", string.Empty)));
            ////current
            newspaper.AddLine(string.Format("  {0}", ApplicationObjects.DataDictionary.GetText("P.F.FUNDCURRENTBALANCE[:]")), GetComputedValue(ds.Tables["Tbl_P_Fund"].Compute("sum(CurrentAmount)", string.Empty)));
            ////award            
            newspaper.AddLine(string.Format("  {0}", ApplicationObjects.DataDictionary.GetText("P.F.FUNDAWARDED[:]")), GetComputedValue(ds.Tables["Tbl_P_Fund"].Compute("sum(FundAward)", string.Empty)));
            ////dist
            newspaper.AddLine(string.Format("  {0}", ApplicationObjects.DataDictionary.GetText("P.L.FundReconReportTotal1[:]")), GetComputedValue(ds.Tables["Tbl_P_StudentAwardTerms"].Compute("sum(Amt)", string.Empty)));
            ////delta       
            newspaper.AddLine(string.Format("  {0}", ApplicationObjects.DataDictionary.GetText("P.L.FundReconReportTotal2[:]")), GetComputedValue(ds.Tables["Tbl_P_Fund"].Compute("sum(Delta)", string.Empty)));            
            newspaper.WriteToReport();

            rpt.StopGroup();

            return rpt;
        }

        /// <summary>
        /// Formats a Compute aggregate with thousands separators, expecting a boxed long. Compute
        /// returns DBNull when the table has no rows, and that case becomes "0".
        /// </summary>
        private string GetComputedValue(object computeresult)
        {
            String result = "0";
            if (!DBNull.Value.Equals(computeresult))
            {
                result = ((long)computeresult).ToString("N0");
            }
            return result;
        }

        /// <summary>
        /// Writes CurrentAmount into CURRBALANCE and subtracts Delta from FUNDAWARD. This leaves
        /// FUNDAWARD equal to the distributed sum read earlier, for example 8,000 − 1,000 = 7,000.
        /// </summary>
        private void UpdateDatabase(DataSet ds)
        {
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // The ? placeholders are filled by position, so the three parameters must be
                    // added and assigned in the order current, delta, code.
                    cmd.CommandText = "Update TBL_P_FUND SET CURRBALANCE = ?, FUNDAWARD = FUNDAWARD - ? WHERE [CODE] = ?";
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Current", null));
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Delta", null));
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("Code", null));

                    foreach (DataRow row in ds.Tables["Tbl_P_Fund"].Rows)
                    {
                        //Only save records that have a delta to them.
                        if (row.Field<long>("Delta") != 0)
                        {
                            ((IDbDataParameter)cmd.Parameters[0]).Value = row.Field<long>("CurrentAmount");
                            ((IDbDataParameter)cmd.Parameters[1]).Value = row.Field<long>("Delta");
                            ((IDbDataParameter)cmd.Parameters[2]).Value = row.Field<string>("Code");
                            cmd.ExecuteNonQuery();
                        }
                    }

                }
            }//end using conn
        }

		#endregion
    }
}
