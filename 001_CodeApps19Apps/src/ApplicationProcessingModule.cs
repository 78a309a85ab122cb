using DradaVia.ED.Gov.ApplicationProcessing.Entry;
using DradaVia.ED.Gov.ApplicationProcessing.Imports;
using DradaVia.ED.Gov.ApplicationProcessing.Reports;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing
{
    /// <summary>
    /// The Application Processing module ("A"): ISIR and application errors imports, the FAFSA tab of the
    /// student database, the NSLDS view, the list of changes, the FISAP reports Packaging asks for and the
    /// import of the prior year's settings.
    /// </summary>
    public class ApplicationProcessingModule : ModuleBase
    {
        /// <summary>
        /// Beginning of the hints of the FISAP reports; the rest names the report
        /// </summary>
        private const string RunFISAPHint = "RunFISAP";

        /// <summary>
        /// Backing store of Instance. Only the constructor sets it and nothing clears it, so a
        /// second module cannot be made in the same process.
        /// </summary>
        private static ApplicationProcessingModule applicationProcessingModule;
        private OpenStudentBar openStudentBar;
        private IStudent currentStudent;

        /// <summary>
        /// Creates the module; there is only one
        /// </summary>
        public ApplicationProcessingModule()
        {
            // The first module made becomes Instance. ApplicationProcessingSecurityGroup and
            // AppsToolbars reach the module through it, so it must exist before they are used.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                throw new InvalidOperationException("Application Processing Module has already been initialized");
            }
        }

        /// <summary>
        /// The module
        /// </summary>
        public static ApplicationProcessingModule Instance
        {
            get
            {
                return applicationProcessingModule;
            }

            private set
            {
                applicationProcessingModule = value;
            }
        }

        /// <summary>
        /// The desktop runs without the module
        /// </summary>
        public override bool IsRequired
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Name of the module
        /// </summary>
        public override string Name
        {
            get
            {
                return "Application Processing";
            }
        }

        /// <summary>
        /// Identity code of the module
        /// </summary>
        public override string IdentityCode
        {
            get
            {
                return "A";
            }
        }

        /// <summary>
        /// Order of the module: after Global, before Packaging
        /// </summary>
        public override int Priority
        {
            get
            {
                return 11;
            }
        }

        /// <summary>
        /// Version of the module
        /// </summary>
        public override int Version
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// The imports and the student database tab, as the user's rights allow
        /// </summary>
        public override ModuleFunctionality IncludedFunctions
        {
            get
            {
                ModuleFunctionality functions = new ModuleFunctionality();

                // Each right adds its own flag. Either import right grants DataImport, and the
                // Global entry right grants DataEntry, so holding both kinds grants both.
                if (Thread.CurrentPrincipal.IsInRole("Application Processing_IMPORTS_ISIR Data") ||
                    Thread.CurrentPrincipal.IsInRole("Application Processing_IMPORTS_Application Errors"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.DataImport;
                }
                if (Thread.CurrentPrincipal.IsInRole("Global_FILE MENU_Entry"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.DataEntry;
                }

                return functions;
            }
        }

        /// <summary>
        /// The module needs Global, which holds the students
        /// </summary>
        public override string[] ModuleDependency
        {
            get
            {
                // "B" is the identity code of Global, which is also where this module sends its
                // coordination requests.
                return new string[] { "B" };
            }
        }

        /// <summary>
        /// The desktop; setting it follows the desktop's events
        /// </summary>
        public override IApplication ParentApplication
        {
            get
            {
                return this.Parent;
            }

            set
            {
                // Unhooking the previous desktop first keeps each handler from running twice when
                // the property is set again. The value must not be null, because its events are
                // hooked right after.
                if (this.Parent != null)
                {
                    this.Parent.Loading -= Application_Loading;
                    this.Parent.Coordinate -= Application_Coordinate;
                    this.Parent.StudentChanging -= Application_StudentChanging;
                    this.Parent.StudentChanged -= Application_StudentChanged;
                }

                this.Parent = value;
                this.Parent.Loading += Application_Loading;
                this.Parent.Coordinate += Application_Coordinate;
                this.Parent.StudentChanging += Application_StudentChanging;
                this.Parent.StudentChanged += Application_StudentChanged;
            }
        }

        /// <summary>
        /// The student bar of Global, handed over while the desktop loads
        /// </summary>
        public OpenStudentBar OpenStudentBar
        {
            get
            {
                return openStudentBar;
            }
        }

        /// <summary>
        /// Tools | Utilities | Import Prior Year Settings
        /// </summary>
        public override IMenuItem[] GetGlobalMenus()
        {
            List<IMenuItem> menus = new List<IMenuItem>();

            if (Thread.CurrentPrincipal.IsInRole("Application Processing_TOOLS_Prior Year Settings"))
            {
                // The separator uses the same Tools and Utilities path with "-" as its last part.
                // It is added first, so it sits above the import item.
                SeperatorMenu separator = new SeperatorMenu();
                separator.MenuPath = new string[] { ApplicationObjects.DataDictionary.GetText("*.L.TOOLSMENU"), ApplicationObjects.DataDictionary.GetText("*.L.TOOLSUTILITIESMENU"), "-" };
                menus.Add(separator);
                menus.Add(new PriorYearSettingsImportMenuItem());
            }

            return menus.ToArray();
        }

        public override IToolStripItem[] GetGlobalToolStripItems()
        {
            //No global tool strip items for Application Processing
            return null;
        }

        public override ToolStrip[] GetGlobalToolbars()
        {
            //No global tool bars for Application Processing
            return null;
        }

        /// <summary>
        /// The import component and the FAFSA tab of the student database
        /// </summary>
        public override IVisualComponent[] GetVisualComponent(ModuleEnum.VisualComponent componenttype)
        {
            CleanUp();

            IVisualComponent[] components = null;
            // Any other component type leaves components null. The loop below then runs over an
            // empty array and null is returned.
            switch (componenttype)
            {
                case ModuleEnum.VisualComponent.Import:
                    components = new IVisualComponent[] { new ImportComponent() };
                    break;

                case ModuleEnum.VisualComponent.Database:
                    FAFSAEntryComponent entry = new FAFSAEntryComponent();
                    if (this.currentStudent != null)
                    {
                        //the new tab shows the student already open
                        entry.SetStudent(new StudentChangedEventArgs(this.currentStudent, StudentChangingEnum.StudentChangedAction.StudentChanged));
                    }
                    components = new IVisualComponent[] { entry };
                    break;
            }

            //resource management of the returned component
            foreach (IVisualComponent c in components ?? new IVisualComponent[0])
            {
                var disposable = c as IDisposable;
                if (disposable != null)
                {
                    // ItemsToDispose also serves as the list of live tabs: the student events
                    // below walk it to ask and tell the AppsEntryBase tabs.
                    this.ItemsToDispose.Add(disposable);
                }
            }
            return components;
        }

        public override StartupMessage[] GetStartupMessages()
        {
            //No startup messages for Application Processing
            return null;
        }

        public override PendingImport[] GetPendingImports()
        {
            //No pending imports listed by Application Processing
            return null;
        }

        public override int RunQuery(RunQueryArgument query)
        {
            //No query of its own in Application Processing
            return -1;
        }

        public override DataTable GetQueryRecords(RunQueryArgument query)
        {
            //No query of its own in Application Processing
            return null;
        }

        /// <summary>
        /// Sets the NSLDS flag of the students from the NSLDS records on file
        /// </summary>
        /// <returns>True if the flags were set</returns>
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
                        // Clearing every flag first makes students whose NSLDS records are gone
                        // fall back to No. The second statement then sets Yes where at least one
                        // tbl_E_NSLDS row shares the SSNORIG. If the second statement fails, the
                        // flags stay No and false is returned.
                        command.CommandText = "UPDATE tbl_A_Demographic SET HAS_NSLDS = No";
                        command.ExecuteNonQuery();

                        command.CommandText = "UPDATE tbl_A_Demographic, tbl_E_NSLDS SET tbl_A_Demographic.HAS_NSLDS = Yes WHERE tbl_A_Demographic.SSNORIG = tbl_E_NSLDS.SSNORIG";
                        command.ExecuteNonQuery();
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged silently, so the caller only sees false.
                ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.FROMEXTMODULE, ExceptionLoggingEnum.LoggingVerbosity.Silence);
                result = false;
            }
            return result;
        }

        public override string[] ClearFileOptions()
        {
            //Application Processing records are cleared with the student records of Global
            return null;
        }

        public override bool ClearFiles(string recordtype)
        {
            //Application Processing offers no records to clear
            return false;
        }

        public override IDeleteRecord[] GetDeleteComponent()
        {
            //Application Processing offers no delete of its own
            return null;
        }

        public override ISecurityRights GetSecurityGroupComponent()
        {
            return new ApplicationProcessingSecurityGroup();
        }

        private void Application_Loading(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            CoordinateEventArgs query = new CoordinateEventArgs();
            query.DestinationIdentifierCode = "B";
            query.SourceIdentifierCode = this.IdentityCode;
            query.Hint = GlobalRequestConstant.OpenStudentBar;
            // openStudentBar stays null when Global does not answer, and the close items of
            // AppsToolbars use it.
            if (this.OnRequestCoordination(ref query))
            {
                this.openStudentBar = query.Data as OpenStudentBar;
            }
        }

        /// <summary>
        /// Answers the requests sent to Application Processing: GetName, DisplayNSLDS, GetFISAPUI, GetQueryObject and RunFISAP...
        /// </summary>
        private void Application_Coordinate(Object sender, CoordinateEventArgs e)
        {
            // Requests for other modules, or without a hint, are left untouched so their own
            // module can answer them.
            if (e.DestinationIdentifierCode != this.IdentityCode || string.IsNullOrEmpty(e.Hint))
            {
                return;
            }

            switch (e.Hint)
            {
                case "GetName":
                    e.Handled = true;
                    e.Data = this.Name;
                    break;

                case "DisplayNSLDS":
                    e.Handled = true;
                    // A student passed in Data comes first, then the open one. With neither, the
                    // request is still marked handled but nothing is shown.
                    IStudent student = e.Data as IStudent ?? this.currentStudent;
                    if (student != null)
                    {
                        using (FrmNSLDSView nslds = new FrmNSLDSView(student.OriginalSSN))
                        {
                            nslds.ShowDialog();
                        }
                    }
                    break;

                case "GetFISAPUI":
                    e.Handled = true;
                    e.Data = new FISAPOptionsUI();
                    break;

                case "GetQueryObject":
                    e.Handled = true;
                    e.Data = new ApplicationProcessingQuery();
                    break;

                default:
                    FISAPReportCtrl.FISAPReport report;
                    // The hint is "RunFISAP" followed by a member name of FISAPReport, matched
                    // case-sensitively; Enum.TryParse also accepts a number. A suffix that does
                    // not parse leaves the request unhandled.
                    if (e.Hint.StartsWith(RunFISAPHint, StringComparison.Ordinal) && Enum.TryParse(e.Hint.Substring(RunFISAPHint.Length), out report))
                    {
                        e.Handled = true;
                        e.Data = RunFISAP(report, e.Data as object[]);
                    }
                    break;
            }
        }

        /// <summary>
        /// Makes a FISAP report of the students Packaging selected
        /// </summary>
        /// <param name="report">The report wanted</param>
        /// <param name="package">The students (DataTable), the options (UserControl) and the name of the asking module</param>
        /// <returns>The report engine holding the report, or null when it could not be made</returns>
        private IReportEngine RunFISAP(FISAPReportCtrl.FISAPReport report, object[] package)
        {
            // Each part of the package is optional by position. A missing or mistyped students
            // table or options object becomes null, and a missing or null module name falls back
            // to this module's name. For example, a package holding only a DataTable gives
            // ModuleName "Application Processing".
            FISAPReportCtrl controller = new FISAPReportCtrl(report)
            {
                Students = package != null && package.Length > 0 ? package[0] as DataTable : null,
                Options = package != null && package.Length > 1 ? package[1] as FISAPOptionsUI : null,
                ModuleName = package != null && package.Length > 2 && package[2] != null ? package[2].ToString() : this.Name
            };
            // Report errors are shown to the user, and a failed GenerateReport gives the asking
            // module null.
            controller.ReportError += (s, e) => MessageBox.Show(e.Data, Application.ProductName);

            //the engine goes to the asking module, which outputs it
            return controller.GenerateReport() ? controller.Report : null;
        }

        private void Application_StudentChanging(object sender, StudentChangingEventArgs e)
        {
            //if modal student selection only
            if (this.ParentApplication.GetDisplayMode() == ApplicationEnum.DisplayMode.StudentDatabase)
            {
                // Every tab is asked, not just until the first refusal, and one refusal is enough
                // to cancel.
                foreach (IDisposable item in this.ItemsToDispose)
                {
                    if (item is AppsEntryBase && !((AppsEntryBase)item).CanChangeStudent())
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        private void Application_StudentChanged(object sender, StudentChangedEventArgs e)
        {
            // The student is kept in every display mode so that a tab made later by
            // GetVisualComponent still opens on this student. Only in student database mode are
            // the live tabs told.
            this.currentStudent = e.Student;

            //if modal student selection only
            if (this.ParentApplication.GetDisplayMode() == ApplicationEnum.DisplayMode.StudentDatabase)
            {
                foreach (IDisposable item in this.ItemsToDispose)
                {
                    if (item is AppsEntryBase)
                    {
                        ((AppsEntryBase)item).SetStudent(e);
                    }
                }
            }
        }
    }
}
