/*
 * Supplies the packaging module's print menu by building the list of report options the current
 * user's roles allow and showing them in one PrintStandardInterface. Local report options are
 * added per role. User-defined letters and the student summary are requested from another module
 * through the coordination call, with one request per row of letter text. GetInterface builds the
 * list once and caches the control, and Run and ShowSelectionCritiera use that cached control, so
 * GetInterface must come first. Selection-criteria events from the control are raised again with
 * this component as sender.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging.Properties;

namespace DradaVia.ED.Gov.Packaging.Reports
{
    public class ReportComponent : IPrint
    {
        private PrintStandardInterface userInterface;
        public event EventHandler<SelectionCritieraEnableEventArgs> EnableSelectionCriteria;

        public Image Icon
        {
            get { return Resources.PackagingSetup.ToBitmap(); }
        }

        public string Name { get { return PackagingModule.Instance.Name; } }

        /// <summary>
        /// Name of the report to preselect; it is read only when the control is first built.
        /// </summary>
        public string DefaultReport { get; set; }

        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            return true;
        }

        public void DisplayHelp()
        {
            Genlib.ShowHelp(GetInterface(), "P", (int)Module.ModuleNameCodeValueEnum.Packaging);
        }

        public List<IReportOptions> GetAvailableReports()
        {
            List<IReportOptions> options = new List<IReportOptions>();

            // Each role check adds its own group of options, so a user with none of these roles
            // gets an empty list.
            if (Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging FISAP"))
            {
                options.Add(new FISAPEligibleDependentOptions());
                options.Add(new FISAPEligibleIndependentOptions());
                options.Add(new FISAPDependentSummaryOptions());
                options.Add(new FISAPIndependentSummaryOptions());
            }

            if (Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging Award Letters"))
            {
                options.Add(new LettersAwardOptions());
            }

            if (Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging Lists"))
            {
                options.Add(new ListFundMaintenanceOptions());
                options.Add(new ListStudentsByFundCodeOptions());
                options.Add(new ListPackagedStudentsOptions());
                options.Add(new ListUnpackagedStudentsOptions());
                options.Add(new ListEnteredPackagingRecordsOptions());
                options.Add(new ListFundsForecastOptions());
            }

            if (Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging Setup"))
            {
                options.Add(new ListPackagingSetupOptions());
            }

            if (Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging Record"))
            {
                options.Add(new PackagingRecordOptions());
            }

            if (Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Measurement_Tools"))
            {
                options.Add(new MeasurementToolsFundsOptions());
            }

            if (Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Record_Layout"))
            {
                options.Add(new RLUserDefinedFormatOptions());
            }

            if (Thread.CurrentPrincipal.IsInRole("Global_PRINT_User-Defined Letters"))
            {
                // Makes one request per user-defined letter row, passing the module name, the
                // letter title and text, the greeting and name-type flags, and a new
                // PackagingQuery.
                foreach (DataRow dr in GetUserDefinedLetterData().Rows)
                {
                    var coordArgs = new CoordinateEventArgs();
                    coordArgs.DestinationIdentifierCode = "B";
                    coordArgs.Hint = "GetUserDefinedLetter";
                    coordArgs.Data = new object[]
                    {
                        PackagingModule.Instance.Name, dr["UserDefinedTitle"].ToString(),
                        dr["UserDefinedText"].ToString(), Convert.ToBoolean(dr["Greeting"]),
                        Convert.ToBoolean(dr["NameType"]), new PackagingQuery()
                    };
                    // The coordination target replaces Data with an options object. That object is
                    // added only when the call returns true and Data is not null, and it is cast
                    // to IReportOptions.
                    if (PackagingModule.Instance.OnRequestCoordination(ref coordArgs) && coordArgs.Data != null)
                    {
                        options.Add((IReportOptions)coordArgs.Data);
                    }
                }
            }

            if (Thread.CurrentPrincipal.IsInRole("Global_PRINT_Student Summary"))
            {
                var coordArgs = new CoordinateEventArgs();
                coordArgs.DestinationIdentifierCode = "B";
                coordArgs.Hint = "GetStudentSummaryReport";
                // The student summary request sends the module identity code, not its name.
                coordArgs.Data = new object[] {PackagingModule.Instance.IdentityCode, new PackagingQuery()};
                if (PackagingModule.Instance.OnRequestCoordination(ref coordArgs) && coordArgs.Data != null)
                {
                    options.Add((IReportOptions)coordArgs.Data);
                }
            }

            return options;
        }

        public UserControl GetInterface()
        {
            if (userInterface == null)
            {
                // The option list and its role checks are evaluated only here, so later changes to
                // roles don't alter the cached control.
                userInterface = new PrintStandardInterface(GetAvailableReports().ToArray(),
                    PackagingModule.Instance.IdentityCode, DefaultReport);
                userInterface.EnableSelectionCriteria += OnEnableSelectionCriteria;
            }

            return userInterface;
        }

        public bool Run()
        {
            // Uses the cached control, so GetInterface must have been called first.
            return userInterface.RunCurrentReport();
        }

        public void ShowSelectionCritiera()
        {
            userInterface.ShowSelectionCritiera();
        }

        #region IDisposable Support
        private bool disposedValue; // To detect redundant calls

        /// <summary>
        /// Disposes the control on the first call; later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (userInterface != null)
                    {
                        userInterface.Dispose();
                    }
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        private void OnEnableSelectionCriteria(object sender, SelectionCritieraEnableEventArgs e)
        {
            // Forwards the event with this component as sender, so listeners see the print
            // component rather than the control.
            EnableSelectionCriteria?.Invoke(this, e);
        }

        private DataTable GetUserDefinedLetterData()
        {
            // Reads USRDEF rows for this module's identity code or for the shared '*' system.
            DataTable workData = new DataTable("tbl_A_ReportText");
            try
            {
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = ApplicationObjects.SchoolDatabase.CreateCommand(
                        "SELECT [SYSTEM], [UserDefinedText], [UserDefinedTitle], [Greeting], [NameType] FROM tbl_A_ReportText WHERE ([SYSTEM] = ? OR [SYSTEM] = '*') and [TYPE] = 'USRDEF'",
                        conn))
                    {
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1",
                            PackagingModule.Instance.IdentityCode));
                        workData.Load(cmd.ExecuteReader(), LoadOption.OverwriteChanges);
                        workData.DefaultView.Sort = "UserDefinedTitle";
                    }
                }
            }
            catch (DbException ex)
            {
                // A database error is logged and the table is returned as loaded so far (empty if
                // nothing loaded), so the letters are left out of the menu.
                ApplicationObjects.Logger?.LogException(ex);
            }

            return workData;
        }
    }
}
