using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
	/// <summary>
	/// Dependents with the lowest EFC, summary report.
	/// </summary>
	public class FISAPDependentSummaryOptions : PackagingReportOptionBase, IReportOptions, IVisualComponent
	{
        #region Variables
        /// <summary>
        /// This is cached after the first successful coordination. It stays null, and is requested
        /// again, when coordination fails or returns no UserControl.
        /// </summary>
        UserControl userInterface = null;
        #endregion

        #region IReportOptions Implementation
        /// <summary>
        /// This option does not allow multiple functionality.
        /// </summary>
        public bool AllowMultiple { get { return false; } }
        /// <summary>
        /// This option does not have selection criteria.
        /// </summary>
        public bool AllowSelectionCriteria { get { return false; } }
        /// <summary>
        /// This option allows single functionality.
        /// </summary>
        public bool AllowSingle { get { return true; } }
        /// <summary>
        /// This option does not handle SSNs.
        /// </summary>
        public bool AllowSSN { get { return false; } }
        /// <summary>
        /// Gets the name of the report.
        /// </summary>
        public string Name { get { return ApplicationObjects.DataDictionary.GetText("P.L.FISAPDepSummaryReport(0)"); } }
        /// <summary>
        /// Gets the output options for the report.
        /// </summary>
        public PrintingEnum.PrinterOutputOptions OutputOptions { get { return PrintingEnum.PrinterOutputOptions.File | PrintingEnum.PrinterOutputOptions.File | PrintingEnum.PrinterOutputOptions.File; } }
        /// <summary>
        /// This option does not use the unimplemented SSN file.
        /// </summary>
        /// <returns>False</returns>
        public bool BuildSSNFile()
        {
            return false;
        }
        /// <summary>
        /// Gets the associated user control for GovPackaging.
        /// </summary>
        /// <returns>A user control for GovPackaging.</returns>
        public UserControl GetInterface()
        {
            if (userInterface == null)
            {
                CoordinateEventArgs coordinateArgs = new CoordinateEventArgs();
                coordinateArgs.DestinationIdentifierCode = "A";
                coordinateArgs.Hint = "GetFISAPUI";
                // The control is obtained from module "A". The "as" cast turns any other returned
                // object into null.
                if (PackagingModule.Instance.OnRequestCoordination(ref coordinateArgs))
                {
                    userInterface = coordinateArgs.Data as UserControl;
                }
            }
            return userInterface;
        }
        /// <summary>
        /// Not used here since SSN functionality is false.
        /// </summary>
        /// <param name="issingle"></param>
        public void OnSingleMultipleChange(bool issingle)
        {
        }
        /// <summary>
        /// Runs the report.
        /// </summary>
        /// <returns>True if the report was successful; false otherwise.</returns>
        public bool Run()
        {
            // The query runs again on every Run, before coordination is attempted.
            DataTable data = QueryData();

            bool handled = false;
            CoordinateEventArgs coordinateArgs = new CoordinateEventArgs();
            coordinateArgs.DestinationIdentifierCode = "A";
            coordinateArgs.Hint = "RunFISAPDependentSummary";
            //using the user interface just in case it functions for FISAP's
            object[] package = { data, userInterface, PackagingModule.Instance.Name };
            coordinateArgs.Data = package;
            if (PackagingModule.Instance.OnRequestCoordination(ref coordinateArgs))
            {
                // The result is the Handled flag set by the receiver, not the outcome of the
                // request. It stays false when the request is not accepted.
                handled = coordinateArgs.Handled;
                if (coordinateArgs.Data != null)
                {
                    // Output is produced only when the returned Data is an IReportEngine. Anything
                    // else is ignored.
                    IReportEngine engine = coordinateArgs.Data as IReportEngine;
                    if (engine != null)
                    {
                        OutputReport(engine);
                    }
                }

            }
            return handled;
        }
        /// <summary>
        /// Not used by this option, SSN functionality is false.
        /// </summary>
        public void ShowSelectionCriteria()
        { }
        /// <summary>
        /// Validates the user-entered options.
        /// </summary>
        /// <returns>True if all required options are entered, false otherwise.</returns>
        public bool ValidateOptions()
        {
            return true;
        }
        /// <summary>
        /// Validates the specified SSN file.  Not used by this option.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>False</returns>
        public bool ValidateSSNFile(string filename)
        {
            return false;
        }
        /// <summary>
        /// Builds the data table of users to display
        /// </summary>
        /// <returns>The built data table</returns>
        private DataTable QueryData()
        {
            DataTable resultTable = new DataTable();
            // Only students with dependency status "D" are selected.
            string dep = "D";
            using (IDbConnection cn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                cn.Open();
                using (IDbCommand cmd = cn.CreateCommand())
                {
                    // The inner joins drop students lacking a tbl_P_Student row or a term 1 row. A
                    // student with several term 1 rows appears once per row. The "?" placeholder
                    // is positional, so the parameters must follow the SQL order.
                    cmd.CommandText = "SELECT tbl_A_Demographic.SSNORIG, tbl_A_Demographic.NAMEL, tbl_A_Demographic.DEPENDENCYSTATUS, tbl_A_Demographic.NAMEF, tbl_A_Demographic.NAMEM, tbl_P_Student.AUTOZERO AS AUTO0EFC, tbl_P_Student.TI AS EFC_FTI, tbl_P_Student.YRCOLL, tbl_P_Student.DEGREE, tbl_P_StudentTermDef.ENROLLDESC AS ENROLLSTAT FROM(tbl_A_Demographic INNER JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG) INNER JOIN tbl_P_StudentTermDef ON tbl_P_Student.SSNORIG = tbl_P_StudentTermDef.SSNORIG WHERE tbl_P_StudentTermDef.TERM = 1 AND DEPENDENCYSTATUS = ?";
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("DEPENDENCYSTATUS", dep, null, -1, null));
                    resultTable.Load(cmd.ExecuteReader());
                    // Only the default view is sorted, lowest EFC_FTI first with ties broken by
                    // SSNORIG. The table's own row order is unchanged.
                    resultTable.DefaultView.Sort = "EFC_FTI, SSNORIG";
                }
            }
            return resultTable;
        }
        #endregion
    }
}
