/*
 * Builds the FISAP report of independent students, those whose DEPENDENCYSTATUS is "I", ordered
 * from the lowest EFC_FTI. GetInterface asks the packaging module, through a coordination request,
 * for a shared FISAP control and caches it in userInterface. Run queries the school database, then
 * sends the rows, that cached control and the module name in a second request; if the handler puts
 * a report engine in Data, the base class OutputReport renders it.
 */
using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    /// <summary>
    /// Independents with the lowest EFC.
    /// </summary>
    public class FISAPEligibleIndependentOptions : PackagingReportOptionBase, IReportOptions, IVisualComponent
    {
        #region Variables
        /// <summary>
        /// Stays null until GetInterface gets a control back, and Run reads it as it is, so the
        /// package carries null if GetInterface was never called or failed.
        /// </summary>
        UserControl userInterface = null;
        #endregion

        #region IReportOptions Implementation
        public bool AllowMultiple { get { return false; } }
		public bool AllowSelectionCriteria { get { return false; } }
		public bool AllowSingle { get { return true; } }			 //allow single
		public bool AllowSSN { get { return false; } }
        public string Name { get { return ApplicationObjects.DataDictionary.GetText("P.L.FISAPIndepReport(0)"); } }
		public PrintingEnum.PrinterOutputOptions OutputOptions { get { return PrintingEnum.PrinterOutputOptions.File | PrintingEnum.PrinterOutputOptions.File | PrintingEnum.PrinterOutputOptions.File; } } //WD, XL, & FILE capable
		public bool BuildSSNFile()
		{
            return false;
        }
		public UserControl GetInterface()
		{
			// Once a control is cached no further request is made; a refused request, or Data that
			// is not a UserControl, leaves it null so the next call asks again.
			if (userInterface == null)
            {
                CoordinateEventArgs coordinateArgs = new CoordinateEventArgs();
                coordinateArgs.DestinationIdentifierCode = "A";
                coordinateArgs.Hint = "GetFISAPUI";
                if (PackagingModule.Instance.OnRequestCoordination(ref coordinateArgs))
                {
                    userInterface = coordinateArgs.Data as UserControl;
                }
            }
			return userInterface;
		}
		public void OnSingleMultipleChange(bool issingle)
		{}
		public bool Run()
		{
			
            DataTable data = QueryData();

            bool handled = false;
            CoordinateEventArgs coordinateArgs = new CoordinateEventArgs();
            coordinateArgs.DestinationIdentifierCode = "A";
            coordinateArgs.Hint = "RunFISAPEligibleIndependent";
            //using the user interface just in case it functions for FISAP's
            object[] package = { data, userInterface, PackagingModule.Instance.Name };
            coordinateArgs.Data = package;
            // A refused request returns false; otherwise Handled is returned whether or not the
            // handler swapped Data for an IReportEngine.
            if (PackagingModule.Instance.OnRequestCoordination(ref coordinateArgs))
            {
                handled = coordinateArgs.Handled;
                if (coordinateArgs.Data != null)
                {
                    IReportEngine engine = coordinateArgs.Data as IReportEngine;
                    if (engine != null)
                    {
                        OutputReport(engine);
                    }
                }

            }
            return handled;
        }
		public void ShowSelectionCriteria()
		{}
		public bool ValidateOptions()
		{
			return true;
		}
		public bool ValidateSSNFile(string filename)
		{
            return false;
		}
        
       private DataTable QueryData()
        {
            DataTable resultTable = new DataTable();
            // Picks independents; the value binds to the single ? placeholder in the query text.
            string ind = "I";
            using (IDbConnection cn = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        cn.Open();
                        using (IDbCommand cmd = cn.CreateCommand())
                        {
                            // The inner joins drop any student lacking a tbl_P_Student row or a
                            // term 1 tbl_P_StudentTermDef row.
                            cmd.CommandText = "SELECT tbl_A_Demographic.SSNORIG, tbl_A_Demographic.NAMEL, tbl_A_Demographic.DEPENDENCYSTATUS, tbl_A_Demographic.NAMEF, tbl_A_Demographic.NAMEM, tbl_P_Student.AUTOZERO AS AUTO0EFC, tbl_P_Student.TI AS EFC_FTI, tbl_P_Student.YRCOLL, tbl_P_Student.DEGREE, tbl_P_StudentTermDef.ENROLLDESC AS ENROLLSTAT FROM(tbl_A_Demographic INNER JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG) INNER JOIN tbl_P_StudentTermDef ON tbl_P_Student.SSNORIG = tbl_P_StudentTermDef.SSNORIG WHERE tbl_P_StudentTermDef.TERM = 1 AND DEPENDENCYSTATUS = ?";
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("DEPENDENCYSTATUS", ind, null, -1, null));
                            resultTable.Load(cmd.ExecuteReader());
                            // Only DefaultView is sorted and the rows keep reader order: EFC_FTI
                            // values 900 then 0 load in that order, but the view yields 0 first,
                            // with ties broken by SSNORIG.
                            resultTable.DefaultView.Sort = "EFC_FTI, SSNORIG";
                        }
                    }
            return resultTable;
        }
        #endregion
    }
}
