/*
 * Options object for the document tracking letter that connects the report dialog with
 * DocumentTrackingLetterCtrl. Which choices are offered depends on whether it was built from a
 * student's tracking tab, with a fixed SSN, or for batch use. It keeps the chosen output target
 * and a student filter table, filled from an SSN list, an SSN file or a selection query. Run
 * copies these and the UI settings onto a new report control, then passes the finished engine to
 * output.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Reports
{
    public class DocumentTrackingLetterOptions : GlobalReportOptionBase, IReportOptions, IVisualComponent
    {
        /// <summary>
        /// Created lazily by GetInterface; Run and ValidateOptions read the user's choices from it.
        /// </summary>
        private DocumentTrackingLetterUI userInterface = null;
        /// <summary>
        /// Switched by OnSingleMultipleChange and passed to the report as IsSingle.
        /// </summary>
        private bool isSingle = true;
        private string ssn = string.Empty;  // SSN when called from the DocTrack tab.
        /// <summary>
        /// Set only by the SSN constructor; it limits the offered options and turns off the batch
        /// filters in the report control.
        /// </summary>
        private bool isFromTab = false;
        private PrintingEnum.PrinterOutputOptions outputTo = new PrintingEnum.PrinterOutputOptions();

        public DocumentTrackingLetterOptions()
        {
            this.isFromTab = false;
        }

        /// <summary>
        /// The tab path fixes the student; the SSN is pushed into the UI when it is first created.
        /// </summary>
        public DocumentTrackingLetterOptions(string ssn)
        {
            // Call this constructor if called from the Doc tab.
            this.isFromTab = true;
            this.ssn = ssn;
        }

        /// <summary>
        /// Tab runs are for one student, so multiple selection is turned off.
        /// </summary>
        public bool AllowMultiple
        {
            get 
            {
                // Do not allow multiple when coming from the DocTracking Tab.
                if (this.isFromTab)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool AllowSelectionCriteria
        {
            get
            {
                // Do not allow when coming from the Tab
                if (this.isFromTab)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool AllowSingle
        {
            get
            {
                return true;
            }
        }

        public bool AllowSSN
        {
            get 
            {
                //  Don't allow the user to change SSN from the Doc Tab
                if (this.isFromTab)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public string Name
        {
            get
            {
                return ApplicationObjects.DataDictionary.GetText("B.L.DocumentTrackingLetter");
            }
            set 
            {
                throw new NotSupportedException();
            }
        }

        public PrintingEnum.PrinterOutputOptions OutputOptions
        {
            get
            {
                //  Called from the Document Tracking Tab
                if (this.isFromTab)
                {
                    // Tab runs offer printer and email but not screen.
                    return PrintingEnum.PrinterOutputOptions.Printer | PrintingEnum.PrinterOutputOptions.Printer | PrintingEnum.PrinterOutputOptions.Email;
                }
                else
                {
                    return PrintingEnum.PrinterOutputOptions.Printer | PrintingEnum.PrinterOutputOptions.Printer |
                        PrintingEnum.PrinterOutputOptions.Screen | PrintingEnum.PrinterOutputOptions.Email;
                }
            }
        }

        public PrintingEnum.PrinterOutputOptions OutputTo
        {
            protected get { return this.outputTo; }
            set 
            {
                // Stored both in the base and locally, because Run reads the local copy to set the
                // email and screen flags.
                base.OutputTo = value;
                this.outputTo = value;
                // Only a pure email target shows the email panel; calling GetInterface here
                // creates the UI if it does not exist yet.
                if (outputTo == PrintingEnum.PrinterOutputOptions.Email)
                {
                    ((DocumentTrackingLetterUI)this.GetInterface()).ShowEmail(true);
                }
                else
                {
                    ((DocumentTrackingLetterUI)this.GetInterface()).ShowEmail(false);
                }
            }
        }

        public DataTable Filter { get; protected set; }

        /// <summary>
        /// Build the SSN File to be used.
        /// </summary>
        /// <returns>SSN past or fail.</returns>
        public bool BuildSSNFile()
        {
            bool bRetVal = false;

            // Reuses the filter table if there is one; otherwise creates one with a single SSNORIG
            // column.
            if (Filter != null)
            {
                Filter.Rows.Clear();
            }
            else
            {
                Filter = new DataTable();
                Filter.Columns.Add(new DataColumn("SSNORIG", typeof(string)));
            }

            using (FrmSSNFile ssn = new FrmSSNFile("*.F.SSNORIGNOTES", "*.F.SSNORIGNOTES"))
            {
                if (ssn.ShowDialog() == DialogResult.OK)
                {
                    // On OK the dialog's values replace the table; on cancel the cleared or new
                    // empty table stays, so the method returns false.
                    Filter = ssn.EnteredValues;
                }
            }

            if (Filter != null)
            {
                bRetVal = Filter.Rows.Count > 0;
                GlobalQuery q = new GlobalQuery();
                // Checks the table against demographic records so that the other key columns are
                // filled in for merging.
                q.VerifyMergeTable(Filter, QueryBase.RecordType.Demographic);
            }

            return bRetVal;
        }

        /// <summary>
        /// Used to retrieve the user selected data for creating the Document tracking letters from.
        /// </summary>
        /// <returns>UI.</returns>
        public UserControl GetInterface()
        {
            if (userInterface == null)
            {
                userInterface = new DocumentTrackingLetterUI();

                //  Put the SSN on the screen
                if (this.isFromTab)
                {
                    // Put in the field when the UI is created, so the tab's SSN appears on screen.
                    userInterface.SSN = this.ssn;
                }
            }

            return this.userInterface;
        }

        /// <summary>
        /// Run the report.
        /// </summary>
        /// <returns>Cancel (true\false).</returns>
        public bool Run()
        {
            // Reads many settings from the UI, so GetInterface must have been called before Run.
            DocumentTrackingLetterCtrl report = new DocumentTrackingLetterCtrl();

            report.ReportName = this.Name;

            report.IsSingle = this.isSingle;
            // Exact match only: an output value with several flags combined counts as neither
            // email nor screen.
            report.EmailDestination = this.outputTo == PrintingEnum.PrinterOutputOptions.Email ? true : false;
            report.ScreenDestination = this.outputTo == PrintingEnum.PrinterOutputOptions.Screen ? true : false;
            report.SSN = this.userInterface.SSN;
            report.FromTab = this.isFromTab;
            report.SortOrder = this.userInterface.SortOrder;
            report.Address = this.userInterface.Address;
            report.Email = this.userInterface.Email;
            report.ExcludeHeading = this.userInterface.ExcludeHeading;
            report.PrintUDText = this.userInterface.PrintUDText;
            report.ExcludeSignature = this.userInterface.ExcludeSignature;
            report.ExcludeSSN = this.userInterface.ExcludeSSN;
            report.DocumentAddDate = this.userInterface.DocumentAddDate;
            report.Filter = this.Filter;
            report.ReportError += new EventHandler<SingleTypeCancelEventArgs<string>>(this.Report_Error);

            report.OutputTo = this.OutputTo;

            report.ReportPassword = this.ReportPassword;

            // The engine is output only when generation succeeds and leaves a report; Run returns
            // true either way.
            if (report.GenerateReport())
            {
                IReportEngine engine = report.Report;

                if (engine != null)
                {
                    OutputReport(engine);
                }
            }

            return true;
        }

        /// <summary>
        /// Invoke the selection criteria interface.
        /// </summary>
        public void ShowSelectionCriteria()
        {
            GlobalQuery otherquery = new GlobalQuery();

            using (FrmSelectionCriteria selection = new FrmSelectionCriteria(otherquery, QueryBase.RecordType.Demographic, true))
            {
                // Lets the dialog browse the students who could get a letter, through
                // Frm_BrowseData.
                selection.BrowseData += new EventHandler<SingleTypeCancelEventArgs<DataTable>>(this.Frm_BrowseData);

                if (selection.ShowDialog() == DialogResult.OK)
                {
                    Filter = selection.SelectedRecords;

                    //  Didn't get any records from the query, but we have the title to query the DB again.
                    if (Filter == null && !string.IsNullOrEmpty(selection.QueryTitle))
                    {
                        // When the dialog returns no rows but a saved query title, the query is
                        // run again to build the filter.
                        Filter = otherquery.RunQuery(selection.QueryTitle, QueryBase.RecordType.Demographic, true);
                    }
                }
            }
        }

        /// <summary>
        /// Called to check if options are valid.
        /// </summary>
        /// <returns>True if the options are valid.</returns>
        public bool ValidateOptions()
        {
            // Options are invalid until the UI exists.
            if (this.userInterface == null)
            {
                return false;
            }

            return this.userInterface.IsValid();
        }

        /// <summary>
        /// Validate the SSN file that was passed in.
        /// </summary>
        /// <param name="filename">File to validate.</param>
        /// <returns>True if the file holds valid SSNs.</returns>
        public bool ValidateSSNFile(string filename)
        {
            bool bRetVal = false;

            // Each line of the file is treated as one SSN.
            String[] sArr = File.ReadAllLines(filename);

            if (Filter != null)
            {
                Filter.Rows.Clear();
            }
            else
            {
                Filter = new DataTable();
                Filter.Columns.Add(new DataColumn("SSNORIG", typeof(string)));
            }

            for (int i = 0; i < sArr.Length; i++)
            {
                if (Genlib.IsValidSSN(sArr[i]))
                {
                    DataRow dr = Filter.NewRow();
                    dr["SSNORIG"] = sArr[i];
                    Filter.Rows.Add(dr);
                    bRetVal = true;
                }
                else
                {
                    // The first invalid line stops the scan with a message; rows added before it
                    // stay in Filter, but the method returns false.
                    bRetVal = false;
                    ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_SSN_FILE", MessageBoxButtons.OK);
                    break;
                }
            }

            // An empty file leaves the result false, so the table is not verified.
            if (bRetVal)
            {
                //  Must verify table to be sure any other Keys are added to the table.
                if (Filter != null)
                {
                    GlobalQuery q = new GlobalQuery();
                    q.VerifyMergeTable(Filter, QueryBase.RecordType.Demographic);
                }
            }

            return bRetVal;
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.DisposedValue)
            {
                // The UI is disposed only when disposing is true, the object has not been disposed
                // yet and the UI is still alive; the field is cleared so GetInterface would build
                // a new one.
                if (disposing && (this.userInterface != null) && !this.userInterface.IsDisposed)
                {
                    this.userInterface.Dispose();
                    this.userInterface = null;
                }
            }

            base.Dispose(disposing);
        }

        private void Frm_BrowseData(object sender, SingleTypeCancelEventArgs<DataTable> e)
        {
            using (IDbConnection cn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                cn.Open();
                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "SELECT DISTINCT tbl_A_Demographic.SSNORIG FROM (tbl_A_Demographic INNER JOIN tbl_A_DocTracking ON tbl_A_Demographic.SSNORIG = tbl_A_DocTracking.SSNORIG) LEFT JOIN tbl_A_UserDatabase ON tbl_A_Demographic.SSNORIG = tbl_A_UserDatabase.SSNORIG WHERE ((tbl_A_Demographic.LETTERCT < (SELECT DISTINCT MAXDOCS FROM tbl_A_ParmGeneral)OR ((SELECT DISTINCT MAXDOCS FROM tbl_A_ParmGeneral) = 0)) AND (tbl_A_DocTracking.DOCSTATUS = 'I' OR tbl_A_DocTracking.DOCSTATUS = 'N'))";
                    DataTable dt = new DataTable();
                    dt.Load(cmd.ExecuteReader());
                    ApplicationObjects.DataDictionary.PrepDataTable(dt, "B", new string[] { "tbl_A_Demographic" });

                    dt.DefaultView.Sort = "SSNORIG";

                    // SSNORIG is made the primary key; DISTINCT in the query keeps the values
                    // unique.
                    dt.PrimaryKey = new DataColumn[] { dt.Columns["SSNORIG"] };

                    // ToTable copies the rows in SSNORIG order into the table handed back to the
                    // dialog.
                    e.Data = dt.DefaultView.ToTable();
                }
            }
        }

        /// <summary>
        /// Called to show single or multiple options.
        /// </summary>
        /// <param name="issingle">Single or multiple.</param>
        public void OnSingleMultipleChange(bool issingle)
        {
            ((DocumentTrackingLetterUI)this.GetInterface()).ShowPanel(issingle ? DocumentTrackingLetterUI.ShowPanelType.Single : DocumentTrackingLetterUI.ShowPanelType.Multiple);
            // Stored after the panel is switched; Run passes it to the report, which then filters
            // on the single SSN.
            this.isSingle = issingle;
        }
    }
}
