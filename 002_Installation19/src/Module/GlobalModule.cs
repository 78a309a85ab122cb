/*
 * Central module object that the desktop drives through ModuleBase overrides. The parent
 * application's Coordinate, StudentChanging and StudentChanged events are wired when
 * ParentApplication is set. Coordination requests from other modules are answered in
 * Application_Coordinate, including the student bar, NSLDS presence, FAA URLs and Global report
 * options. The open student is tracked in currentStudent. Entry tabs built by GetVisualComponent
 * go into ItemsToDispose, and the student events later find them there to veto or follow a student
 * change. VerifyDatabase registers the FTRANSNO field positions before running the startup
 * validation checks, whose StartupChecks instance GetStartupMessages reuses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global.Entry;

namespace DradaVia.ED.Gov.Global
{
    /// <summary>
    /// The Global module (B): the student database the other modules build on (the student bar, notes, user data,
    /// document tracking), queries, the Global reports, multiple entry and the checks run at start.
    /// </summary>
    public class GlobalModule : ModuleBase
    {
        /// <summary>
        /// The tbl_A_Demographic fields whose change marks a position of FTRANSNO, in position order
        /// </summary>
        private static readonly string[] TransactionFields =
        {
            "SSNCURR", "SSNCHGDATE", "ARN", "DOB", "DOBCHGDATE", "NAMEF", "NAMEM", "NAMEL", "NAMEID", "CITIZEN",
            "LADDRESS", "LCITY", "LSTATE", "LZIP", "LPHONE", "LADDRCHGDATE", "PADDRESS", "PCITY", "PSTATE", "PZIP",
            "PPHONE", "PADDRCHGDATE", "COUNTRYCODE", "EMAIL", "EMAIL2", "ENROLLSTAT", "LICNUM", "LICSTATE", "STATELEGAL", "STATELEGALDATE",
            "DEPENDENCYSTATUS", "LETTERCT", "DOCSTAT", "LASTMAILDATE", "TRANS", "TRANS_PAID_ON", "ACTIVETRANS", "PREVTRANS", "ACTIVETRANID", "ACTIVETRANDT",
            "INSTUSE", "INTERVIEWDATE", "COUNSCOMPDATE", "ISIRDLPLUSMPN", "ISIRDLGRADMPN", "PELLSTAT", "ISIRDLMPN", "TEACHENTRANCEDATE", "TEACHEXITDATE", "PREVSSN",
            "PREVNAMEL", "PREVDOB", "ATBCODE", "ATBCOMPLETIONDATE", "ATBSTATECODE", "ATBTESTADMINISTRATORCODE", "ATBTESTCODE", "HAS_PACKAGE", "HAS_NSLDS", "HAS_LOAN",
            "HAS_NOTE", "HAS_DOCUTRACK", "HAS_PELL", "HAS_TEACH", "HAS_ATB", "SOURCE"
        };

        /// <summary>
        /// Backing store of Instance; the constructor fills it, and it is never cleared here.
        /// </summary>
        private static GlobalModule globalModule;
        /// <summary>
        /// Created lazily by the OpenStudentBar property; stays null until something asks for the
        /// bar.
        /// </summary>
        private OpenStudentBar openStudentBar;
        /// <summary>
        /// Shared by GetStartupMessages and VerifyDatabase, and created by whichever of them runs
        /// first.
        /// </summary>
        private StartupChecks startupChecks;
        /// <summary>
        /// Replaced on every StudentChanged event; read when new entry tabs are built and for the
        /// NSLDS check.
        /// </summary>
        private IStudent currentStudent;

        /// <summary>
        /// Enforces a single instance per process: the first construction publishes itself as
        /// Instance, and any later construction throws.
        /// </summary>
        public GlobalModule()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                throw new InvalidOperationException("Global Module has already been initialized");
            }
        }

        public static GlobalModule Instance
        {
            get
            {
                return globalModule;
            }

            private set
            {
                globalModule = value;
            }
        }

        public override bool IsRequired
        {
            get
            {
                return true;
            }
        }

        public override string Name
        {
            get
            {
                return "Global";
            }
        }

        public override string IdentityCode
        {
            get
            {
                return "B";
            }
        }

        public override int Priority
        {
            get
            {
                return 1;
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
        /// Builds the flag set from the current principal's roles. Maintenance and DataEntry are
        /// each added only with their role, while Query and DataReport are always present. For
        /// example, a user holding only "Global_FILE MENU_Entry" gets DataEntry, Query and
        /// DataReport.
        /// </summary>
        public override ModuleFunctionality IncludedFunctions
        {
            get
            {
                ModuleFunctionality functions = new ModuleFunctionality();

                if (Thread.CurrentPrincipal.IsInRole("Global_SETUP_School"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.Maintenance;
                }

                if (Thread.CurrentPrincipal.IsInRole("Global_FILE MENU_Entry"))
                {
                    functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.DataEntry;
                }

                //queries and the Global reports are open to every user; each report checks its own right
                functions.Functions = functions.Functions | ModuleFunctionality.ProvidedFunctionality.Query | ModuleFunctionality.ProvidedFunctionality.DataReport;

                return functions;
            }
        }

        public override string[] ModuleDependency
        {
            get
            {
                return new string[0];
            }
        }

        public override IApplication ParentApplication
        {
            get
            {
                return this.Parent;
            }

            // Handlers are detached from the previous parent before reattaching, so reassigning
            // the parent does not leave a second subscription that would run each handler twice.
            set
            {
                if (this.Parent != null)
                {
                    this.Parent.Coordinate -= this.Application_Coordinate;
                    this.Parent.StudentChanging -= this.Application_StudentChanging;
                    this.Parent.StudentChanged -= this.Application_StudentChanged;
                }

                this.Parent = value;
                this.Parent.Coordinate += this.Application_Coordinate;
                this.Parent.StudentChanging += this.Application_StudentChanging;
                this.Parent.StudentChanged += this.Application_StudentChanged;
            }
        }

        /// <summary>
        /// The student bar every module's entry screens show
        /// </summary>
        public OpenStudentBar OpenStudentBar
        {
            // Lazy creation means the GlobalQuery is added to the bar exactly once, on the first
            // request; later calls return the same bar.
            get
            {
                if (this.openStudentBar == null)
                {
                    this.openStudentBar = new OpenStudentBar();
                    this.openStudentBar.AddQuery(this.Name, new GlobalQuery());
                }

                return this.openStudentBar;
            }
        }

        /// <summary>
        /// The student open in the desktop, null when none is
        /// </summary>
        public IStudent CurrentStudent
        {
            get { return this.currentStudent; }
        }

        /// <summary>
        /// Each menu item is added only when the user holds its role, so the array may be empty but
        /// is never null.
        /// </summary>
        public override IMenuItem[] GetGlobalMenus()
        {
            List<IMenuItem> menus = new List<IMenuItem>();

            //Process | Multiple Entry | Global
            if (Thread.CurrentPrincipal.IsInRole("Global_PROCESS MENU_Multiple Entry"))
            {
                menus.Add(new GlobalMultipleEntryMenuItem());
            }

            //Tools | File Management
            if (Thread.CurrentPrincipal.IsInRole("Global_SETUP_File Management"))
            {
                menus.Add(new FileManagementMenuItem());
            }

            return menus.ToArray();
        }

        public override IToolStripItem[] GetGlobalToolStripItems()
        {
            //the student bar shows with the entry screens, not on the desktop's tool bar
            return null;
        }

        public override ToolStrip[] GetGlobalToolbars()
        {
            //the student bar shows with the entry screens, not on the desktop's tool bar
            return null;
        }

        /// <summary>
        /// CleanUp runs before new components are made. Every disposable component returned is then
        /// added to ItemsToDispose. The student event handlers search that collection for entry
        /// tabs, so a tab left out of it would neither follow nor veto student changes.
        /// </summary>
        public override IVisualComponent[] GetVisualComponent(ModuleEnum.VisualComponent componenttype)
        {
            this.CleanUp();

            IVisualComponent[] components = null;
            switch (componenttype)
            {
                // Without the school setup role, components stays null, and null is what the
                // caller receives.
                case ModuleEnum.VisualComponent.Setup:
                    if (Thread.CurrentPrincipal.IsInRole("Global_SETUP_School"))
                    {
                        components = new IVisualComponent[] { new SchoolSetup() };
                    }

                    break;

                case ModuleEnum.VisualComponent.Query:
                    components = new IVisualComponent[] { new QueryEntryComponent() };
                    break;

                case ModuleEnum.VisualComponent.Reports:
                    components = new IVisualComponent[] { new DradaVia.ED.Gov.Global.Reports.ReportComponent() };
                    break;

                case ModuleEnum.VisualComponent.Database:
                    // For each tab, the menu bar is built before FollowStudent, so the student can
                    // be loaded into the menus. A null currentStudent makes FollowStudent disable
                    // the tab and set it for student selection.
                    GlobalEntryScreenBase[] entries = { new NotesEntryComponent(), new UserDataEntryComponent(), new DocumentsEntryComponent() };
                    foreach (GlobalEntryScreenBase entry in entries)
                    {
                        //the tabs load the student into their menus: they are made before a tab is first activated
                        ((IEntry)entry).GetMenuBar();

                        //the tabs start on the student already open
                        entry.FollowStudent(new StudentChangedEventArgs(this.currentStudent, StudentChangingEnum.StudentChangedAction.StudentChanged));
                    }

                    components = entries.Cast<IVisualComponent>().ToArray();
                    break;
            }

            //resource management of the returned component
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

        /// <summary>
        /// Messages are reloaded on each call, using the StartupChecks instance that VerifyDatabase
        /// may already have created.
        /// </summary>
        public override StartupMessage[] GetStartupMessages()
        {
            if (this.startupChecks == null)
            {
                this.startupChecks = new StartupChecks();
            }

            this.startupChecks.LoadStartupMessages();
            return this.startupChecks.Messages.ToArray();
        }

        public override PendingImport[] GetPendingImports()
        {
            //the Global module imports nothing
            return null;
        }

        /// <summary>
        /// Returns -1 when the query could not be found or run, so callers can tell a failure apart
        /// from a query matching zero students.
        /// </summary>
        public override int RunQuery(RunQueryArgument query)
        {
            DataTable records = this.GetQueryRecords(query);
            return records == null ? -1 : records.Rows.Count;
        }

        /// <summary>
        /// A null argument or an empty title yields null without touching the database. Otherwise
        /// the saved query is loaded by title and always run over demographic records, whatever
        /// record type the argument holds.
        /// </summary>
        public override DataTable GetQueryRecords(RunQueryArgument query)
        {
            DataTable records = null;
            if (query != null && !string.IsNullOrEmpty(query.Title))
            {
                records = new GlobalQuery().RunQuery(query.Title, QueryBase.RecordType.Demographic, query.KeyOnly);
            }

            return records;
        }

        /// <summary>
        /// Checks that the database is of this release (a mismatch stops the start) and registers the
        /// FTRANSNO positions of the tbl_A_Demographic fields for the modules that record field changes
        /// </summary>
        public override bool VerifyDatabase()
        {
            // Maps each field to its index in TransactionFields, ignoring case. For example,
            // "SSNCURR" maps to 0, "ARN" to 2, and "SOURCE", the last of the 66 names, to 65.
            // Dictionary.Add throws on a repeated name, so the array must not list a field twice,
            // even in another case.
            Dictionary<string, int> positions = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < TransactionFields.Length; i++)
            {
                positions.Add(TransactionFields[i], i);
            }

            // The positions are registered before the validation checks, so they are in place
            // whether or not the checks pass.
            ApplicationObjects.Constants.SetModuleConstant(this.IdentityCode, "FTRANSNO", positions);

            if (this.startupChecks == null)
            {
                this.startupChecks = new StartupChecks();
            }

            // The start-up outcome depends only on this result; the FTRANSNO registration above
            // does not affect it.
            return this.startupChecks.RunSoftwareValidationChecks();
        }

        public override string[] ClearFileOptions()
        {
            //the student database itself is not cleared; each module clears its own records
            return new string[0];
        }

        public override bool ClearFiles(string recordtype)
        {
            //no kind of Global records is offered for clearing
            return false;
        }

        public override IDeleteRecord[] GetDeleteComponent()
        {
            //the student database records are kept; each module deletes its own records
            return new IDeleteRecord[0];
        }

        public override ISecurityRights GetSecurityGroupComponent()
        {
            return new GlobalSecurityGroup();
        }

        /// <summary>
        /// Tells whether the open student has NSLDS records
        /// </summary>
        private bool StudentHasNSLDS()
        {
            // Without an open student, the result is false and no connection is opened.
            bool result = false;
            if (this.currentStudent != null)
            {
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT COUNT(*) FROM tbl_E_NSLDS WHERE SSNORIG = ?";
                        // The open student's original SSN is matched against SSNORIG as a
                        // positional parameter.
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", this.currentStudent.OriginalSSN));
                        // Any count above zero means the student has NSLDS records.
                        result = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                    }
                }
            }

            return result;
        }

        private void Application_Coordinate(object sender, CoordinateEventArgs e)
        {
            // Handles requests addressed to "B", in any case. A "GetFAAURL" request with no
            // destination is also accepted, so callers can ask for the URL without naming this
            // module.
            if (string.Equals(e.DestinationIdentifierCode, this.IdentityCode, StringComparison.OrdinalIgnoreCase)
                || (string.IsNullOrEmpty(e.DestinationIdentifierCode) && e.Hint == "GetFAAURL"))
            {
                // args is null unless Data holds an object array; the report cases below depend on
                // it.
                object[] args = e.Data as object[];
                switch (e.Hint)
                {
                    case GlobalRequestConstant.OpenStudentBar:
                        e.Handled = true;
                        e.Data = this.OpenStudentBar;
                        break;

                    case "Has_NSLDS":
                        e.Handled = true;
                        e.Data = this.StudentHasNSLDS();
                        break;

                    case "GetFAAURL":
                        e.Handled = true;
                        // Data carries the requested site name. "FAAMAINURL", in any case, returns
                        // the main site, and any other value returns the access site.
                        e.Data = string.Equals(e.Data as string, "FAAMAINURL", StringComparison.OrdinalIgnoreCase)
                            ? ApplicationObjects.Overrides.FAAMainSite
                            : ApplicationObjects.Overrides.FAAAccessSite;
                        break;

                    case "GetName":
                        e.Handled = true;
                        e.Data = this.Name;
                        break;

                    case "GetQueryObject":
                        e.Handled = true;
                        e.Data = new GlobalQuery();
                        break;

                    case "GetStudentSummaryReport":
                        //from a report list (module, query) or from an entry screen (SSN, module, query)
                        if (args != null && args.Length >= 2)
                        {
                            e.Handled = true;
                            // Module and query are always the last two arguments, so both call
                            // shapes work. For example, { ssn, "B", query } has length 3: the
                            // module is args[1], the query args[2], and DefaultSSN args[0]. With {
                            // "B", query }, DefaultSSN stays null. Fewer than two arguments leave
                            // the request unhandled.
                            e.Data = new DradaVia.ED.Gov.Global.Reports.StudentSummaryOptions((string)args[args.Length - 2], (QueryBase)args[args.Length - 1]) { DefaultSSN = args.Length > 2 ? (string)args[0] : null };
                        }

                        break;

                    case "GetUserDefinedLetter":
                        //from a report list (module, title, text, greeting, name type, query) or from an entry screen (SSN first)
                        if (args != null && args.Length >= 6)
                        {
                            // first marks where the six fixed arguments begin. With seven
                            // arguments, first is 1 and args[0] is the SSN; with exactly six,
                            // first is 0 and there is no default SSN.
                            int first = args.Length - 6;
                            e.Handled = true;
                            e.Data = new DradaVia.ED.Gov.Global.Reports.UserDefinedLetterOptions(
                                (string)args[first], (string)args[first + 1], (string)args[first + 2], (bool)args[first + 3], (bool)args[first + 4], (QueryBase)args[first + 5]) { DefaultSSN = first > 0 ? (string)args[0] : null };
                        }

                        break;
                }
            }
            else if (e.DestinationIdentifierCode == "*" && e.Hint == CoordinateOptions.DesktopNeedData.ToString())
            {
                // Only desktop requests for the Queries section, or for All sections, produce
                // query items; other sections and a wrong Data type are ignored.
                DesktopDataNeededEventArgs needed = e.Data as DesktopDataNeededEventArgs;
                if (needed != null && (needed.DesktopSection == DesktopEnum.Section.Queries || needed.DesktopSection == DesktopEnum.Section.All))
                {
                    this.GetDesktopQueries(needed);
                }
            }
        }

        /// <summary>
        /// Gives the desktop the Global queries the user put on it, dropping those that no longer exist or changed
        /// </summary>
        private void GetDesktopQueries(DesktopDataNeededEventArgs args)
        {
            // Any missing link, such as a principal that is not SecurityAccess, no preferences, or
            // no desktop settings, ends the method without adding anything.
            DesktopData settings = (Thread.CurrentPrincipal as SecurityAccess)?.Preferences?.DesktopSettings;
            DesktopItem[] queryData = settings?.GetQueries(this.IdentityCode);
            if (queryData == null || queryData.Length == 0)
            {
                return;
            }

            DataTable existingQueries = new GlobalQuery().ListAvailableQueries(true);
            if (existingQueries == null)
            {
                return;
            }

            // DataView.Find searches the sort key, so the view must be sorted by Title before the
            // lookups below.
            existingQueries.DefaultView.Sort = "Title";
            foreach (DesktopItem x in queryData)
            {
                DesktopQuery query = x as DesktopQuery;
                // An item that is not a DesktopQuery gets -1 as well, so it is removed from the
                // settings just like a query that no longer exists.
                int existingIndex = query == null ? -1 : existingQueries.DefaultView.Find(query.QueryName);
                if (existingIndex == -1)
                {
                    settings.RemoveQuery(x);
                    continue;
                }

                bool parameterized = existingQueries.DefaultView[existingIndex]["Parameterized"].Equals(true);
                // A saved item is dropped when the query's Parameterized flag and the presence of
                // stored parameters disagree. For example, a query that now takes parameters but
                // whose item stored none is removed.
                if (parameterized != (query.Parameters != null && query.Parameters.Count > 0))
                {
                    settings.RemoveQuery(x);
                    continue;
                }

                // Actions are built only while the list is empty, so an item served again does not
                // collect duplicate actions. Open is offered only with the entry role; Browse is
                // always offered.
                if (x.Actions.Count == 0)
                {
                    if (Thread.CurrentPrincipal.IsInRole("Global_FILE MENU_Entry"))
                    {
                        x.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionOpen"),
                            string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionOpen(2)"), x.Name)));
                    }

                    x.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionBrowse"),
                        string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionBrowse(2)"), x.Name)));
                }

                // Detaching first keeps a single subscription when the same item is served on a
                // later desktop refresh.
                x.PerformAction -= this.Query_PerformAction;
                x.PerformAction += this.Query_PerformAction;
                args.Data.Add(x);
            }
        }

        /// <summary>
        /// Runs a Global query of the desktop: opens its students in the student bar or browses its records
        /// </summary>
        private void Query_PerformAction(object sender, SingleTypeCancelEventArgs<string> e)
        {
            // The saved query is reloaded by name, so changes made to it since the item was placed
            // on the desktop take effect.
            DesktopQuery x = sender as DesktopQuery;
            GlobalQuery data = new GlobalQuery();
            if (x == null || !data.LoadQuery(x.QueryName))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidQuery", MessageBoxButtons.OK);
                return;
            }

            // A null parameter set is treated as empty.
            foreach (KeyValuePair<uint, string> parameter in x.Parameters ?? new Dictionary<uint, string>())
            {
                data.SetQueryParameter(parameter.Key, parameter.Value);
            }

            // The chosen action arrives as its display text, so it is compared with the same data
            // dictionary text used to build the Open action.
            bool open = string.Equals(e.Data, ApplicationObjects.DataDictionary.GetText("*.L.ActionOpen"), StringComparison.OrdinalIgnoreCase);
            // Open always runs over Baseline records, to list the students, while Browse uses the
            // record type saved with the item.
            DataTable found = data.RunQuery(open ? QueryBase.RecordType.Baseline : x.RecordType);
            if (found == null)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.InvalidQuery", MessageBoxButtons.OK);
            }
            else if (found.DefaultView.Count == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED", MessageBoxButtons.OK);
            }
            else if (open)
            {
                // A non-empty result with Open replaces the bar's student list with the rows
                // found.
                this.OpenStudentBar.SetCustomStudentList(found);
            }
            else
            {
                using (FrmBrowse frm = new FrmBrowse(found, x.Name))
                {
                    frm.ShowDialog();
                }
            }
        }

        private void Application_StudentChanging(object sender, StudentChangingEventArgs e)
        {
            //entry screens with pending changes may keep the student
            if (this.ParentApplication.GetDisplayMode() == ApplicationEnum.DisplayMode.StudentDatabase)
            {
                foreach (IDisposable item in this.ItemsToDispose)
                {
                    if (item is GlobalEntryScreenBase && !((GlobalEntryScreenBase)item).CanChangeStudent())
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        private void Application_StudentChanged(object sender, StudentChangedEventArgs e)
        {
            // The student is stored first, so entry tabs made later by GetVisualComponent start on
            // it.
            this.currentStudent = e.Student;
            // The bar is updated only if it was already created; a bar made later is not sent this
            // event.
            this.openStudentBar?.StudentChanged(e);

            // Every live entry tab follows the change, so a closed student, which is a null
            // Student, disables all of them together.
            foreach (IDisposable item in this.ItemsToDispose)
            {
                if (item is GlobalEntryScreenBase)
                {
                    ((GlobalEntryScreenBase)item).FollowStudent(e);
                }
            }
        }
    }
}
