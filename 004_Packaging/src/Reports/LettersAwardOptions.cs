/*
 * Supplies the options and run logic for the award letters report, built around one cached
 * LettersAwardUI control that holds most of the user's choices. Records are chosen in one of three
 * ways, and each stores its result in Filter: typed entry in FrmSSNFile, an SSN text file, or the
 * selection criteria dialog. Run then copies the control's values, the chosen output and Filter
 * into a LettersAwardCtrl, generates the report and outputs it. The SSN constructor marks the
 * options as opened from a tab, which turns off multiple, selection-criteria and SSN entry.
 * GetInterface must run before Run, because Run reads userInterface without creating it.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    public class LettersAwardOptions : PackagingReportOptionBase, IReportOptions, IVisualComponent
    {
        private LettersAwardUI userInterface;
        private PrintingEnum.PrinterOutputOptions outputTo;
        private bool isFromTab;
        /// <summary>
        /// Starts as single and is changed only by OnSingleMultipleChange, then passed to the
        /// control in Run.
        /// </summary>
        private bool isSingle = true;
        private string ssn = string.Empty;

        public LettersAwardOptions()
        {
            this.isFromTab = false;
        }

        /// <summary>
        /// The SSN is not applied here; GetInterface copies it into the control when it first
        /// builds it.
        /// </summary>
        public LettersAwardOptions(string ssn)
        {
            this.isFromTab = true;
            this.ssn = ssn;
        }

        /// <summary>
        /// From a tab this is false, and AllowSelectionCriteria and AllowSSN follow the same rule,
        /// while AllowSingle is always true.
        /// </summary>
        public bool AllowMultiple
        {
            get
            {
                if (isFromTab)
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
                if (isFromTab)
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
                if (isFromTab)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// The setter discards its value, so the name always comes from the data dictionary text.
        /// </summary>
        public string Name
        {
            get
            {
                return ApplicationObjects.DataDictionary.GetText("P.L.LettersAward");
            }
            set
            {
            }
        }

        public PrintingEnum.PrinterOutputOptions OutputOptions
        {
            get
            {
                // return Email, Screen, Printer and File
                return PrintingEnum.PrinterOutputOptions.Email | PrintingEnum.PrinterOutputOptions.File | PrintingEnum.PrinterOutputOptions.Printer | PrintingEnum.PrinterOutputOptions.Screen;
            }
        }

        /// <summary>
        /// The getter is protected. Setting a value stores it, forwards it to the base class and
        /// shows the email fields only for Email. Because it calls GetInterface, setting it builds
        /// the control if it does not exist yet.
        /// </summary>
        public PrintingEnum.PrinterOutputOptions OutputTo
        {
            protected get
            {
                return outputTo;
            }
            set
            {
                outputTo = value;
                base.OutputTo = value;
                if (outputTo == PrintingEnum.PrinterOutputOptions.Email)
                {
                    ((LettersAwardUI)GetInterface()).ShowEmail(true);
                }
                else
                {
                    ((LettersAwardUI)GetInterface()).ShowEmail(false);
                }
            }
        }

        /// <summary>
        /// When created by BuildSSNFile or ValidateSSNFile, the table has one SSNORIG column.
        /// </summary>
        public DataTable Filter { get; protected set; }

        /// <summary>
        /// Empties or creates Filter first, so a cancelled dialog leaves an empty table rather than
        /// the previous selection. On OK, the dialog's entered values replace Filter entirely.
        /// </summary>
        public bool BuildSSNFile()
        {
            bool result = false;

            if (this.Filter != null)
            {
                this.Filter.Rows.Clear();
            }
            else
            {
                this.Filter = new DataTable();
                this.Filter.Columns.Add(new DataColumn("SSNORIG"));
            }

            using (FrmSSNFile frmssn = new FrmSSNFile("*.F.SSNORIGNOTES", "*.F.SSNORIGNOTES"))
            {
                if (frmssn.ShowDialog() == DialogResult.OK)
                {
                    Filter = frmssn.EnteredValues;
                }
            }

            if (Filter != null)
            {
                // True only when at least one row came back; for example, a cancelled dialog gives
                // 0 rows and false, but the empty table is still passed to VerifyMergeTable.
                result = Filter.Rows.Count > 0;
                PackagingQuery query = new PackagingQuery();
                query.VerifyMergeTable(Filter, QueryBase.RecordType.A);
            }

            return result;
        }

        /// <summary>
        /// Builds the control only once; later calls return the same instance and do not re-read
        /// the SSN or the database setting.
        /// </summary>
        public UserControl GetInterface()
        {
            if (this.userInterface == null)
            {
                this.userInterface = new LettersAwardUI();
                if (this.isFromTab)
                {
                    this.userInterface.SSN = this.ssn;
                }

                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT AWARDLTRTYPE FROM tbl_P_ParmGeneral";
                        object result = command.ExecuteScalar();
                        // The comparison ignores case, so either "Y" or "y" enables the acceptance
                        // date.
                        if (result != DBNull.Value && string.Compare(result.ToString(), "Y", true) == 0)
                        {
                            this.userInterface.AcceptanceDateEnabled = true;
                        }
                        // if it was null then ignore and leave the control off.
                    }
                }
            }

            return this.userInterface;
        }

        public void OnSingleMultipleChange(bool issingle)
        {
            // show the correct options
            LettersAwardUI ui = (LettersAwardUI)GetInterface();
            // Panel 1 holds the single-record options and panel 2 the multiple-record options.
            ui.ShowPanel(issingle ? 1 : 2);

            this.isSingle = issingle;
        }

        /// <summary>
        /// Returns false only when FASS printing is combined with Printer output; in that case a
        /// message is shown and nothing is generated. Otherwise it returns true even if generation
        /// fails.
        /// </summary>
        public bool Run()
        {
            bool result = false;

            // Check the PrintFASS setting
            if (userInterface.PrintFASS && outputTo == PrintingEnum.PrinterOutputOptions.Printer)
            {
                // need to change the print setting
                ApplicationObjects.DataDictionary.MessageBox("P.M.FASSReportDestination", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            else
            {
                LettersAwardCtrl control = new LettersAwardCtrl();
                control.ReportName = this.Name;
                control.IsSingle = this.isSingle;
                // These are equality tests, so an outputTo that combines several flags sets
                // neither destination.
                control.EmailDestination = this.outputTo == PrintingEnum.PrinterOutputOptions.Email;
                control.ScreenDestination = this.outputTo == PrintingEnum.PrinterOutputOptions.Screen;
                control.FromTab = this.isFromTab;
                control.SSN = this.userInterface.SSN;
                control.Address = this.userInterface.Address;
                control.Email = this.userInterface.Email;
                control.SortOrder = this.userInterface.SortOrder;
                control.AcceptanceDate = this.userInterface.AcceptanceDate;
                control.ExcludeHeading = this.userInterface.ExcludeHeading;
                control.ExcludeRecords = userInterface.ExcludeRecords;
                control.ExcludeNeedsAnalysis = userInterface.ExcludeNeedsAnalysis;
                control.PrintUDText = userInterface.PrintUDText;
                control.PrintMissingDocuments = userInterface.PrintMissingDocuments;
                control.ExcludeSignature = userInterface.ExcludeSignature;
                control.ExcludeSSN = userInterface.ExcludeSSN;
                control.PrintSchoolName = userInterface.PrintSchoolName;
                control.PrintFASS = userInterface.PrintFASS;
                control.Filter = Filter;
                control.ReportError += new EventHandler<SingleTypeCancelEventArgs<string>>(Report_Error);
                // Reads the protected getter, which returns the same value as the outputTo field.
                control.OutputTo = OutputTo;
                control.ReportPassword = this.ReportPassword;
                // The report is output only when generation succeeds and a report object exists.
                if (control.GenerateReport())
                {
                    IReportEngine report = control.Report;
                    if (report != null)
                    {
                        this.OutputReport(report);
                    }
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// The dialog asks Frm_BrowseData for its browse list. Explicitly selected records win;
        /// when none were selected, the named query is run instead. Cancelling leaves Filter
        /// unchanged.
        /// </summary>
        public void ShowSelectionCriteria()
        {
            PackagingQuery query = new PackagingQuery();

            using (FrmSelectionCriteria frm = new FrmSelectionCriteria(query, QueryBase.RecordType.A, true))
            {
                frm.BrowseData += new EventHandler<SingleTypeCancelEventArgs<DataTable>>(this.Frm_BrowseData);

                if (frm.ShowDialog() == DialogResult.OK)
                {
                    this.Filter = frm.SelectedRecords;
                    if (this.Filter == null && !string.IsNullOrEmpty(frm.QueryTitle))
                    {
                        this.Filter = query.RunQuery(frm.QueryTitle, QueryBase.RecordType.A, true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false until GetInterface has created the control.
        /// </summary>
        public bool ValidateOptions()
        {
            if (this.userInterface == null)
            {
                return false;
            }
            else
            {
                return this.userInterface.IsValid();
            }
        }

        /// <summary>
        /// Reads the whole file and adds one row per line, stopping at the first line that fails
        /// IsValidSSN. For example, valid, valid, invalid leaves two rows in Filter, shows the
        /// invalid file message and returns false. An empty file adds nothing and also returns
        /// false.
        /// </summary>
        public bool ValidateSSNFile(string filename)
        {
            bool returnValue = false;

            String[] values = System.IO.File.ReadAllLines(filename);

            if (this.Filter != null)
            {
                this.Filter.Rows.Clear();
            }
            else
            {
                this.Filter = new DataTable();
                this.Filter.Columns.Add(new DataColumn("SSNORIG"));
            }

            for (int i = 0; i < values.Length; ++i)
            {
                if (Genlib.IsValidSSN(values[i]))
                {
                    DataRow row = Filter.NewRow();
                    row["SSNORIG"] = values[i];
                    Filter.Rows.Add(row);

                    returnValue = true;
                }
                else
                {
                    returnValue = false;
                    ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_SSN_FILE", MessageBoxButtons.OK, MessageBoxIcon.None);
                    break;
                }
            }

            // VerifyMergeTable runs only when every line passed.
            if (returnValue && this.Filter != null)
            {
                PackagingQuery query = new PackagingQuery();
                query.VerifyMergeTable(Filter, QueryBase.RecordType.A);
            }

            return returnValue;
        }

        /// <summary>
        /// Disposes the control only on an explicit dispose, and only once. Clearing the field
        /// means a later GetInterface call would build a new control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!base.DisposedValue)
            {
                if (disposing && userInterface != null && !userInterface.IsDisposed)
                {
                    userInterface.Dispose();
                    userInterface = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Supplies the default browse list for the selection dialog: distinct students whose
        /// PKGSTAT is P, H or M, joined to their demographic name fields.
        /// </summary>
        private void Frm_BrowseData(object sender, SingleTypeCancelEventArgs<DataTable> e)
        {
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    // this is the default query.  
                    command.CommandText = "SELECT DISTINCT tbl_P_Student.SSNORIG, tbl_A_Demographic.NAMEL, tbl_A_Demographic.NAMEF FROM tbl_P_Student INNER JOIN tbl_A_Demographic ON tbl_P_Student.SSNORIG = tbl_A_Demographic.SSNORIG WHERE (tbl_P_Student.PKGSTAT='P' OR tbl_P_Student.PKGSTAT='H' OR tbl_P_Student.PKGSTAT='M') ";
                    DataTable table = new DataTable();
                    table.Load(command.ExecuteReader());
                    // Both tables are prepared, because the result mixes columns from
                    // tbl_P_Student and tbl_A_Demographic.
                    ApplicationObjects.DataDictionary.PrepDataTable(table, "P", "tbl_P_Student");
                    ApplicationObjects.DataDictionary.PrepDataTable(table, "B", "tbl_A_Demographic");

                    // sort it for convenience
                    table.DefaultView.Sort = "SSNORIG";
                    table.PrimaryKey = new DataColumn[] { table.Columns["SSNORIG"] };

                    // ToTable copies the rows in the view's sort order, so the dialog receives a
                    // table already sorted by SSNORIG.
                    e.Data = table.DefaultView.ToTable();
                }
            }
        }
    }
}
