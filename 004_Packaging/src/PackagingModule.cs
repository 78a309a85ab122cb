/*
 * Hosts the packaging part of the application as a single module instance. It reports which
 * functions, menus and screens the current user may see, with each one gated by role checks on
 * Thread.CurrentPrincipal. Once the host sets ParentApplication, the module listens for loading,
 * coordination and student-change events. Loading asks module "B" for the open-student bar, and
 * student changes reach the entry screens that GetVisualComponent put into ItemsToDispose.
 * VerifyDatabase rebuilds the HAS_PACKAGE flag and recounts the students for each fund, budget,
 * term and methodology code.
 */
using DradaVia.ED.Gov.Packaging.Exports;
using DradaVia.ED.Gov.Packaging.Imports;
using DradaVia.ED.Gov.Packaging.Reports;
using DradaVia.ED.Gov.Packaging.Setups;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// The host talks to this module only through the ModuleBase overrides, and the constructor
    /// allows just one instance per process.
    /// </summary>
    public class PackagingModule : ModuleBase
    {
        /// <summary>
        /// Backing store for Instance. It is set once by the first constructor call and never
        /// cleared.
        /// </summary>
        private static PackagingModule packageModule;
        /// <summary>
        /// Created on first use by ClearFileOptions or ClearFiles, so both methods share one
        /// ClearFiles object.
        /// </summary>
        private ClearFiles clearFiles;
        /// <summary>
        /// Cached by GetDeleteComponent, so every call after the first returns the same array and
        /// the same PackagingDelete.
        /// </summary>
        private IDeleteRecord[] deleteRecords;
        /// <summary>
        /// Stays null until Application_Loading gets a bar back from module "B". It also stays null
        /// if the reply's Data is not an OpenStudentBar.
        /// </summary>
        private OpenStudentBar openStudentBar;
        /// <summary>
        /// Created on the first coordination event and reused for every later request.
        /// </summary>
        private Coordinator coordinator;
        /// <summary>
        /// Updated on every StudentChanged event, whatever the display mode, so it can hold a value
        /// even when no entry screen was notified.
        /// </summary>
        private IStudent currentStudent;
        /// <summary>
        /// Enforces a single instance: the first construction sets Instance, and any second one
        /// throws, leaving the first instance in place.
        /// </summary>
        public PackagingModule ( )
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                throw new InvalidOperationException("Packaging Module has already been initialized");
            }
        }
        /// <summary>
        /// Returns null until the constructor has run once. The setter is private, so only the
        /// constructor can assign it.
        /// </summary>
        public static PackagingModule Instance
        {
            get
            {
                return packageModule;
            }

            private set
            {
                packageModule = value;
            }
        }

        /// <summary>
        /// Returning false marks packaging as optional to the host.
        /// </summary>
        public override bool IsRequired
        {
            get
            {
                return false;
            }
        }

        public override string Name
        {
            get
            {
                return "Packaging";
            }
        }

        /// <summary>
        /// "P" is also the value bound to the module and system filters in GetFileFormatData, and
        /// it is passed to FileFormats.
        /// </summary>
        public override string IdentityCode
        {
            get
            {
                return "P";
            }
        }

        public override int Priority
        {
            get
            {
                return 12;
            }
        }

        public override int Version
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Builds a new flags value on each read, so a change in the principal's roles shows up on
        /// the next access. Each group of role checks ORs in at most one flag, and the groups do
        /// not depend on each other. For example, a user holding only "Packaging_TOOLS_Browse" and
        /// "Global_FILE MENU_Entry" gets Browse | DataEntry. A user with none of these roles gets
        /// whatever a freshly constructed ModuleFunctionality holds.
        /// </summary>
        public override ModuleFunctionality IncludedFunctions
        {
            get
            {
                ModuleFunctionality functions = new ModuleFunctionality();

                // Any one of the seven tools roles is enough to expose Maintenance.
                if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_System") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_Academic Year Profile") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_Fund Maintenance") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_Award Methodology") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_Budgets") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_User-Defined Formulas") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_SAP Values"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.Maintenance;
                }
                if (Thread.CurrentPrincipal.IsInRole("Packaging_IMPORTS_External Add") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_IMPORTS_External Change") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_IMPORTS_ISIR Data") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_IMPORTS_Add Fund Amounts"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.DataImport;
                }
                if (Thread.CurrentPrincipal.IsInRole("Packaging_EXPORT_Packaging Data"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.DataExport;
                }
                if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_File Formats"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.DataFormats;
                }
                if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_Browse"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.Browse;
                }
                // Clearing records is gated by a global utilities role rather than a
                // packaging-prefixed one.
                if (Thread.CurrentPrincipal.IsInRole("Global_UTILITIES_Clear Files"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.ClearRecords;
                }
                if (Thread.CurrentPrincipal.IsInRole("Packaging_FILE MENU_Delete"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.DataDelete;
                }
                if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_Query Tool"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.Query;
                }
                if (Thread.CurrentPrincipal.IsInRole("Global_FILE MENU_Entry"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.DataEntry;
                }

                //if printing tasks are available
                if (Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging Award Letters") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging FISAP") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging Setup") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging Record") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging Lists") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Record_Layout") ||
                    Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Measurement_Tools"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.DataReport;
                }

                return functions;
            }
        }

        /// <summary>
        /// Lists the identity codes of the modules this one depends on. "B" is also the module that
        /// Application_Loading asks for the open-student bar.
        /// </summary>
        public override string[] ModuleDependency
        {
            get
            {
                return new string[] { "B", "A" };
            }
        }

        /// <summary>
        /// Moving handlers off the old parent before switching keeps events from the previous
        /// application from reaching this module. It also keeps a repeated assignment of the same
        /// parent from subscribing each handler twice.
        /// </summary>
        public override IApplication ParentApplication
        {
            get
            {
                return this.Parent;
            }

            set
            {
                if (this.Parent != null)
                {
                    this.Parent.Loading -= Application_Loading;
                    this.Parent.Coordinate -= Application_Coordinate;
                    this.Parent.StudentChanging -= Application_StudentChanging;
                    this.Parent.StudentChanged -= Application_StudentChanged;
                }

                // The new value is dereferenced right away to attach handlers, so the setter
                // expects a non-null application.
                this.Parent = value;
                this.Parent.Loading += Application_Loading;
                this.Parent.Coordinate += Application_Coordinate;
                this.Parent.StudentChanging += Application_StudentChanging;
                this.Parent.StudentChanged += Application_StudentChanged;
            }
        }

        /// <summary>
        /// Filled in by Application_Loading and read by other code that needs the bar this module
        /// registered its query with.
        /// </summary>
        public OpenStudentBar OpenStudentBar
        {
            get
            {
                return openStudentBar;
            }
        }

        public IStudent CurrentStudent
        {
            get
            {
                return currentStudent;
            }
        }

        /// <summary>
        /// Builds a new menu list on every call, adding each item only when the current principal
        /// holds its role. Items are appended in a fixed order: the tools separator and Fund Recon,
        /// Browse, then the process groups, Add Documents and Multiple Entry.
        /// </summary>
        public override IMenuItem[] GetGlobalMenus()
        {
            //Process and Tools Menu
            List<IMenuItem> menus = new List<IMenuItem>();

            //Tools Menu
            SeperatorMenu topseparator = new SeperatorMenu();
            // The tools separator is built unconditionally but added only together with Fund
            // Reconciliation, so Browse alone gets no separator in front of it.
            topseparator.MenuPath = new string[] { ApplicationObjects.DataDictionary.GetText("*.L.TOOLSMENU"), ApplicationObjects.DataDictionary.GetText("*.L.TOOLSUTILITIESMENU"), "-" };

            //Packaging has this menus Tools | Browse, Tools | Fund Recon
            if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_Fund Recon."))
            {
                menus.Add(topseparator);
                menus.Add(new FundReconciliation());
            }

            if (Thread.CurrentPrincipal.IsInRole("Packaging_TOOLS_Browse"))
            {
                menus.Add(new PackagingBrowse());
            }

            //Process Menu
            if (Thread.CurrentPrincipal.IsInRole("Global_PROCESS MENU_Package") ||
                Thread.CurrentPrincipal.IsInRole("Global_PROCESS MENU_Repackage") ||
                Thread.CurrentPrincipal.IsInRole("Global_PROCESS MENU_Unpackage"))
            {
                SeperatorMenu separator = new SeperatorMenu();
                separator.MenuPath = new string[] { ApplicationObjects.DataDictionary.GetText("*.L.ProcessMENU"), "-" };
                menus.Add(separator);
            }

            if (Thread.CurrentPrincipal.IsInRole("Global_PROCESS MENU_Package"))
            {
                menus.Add(new ProcessPackage());
            }

            if (Thread.CurrentPrincipal.IsInRole("Global_PROCESS MENU_Unpackage"))
            {
                menus.Add(new ProcessUnpackage());
            }

            if (Thread.CurrentPrincipal.IsInRole("Global_PROCESS MENU_Repackage"))
            {
                menus.Add(new ProcessRepackage());
            }

            // A second process separator goes in front of the budget and formula items when either
            // of those roles is held. Add Documents and Multiple Entry get no separator of their
            // own.
            if (Thread.CurrentPrincipal.IsInRole("Global_PROCESS MENU_Calculate User-Defined Formulas") || Thread.CurrentPrincipal.IsInRole("Global_PROCESS MENU_Add Budgets"))
            {
                SeperatorMenu separator = new SeperatorMenu();
                separator.MenuPath = new string[] { ApplicationObjects.DataDictionary.GetText("*.L.ProcessMENU"), "-" };
                menus.Add(separator);
            }

            if (Thread.CurrentPrincipal.IsInRole("Global_PROCESS MENU_Add Budgets"))
            {
                menus.Add(new ProcessAddBudget());
            }

            if (Thread.CurrentPrincipal.IsInRole("Global_PROCESS MENU_Calculate User-Defined Formulas"))
            {
                menus.Add(new ProcessCalcUserFormulas());
            }

            if (Thread.CurrentPrincipal.IsInRole("Global_PROCESS MENU_Add Documents"))
            {
                menus.Add(new AddDocumentsPackagingMenuItem());
            }

            if (Thread.CurrentPrincipal.IsInRole("Global_PROCESS MENU_Multiple Entry"))
            {
                menus.Add(new PackagingMultipleEntryMenuItem());
            }

            return menus.ToArray();
        }

        /// <summary>
        /// Returning null rather than an empty array tells the host there are no global tool strip
        /// items.
        /// </summary>
        public override IToolStripItem[] GetGlobalToolStripItems()
        {
            //No Toolstrip Menu global for Packaging yet
            return null;
        }

        public override ToolStrip[] GetGlobalToolbars()
        {
            //No Toolstrip Global for Packaging, yet
            return null;
        }

        /// <summary>
        /// Builds a fresh component for the requested area and hands it back. Any disposable
        /// component is also kept in ItemsToDispose, and the student-change handlers later search
        /// that list for entry screens.
        /// </summary>
        public override IVisualComponent[] GetVisualComponent(ModuleEnum.VisualComponent componenttype)
        {
            // Called on ModuleBase before any new component is built.
            CleanUp();

            IVisualComponent[] components = null;
            switch (componenttype)
            {
                case ModuleEnum.VisualComponent.Setup:
                    components = new IVisualComponent[] { new PackagingSetupComponent() };
                    break;

                case ModuleEnum.VisualComponent.Generation:
                    components = new IVisualComponent[] { new ExportComponent() };
                    break;

                case ModuleEnum.VisualComponent.Import:
                    components = new IVisualComponent[] { new ImportComponent() };
                    break;

                // The file-format screen needs the module's query fields and layouts up front.
                // GetFileFormatData loads them and blocks until both of its background loads
                // finish.
                case ModuleEnum.VisualComponent.FormatData:
                    DataSet control = null;

                    control = GetFileFormatData();
                    components = new IVisualComponent[] { new FileFormats(IdentityCode, control) };
                    break;

                case ModuleEnum.VisualComponent.Query:
                    components = new IVisualComponent[] { new QueryEntryComponent() };
                    break;

                case ModuleEnum.VisualComponent.Reports:
                    // Without any print role, components stays null and the method returns null
                    // for Reports.
                    if (Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging Award Letters") ||
                        Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging FISAP") ||
                        Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging Setup") ||
                        Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging Record") ||
                        Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Packaging Lists") ||
                        Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Record_Layout") ||
                        Thread.CurrentPrincipal.IsInRole("Packaging_PRINT MENU_Measurement_Tools"))
                    {
                        components = new IVisualComponent[] { new ReportComponent() };
                    }
                    break;

                // The Database view is the award entry screen. Application_StudentChanging and
                // Application_StudentChanged can reach it through ItemsToDispose if it derives
                // from PackagingEntryScreenBase.
                case ModuleEnum.VisualComponent.Database:
                    components = new IVisualComponent[] { new AwardEntryComponent() };
                    break;
            }

            //resource management of the returned component
            //add the control to the managed resource
            foreach (IVisualComponent c in components ?? new IVisualComponent[0])
            {
                var disposable = c as IDisposable;
                if (disposable != null)
                {
                    this.ItemsToDispose.Add(disposable);
                }
            }
            return components;
        }

        public override StartupMessage[] GetStartupMessages()
        {
            //No startup Messages defined yet for Packaging
            return null;
        }

        public override PendingImport[] GetPendingImports()
        {
            //No Pending Imports defined yet for Packaging
            return null;
        }

        public override int RunQuery(RunQueryArgument query)
        {
            //No Query defined yet for Packaging
            return -1;
        }

        public override DataTable GetQueryRecords(RunQueryArgument query)
        {
            //No Query defined yet for Packaging
            return null;
        }

        /// <summary>
        /// Rebuilds derived packaging data in the school database in two steps. First, HAS_PACKAGE
        /// is set to No on every demographic row and then back to Yes where an SSNORIG match exists
        /// in tbl_P_Student. Second, the per-code student counts are recomputed. It returns true
        /// only if both steps finish, and any exception is logged silently and turns into false.
        /// </summary>
        public override bool VerifyDatabase()
        {
            bool result = false;
            try
            {
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        // ResetHasFlags returns true once its update has run, and it lets any
                        // database error propagate to the catch below, so this branch is skipped
                        // only by an exception.
                        if (this.ResetHasFlags(command)) //reset HAS_PACKAGE FLAG to zero, to avoid changing the structure of A_Demographic
                        {
                            command.Parameters.Clear();
                            // The join sets the flag for each demographic row that has at least
                            // one packaging student row with the same SSNORIG. Demographic rows
                            // without such a match keep the No written by ResetHasFlags.
                            command.CommandText = @"UPDATE tbl_A_Demographic, tbl_P_Student SET tbl_A_Demographic.HAS_PACKAGE = Yes WHERE tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG AND tbl_A_Demographic.HAS_PACKAGE = No";
                            command.ExecuteNonQuery();

                            // The same open command and connection are reused, so the counts are
                            // computed after the flag update on this connection.
                            result = UpdatePackagingCounts(command);    //update the packaging global counts
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.FROMEXTMODULE, ExceptionLoggingEnum.LoggingVerbosity.Silence);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Both this method and ClearFiles create the helper lazily, so the two work on one
        /// instance whichever is called first.
        /// </summary>
        public override string[] ClearFileOptions()
        {
            if (this.clearFiles == null)
            {
                this.clearFiles = new ClearFiles();
            }
            return this.clearFiles.Options;
        }

        public override bool ClearFiles(string recordtype)
        {
            if (this.clearFiles == null)
            {
                this.clearFiles = new ClearFiles();
            }
            return this.clearFiles.Clear(recordtype);
        }

        /// <summary>
        /// The array is built once and cached, so callers share one PackagingDelete instance across
        /// calls.
        /// </summary>
        public override IDeleteRecord[] GetDeleteComponent()
        {
            if (this.deleteRecords == null)
            {
                this.deleteRecords = new IDeleteRecord[] { new PackagingDelete() };
            }
            return this.deleteRecords;
        }

        /// <summary>
        /// Unlike the delete component, a new security group object is created on every call.
        /// </summary>
        public override ISecurityRights GetSecurityGroupComponent()
        {
            return new PackagingSecurityGroup();
        }

        /// <summary>
        /// Recounts students for four reference tables in the same pattern. Each table is locked,
        /// its STUDENTS column is set to 0, and then one UPDATE per code found in the source rows
        /// writes the count. A table whose lock is refused is skipped without changing the result,
        /// so true means no exception was thrown, not that all four tables were recounted.
        /// </summary>
        private bool UpdatePackagingCounts(IDbCommand cmd)
        {
            //Check FUND, STUDENTS, TERM, METHODOLOGY AND BUDGETS. Generate the number of Students assign to a reference code
            bool result = false;
            // The registered process id owns the table locks taken below. It is unregistered in
            // finally on both success and failure.
            Guid myProcess = ApplicationObjects.RecordLock.RegisterProcess();
            try
            {
                if (ApplicationObjects.RecordLock.LockTable(myProcess, "tbl_P_Fund", true))
                {
                    cmd.Parameters.Clear();
                    // Zeroing first means a code that no longer appears in any student row ends
                    // with 0, because the loop below only touches codes that are present.
                    cmd.CommandText = "UPDATE tbl_P_Fund SET STUDENTS = 0";
                    cmd.ExecuteNonQuery();
                    System.Data.DataTable results = new System.Data.DataTable();
                    // A student is counted once per distinct SSNORIG, NAMEID, TRANS and CODE
                    // combination. For example, two rows with the same key and fund code X add 1
                    // to X, while the same student under two different TRANS values adds 2.
                    cmd.CommandText = "Select Code, count(*) as students from (select distinct SSNORIG, NAMEID, TRANS, CODE from tbl_P_StudentFund where Code is not null) group by code ";

                    // The rows are fully loaded into memory before the loop, so the reader is
                    // closed before the same command is reused for the updates.
                    results.Load(cmd.ExecuteReader());
                    for (int i = 0; i < results.Rows.Count; i++)
                    {
                        cmd.Parameters.Clear();
                        cmd.CommandText = "UPDATE tbl_P_Fund SET STUDENTS = ? WHERE CODE = ? ";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("STUDENTS", results.Rows[i].Field<int>("students")));
                        // DataTable column lookup falls back to a case-insensitive match, so
                        // "CODE" here finds the column named Code in the select.
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("CODE", results.Rows[i].Field<string>("CODE")));
                        cmd.ExecuteNonQuery();
                    }
                }

                // Each statement runs on its own, so a failure in this block or a later one leaves
                // the tables before it already recounted.
                if (ApplicationObjects.RecordLock.LockTable(myProcess, "tbl_P_Budget", true))
                {
                    cmd.Parameters.Clear();
                    cmd.CommandText = "UPDATE tbl_P_Budget SET STUDENTS = 0";
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    // Budget counts come from tbl_P_Student.BUDCODE and are written to
                    // tbl_P_Budget.CODE.
                    cmd.CommandText = "Select BUDCODE, count(*) as students from (select distinct SSNORIG, NAMEID, TRANS, BUDCODE from tbl_P_Student where BudCode is not null) group by BUDCODE ";
                    System.Data.DataTable results = new System.Data.DataTable();
                    results.Load(cmd.ExecuteReader());
                    for (int i = 0; i < results.Rows.Count; i++)
                    {
                        cmd.Parameters.Clear();
                        cmd.CommandText = "UPDATE tbl_P_Budget SET STUDENTS = ? WHERE CODE = ? ";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("STUDENTS", results.Rows[i].Field<int>("students")));
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("CODE", results.Rows[i].Field<string>("BUDCODE")));
                        cmd.ExecuteNonQuery();
                    }
                }

                if (ApplicationObjects.RecordLock.LockTable(myProcess, "tbl_P_Term", true))
                {
                    cmd.Parameters.Clear();
                    cmd.CommandText = "UPDATE tbl_P_Term SET STUDENTS = 0";
                    cmd.ExecuteNonQuery();

                    cmd.Parameters.Clear();
                    // Term counts are keyed by the student's AYPROFILE value and written to
                    // tbl_P_Term.CODE.
                    cmd.CommandText = "Select AYPROFILE, count(*) as students from (select distinct SSNORIG, NAMEID, TRANS, AYPROFILE from tbl_P_Student where ayprofile is not null) group by AYPROFILE ";
                    System.Data.DataTable results = new System.Data.DataTable();
                    results.Load(cmd.ExecuteReader());
                    for (int i = 0; i < results.Rows.Count; i++)
                    {
                        cmd.Parameters.Clear();
                        cmd.CommandText = "UPDATE tbl_P_Term SET STUDENTS = ? WHERE CODE = ? ";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("STUDENTS", results.Rows[i].Field<int>("students")));
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("CODE", results.Rows[i].Field<string>("AYPROFILE")));
                        cmd.ExecuteNonQuery();
                    }
                }

                if (ApplicationObjects.RecordLock.LockTable(myProcess, "tbl_P_Methodology", true))
                {
                    cmd.Parameters.Clear();
                    cmd.CommandText = "UPDATE tbl_P_Methodology SET STUDENTS = 0";
                    cmd.ExecuteNonQuery();

                    // Parameters were cleared before the preceding UPDATE, so this parameterless
                    // select can reuse the command without clearing them again.
                    cmd.CommandText = "Select METHODCODE, count(*) as students from (select distinct SSNORIG, NAMEID, TRANS, METHODCODE from tbl_P_Student where methodcode is not null) group by METHODCODE ";
                    System.Data.DataTable results = new System.Data.DataTable();
                    results.Load(cmd.ExecuteReader());
                    for (int i = 0; i < results.Rows.Count; i++)
                    {
                        cmd.Parameters.Clear();
                        cmd.CommandText = "UPDATE tbl_P_Methodology SET STUDENTS = ? WHERE CODE = ? ";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("STUDENTS", results.Rows[i].Field<int>("students")));
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("CODE", results.Rows[i].Field<string>("METHODCODE")));
                        cmd.ExecuteNonQuery();
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                // Unlike VerifyDatabase, this handler passes true as the second logger argument.
                ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.FROMEXTMODULE, ExceptionLoggingEnum.LoggingVerbosity.Silence);
                result = false;
            }
            finally
            {
                ApplicationObjects.RecordLock.UnregisterProcess(myProcess);
            }

            return result;
        }

        /// <summary>
        /// Writes No into HAS_PACKAGE on every demographic row so that VerifyDatabase can set Yes
        /// only where a packaging record exists. Errors are not caught here, so the caller's
        /// handler deals with them.
        /// </summary>
        private bool ResetHasFlags(IDbCommand cmd)
        {
            bool result = true;
            cmd.CommandText = "UPDATE tbl_A_Demographic SET HAS_PACKAGE = No ";
            cmd.ExecuteNonQuery();

            return result;
        }

        /// <summary>
        /// Loads the data for the file-format screen with two tasks that run in parallel on
        /// separate connections. One reads query-field captions from the application database. The
        /// other reads user layouts, their fields, and a second copy of the query fields from the
        /// school database. The result holds tbl_A_QueryFields, with the school rows merged in,
        /// plus tbl_A_UserLayout and tbl_A_UserLayoutFields.
        /// </summary>
        private DataSet GetFileFormatData()
        {
            DataSet viewDataSet = new DataSet("FileFormatData");
            // create Applications Tasks for retrieving Formats
            List<Task<DataSet>> applicationTasks = new List<Task<DataSet>>();

            //building the Query Queries Tables Object
            Task<DataSet> queryQuriesTables = Task.Factory.StartNew<DataSet>(() =>
            {
                // The positional ? parameter receives IdentityCode ("P"). Rows for this module are
                // limited to demographic, student, student budget and student fund fields, and
                // rows with Module '*' add user-database fields.
                DataTable viewQueryFields = new DataTable("tbl_A_QueryFields");

                string opQueryFields = "SELECT q.[QryFieldId], q.[Module], q.[ModuleOfField], q.[ID], q.[CaptionType] FROM tbl_A_QueryFields q inner join datadictionary dd on q.id = dd.id and q.[ModuleOfField] = dd.[Module] WHERE dd.[Category] = 'F' and ((q.[Module] = ? AND  (ucase(TableFieldName) like 'TBL_A_DEMOGRAPHIC.%' OR ucase(TableFieldName) like 'TBL_P_STUDENT.%' OR ucase(TableFieldName) like 'TBL_P_STUDENTBUDGET.%' OR ucase(TableFieldName) like 'TBL_P_STUDENTFUND.%'))  OR (q.[Module] = '*' and ucase(TableFieldName) like 'TBL_A_USERDATABASE.%'))";
                try
                {
                    using (IDbConnection connection = ApplicationObjects.ApplicationDatabase.CreateConnection())
                    {
                        connection.Open();
                        using (IDbCommand command = ApplicationObjects.ApplicationDatabase.CreateCommand(opQueryFields, connection))
                        {
                            command.Parameters.Add(ApplicationObjects.ApplicationDatabase.CreateParameter("1", this.IdentityCode));
                            viewQueryFields.Load(command.ExecuteReader(), LoadOption.OverwriteChanges);
                            viewQueryFields.DefaultView.Sort = "ID";
                        }
                    }
                }
                catch (System.Data.Common.DbException ex)
                {
                    // Only DbException is caught inside the task. The task then still completes
                    // and returns whatever rows were loaded, possibly none.
                    ApplicationObjects.Logger?.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.FROMEXTMODULE, ExceptionLoggingEnum.LoggingVerbosity.Silence);
                }

                return new DataSet()
                {
                    Tables =
                    {
                        viewQueryFields
                    }
                };
            });

            //building the Layout Tables Object
            Task<DataSet> pageLayoutTables = Task.Factory.StartNew<DataSet>(() =>
            {
                DataTable viewUserLayout = new DataTable("tbl_A_UserLayout");
                DataTable viewUserLayoutFields = new DataTable("tbl_A_UserLayoutFields");
                DataTable viewQueryFields2 = new DataTable("tbl_A_QueryFields2");

                string opLayout = string.Empty;
                try
                {
                    using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        connection.Open();
                        // The layouts are filtered on SYSTEM = IdentityCode, so only layouts
                        // belonging to this module load.
                        opLayout = "SELECT [CODE], [TITLE], [SYSTEM], [ID] FROM tbl_A_UserLayout WHERE [SYSTEM] = ?";
                        using (IDbCommand command = ApplicationObjects.SchoolDatabase.CreateCommand(opLayout, connection))
                        {
                            command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", this.IdentityCode));
                            viewUserLayout.Load(command.ExecuteReader(), LoadOption.OverwriteChanges);
                            viewUserLayout.DefaultView.Sort = "CODE";

                            // CODE plus SYSTEM form the key, so one code can repeat across systems
                            // but not within this module's rows.
                            viewUserLayout.PrimaryKey = new DataColumn[]
                            {
                                viewUserLayout.Columns["CODE"]
                                , viewUserLayout.Columns["SYSTEM"]
                            };
                        }

                        // The subquery limits layout fields to the IDs of this module's layouts,
                        // using the same filter as the query above.
                        opLayout = "SELECT [ID] AS [ID], [Sequence] AS [Sequence], [FieldId] AS [FIELDID], [RecordType] AS [RecordType] FROM tbl_A_UserLayoutFields WHERE ID IN (SELECT [ID] FROM tbl_A_UserLayout where [SYSTEM] = ?)";
                        using (IDbCommand command = ApplicationObjects.SchoolDatabase.CreateCommand(opLayout, connection))
                        {
                            command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", this.IdentityCode));
                            viewUserLayoutFields.Load(command.ExecuteReader(), LoadOption.OverwriteChanges);
                            viewUserLayoutFields.DefaultView.Sort = "SEQUENCE";
                            // DataTable column lookup is case-insensitive when there is no exact
                            // match, so "RECORDTYPE" and "SEQUENCE" resolve to the aliased
                            // RecordType and Sequence columns.
                            viewUserLayoutFields.PrimaryKey = new DataColumn[]
                            {
                                    viewUserLayoutFields.Columns["ID"]
                                    , viewUserLayoutFields.Columns["RECORDTYPE"]
                                    , viewUserLayoutFields.Columns["SEQUENCE"]
                            };
                        }

                        //DataDictionary A_Userlayout Field Captions
                        opLayout = "SELECT q.[QryFieldId], q.[Module], q.[ModuleOfField], q.[ID], q.[CaptionType] FROM tbl_A_QueryFields q inner join datadictionary dd on q.id = dd.id and q.[ModuleOfField] = dd.[Module] WHERE dd.[Category] = 'F' and ((q.[Module] = ? AND  (ucase(TableFieldName) like 'TBL_A_DEMOGRAPHIC.%' OR ucase(TableFieldName) like 'TBL_P_STUDENT.%' OR ucase(TableFieldName) like 'TBL_P_STUDENTBUDGET.%' OR ucase(TableFieldName) like 'TBL_P_STUDENTFUND.%'))  OR (q.[Module] = '*' and ucase(TableFieldName) like 'TBL_A_USERDATABASE.%'))";
                        using (IDbCommand command = ApplicationObjects.SchoolDatabase.CreateCommand(opLayout, connection))
                        {
                            command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", this.IdentityCode));
                            viewQueryFields2.Load(command.ExecuteReader(), LoadOption.OverwriteChanges);
                            viewQueryFields2.DefaultView.Sort = "ID";
                        }
                    }
                }
                catch (System.Data.Common.DbException ex)
                {
                    ApplicationObjects.Logger?.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.FROMEXTMODULE, ExceptionLoggingEnum.LoggingVerbosity.Silence);
                }

                return new DataSet()
                {
                    Tables =
                    {
                        viewUserLayout
                        , viewUserLayoutFields
                        , viewQueryFields2
                    }
                };
            });

            //add to the tasks list
            applicationTasks.AddRange(
                new Task<DataSet>[] {
                    queryQuriesTables
                    , pageLayoutTables
                });

            // Blocks the calling thread until both loads finish, so the screen is built only after
            // its data is present.
            Task.WaitAll(applicationTasks.ToArray());

            DataTable viewQueryFields2_ = null;

            //populate the tables
            foreach (Task<DataSet> task in applicationTasks)
            {
                if (task.Exception == null)
                {
                    // A DataTable can belong to only one DataSet. Each table is therefore detached
                    // from the task's set before it is added to viewDataSet, and index 0 is
                    // re-read because removal shifts the rest down.
                    while (task.Result.Tables.Count > 0)
                    {
                        DataTable table = task.Result.Tables[0];
                        task.Result.Tables.Remove(table);

                        if (table.TableName == "tbl_A_QueryFields2")
                        {
                            viewQueryFields2_ = table;
                        }
                        else
                        {
                            viewDataSet.Tables.Add(table);
                        }
                    }
                }
                else
                {
                    ApplicationObjects.Logger?.LogException(task.Exception, true, ExceptionLoggingEnum.ExceptionType.FROMEXTMODULE, ExceptionLoggingEnum.LoggingVerbosity.Silence);
                }
            }

            // Neither query-field table has a primary key, so Merge appends the school rows to the
            // application rows instead of matching them up. With preserveChanges false, incoming
            // values take precedence.
            viewDataSet.Tables["tbl_A_QueryFields"].Merge(viewQueryFields2_, false);

            return viewDataSet;
        }

        /// <summary>
        /// Runs when the host application loads. It sends module "B" an OpenStudentBar request
        /// through coordination and keeps the returned bar. If a bar comes back, it registers
        /// PackagingQuery under this module's Name. If the request is refused or Data is some other
        /// type, openStudentBar stays null and no query is added.
        /// </summary>
        private void Application_Loading(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            CoordinateEventArgs query = new CoordinateEventArgs();
            query.DestinationIdentifierCode = "B";
            query.SourceIdentifierCode = this.IdentityCode;
            query.Hint = GlobalRequestConstant.OpenStudentBar;
            if (this.OnRequestCoordination(ref query))
            {
                this.openStudentBar = query.Data as OpenStudentBar;

                if (this.openStudentBar != null)
                {
                    this.openStudentBar.AddQuery(this.Name, new PackagingQuery());
                }
            }
        }

        /// <summary>
        /// The Coordinator is created on the first request and reused, so all coordination requests
        /// from other modules go through one instance.
        /// </summary>
        private void Application_Coordinate(Object sender, CoordinateEventArgs e)
        {
            if (this.coordinator == null)
            {
                coordinator = new Coordinator();
            }
            this.coordinator.ProcessRequest(e);
        }

        /// <summary>
        /// Applies only in the StudentDatabase display mode. Every entry screen held in
        /// ItemsToDispose is asked whether it can let the student change. A single refusal sets
        /// Cancel, and later screens cannot clear it, because the loop only ever writes true.
        /// </summary>
        private void Application_StudentChanging(object sender, StudentChangingEventArgs e)
        {
            //if modal student selection only
            if (this.ParentApplication.GetDisplayMode() == ApplicationEnum.DisplayMode.StudentDatabase)
            {
                foreach (IDisposable item in this.ItemsToDispose)
                {
                    if (item is PackagingEntryScreenBase && !((PackagingEntryScreenBase)item).CanChangeStudent())
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// The current student is recorded first, in any display mode. Only in StudentDatabase mode
        /// is each packaging entry screen in ItemsToDispose handed the event so that it can load
        /// the new student.
        /// </summary>
        private void Application_StudentChanged(object sender, StudentChangedEventArgs e)
        {
            this.currentStudent = e.Student;

            //if modal student selection only
            if (this.ParentApplication.GetDisplayMode() == ApplicationEnum.DisplayMode.StudentDatabase)
            {
                foreach (IDisposable item in this.ItemsToDispose)
                {
                    if (item is PackagingEntryScreenBase)
                    {
                        ((PackagingEntryScreenBase)item).SetStudent(e);
                    }
                }
            }
        }
    }
}
