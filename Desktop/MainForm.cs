/*
 * Runs the desktop's main window: a menu bar, a panel of stacked tool bars, a status bar, a tree
 * of pages on the left and a content area that shows either the home list or tabs of
 * module-supplied visual components. After construction, RaiseLoading must be called once; it
 * forwards module coordination requests, builds the menus and page tree, raises Loading and,
 * unless cancelled, shows the home page. Selecting a tree node runs ShowPage through BeforeSelect,
 * which asks the active component to go inactive and keeps the current page if it refuses.
 * ShowPage gathers components from the modules offering the page's function, and Activate moves
 * the active state between them while swapping an entry's menu and tool bars in the tool panel.
 * SetStudent coordinates the open student with StudentChanging and StudentChanged and the active
 * entry tab, all sharing activeComponent, components, tabs and displayMode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Desktop
{
    /// <summary>
    /// The main window: hosts the modules' menus, tool bars and visual components.
    /// </summary>
    public class MainForm : Form, IApplication
    {
        /// <summary>
        /// Pages of the desktop, with the function and the kind of components each shows
        /// </summary>
        private static readonly Tuple<string, ModuleFunctionality.ProvidedFunctionality, ModuleEnum.VisualComponent?>[] Pages =
        {
            Tuple.Create("Home", ModuleFunctionality.ProvidedFunctionality.None, (ModuleEnum.VisualComponent?)null),
            Tuple.Create("Student Database", ModuleFunctionality.ProvidedFunctionality.DataEntry, (ModuleEnum.VisualComponent?)ModuleEnum.VisualComponent.Database),
            Tuple.Create("Setup", ModuleFunctionality.ProvidedFunctionality.Maintenance, (ModuleEnum.VisualComponent?)ModuleEnum.VisualComponent.Setup),
            Tuple.Create("Imports", ModuleFunctionality.ProvidedFunctionality.DataImport, (ModuleEnum.VisualComponent?)ModuleEnum.VisualComponent.Import),
            Tuple.Create("Exports", ModuleFunctionality.ProvidedFunctionality.DataExport, (ModuleEnum.VisualComponent?)ModuleEnum.VisualComponent.Generation),
            Tuple.Create("File Formats", ModuleFunctionality.ProvidedFunctionality.DataFormats, (ModuleEnum.VisualComponent?)ModuleEnum.VisualComponent.FormatData),
            Tuple.Create("Queries", ModuleFunctionality.ProvidedFunctionality.Query, (ModuleEnum.VisualComponent?)ModuleEnum.VisualComponent.Query),
            Tuple.Create("Reports", ModuleFunctionality.ProvidedFunctionality.DataReport, (ModuleEnum.VisualComponent?)ModuleEnum.VisualComponent.Reports)
        };

        /// <summary>
        /// Supplies the module list and the desktop object used for refresh events, settings and
        /// suppression checks.
        /// </summary>
        private readonly DesktopStartup startup;
        private readonly MenuStrip menuBar = new MenuStrip();
        // A plain panel of bars docked one under another: Mono's ToolStripPanel keeps emptied rows and lays a new row over the first
        private readonly Panel toolPanel = new Panel { Dock = DockStyle.Top, Height = 0 };
        private readonly StatusStrip statusBar = new StatusStrip();
        private readonly ToolStripStatusLabel statusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        /// <summary>
        /// One-shot timer that clears the status message; its Tick handler stops it before
        /// clearing.
        /// </summary>
        private readonly Timer statusTimer = new Timer();
        /// <summary>
        /// Each node's Tag holds the page's index in Pages, not its tree position, because pages no
        /// module offers are left out of the tree.
        /// </summary>
        private readonly TreeView functions = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly Panel content = new Panel { Dock = DockStyle.Fill };
        private readonly ListView home = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, ShowGroups = true };
        /// <summary>
        /// Global tool bars from the modules; the first one also receives the modules' loose tool
        /// strip items.
        /// </summary>
        private readonly List<ToolStrip> moduleToolbars = new List<ToolStrip>();
        private readonly ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
        /// <summary>
        /// Kept as a field so SetStudent can enable it only while a student is open.
        /// </summary>
        private readonly ToolStripMenuItem deleteItem = new ToolStripMenuItem("&Delete Student Records...");
        /// <summary>
        /// Null while the home page is shown; Activate checks it before looking for a tab.
        /// </summary>
        private TabControl tabs;
        /// <summary>
        /// ShowPage assigns a new list instead of clearing this one, so a list read earlier through
        /// Components keeps the previous page's components.
        /// </summary>
        private List<IVisualComponent> components = new List<IVisualComponent>();
        /// <summary>
        /// At most one component is active; it must agree to go inactive before another is
        /// activated, the page changes, the student closes or the window closes.
        /// </summary>
        private IVisualComponent activeComponent;
        /// <summary>
        /// The active entry's bars currently in toolPanel, remembered so SetEntryBars removes
        /// exactly these and leaves the modules' global bars.
        /// </summary>
        private MenuStrip entryMenu;
        private ToolStrip[] entryToolbars = new ToolStrip[0];
        private ApplicationEnum.DisplayMode displayMode = ApplicationEnum.DisplayMode.Home;
        private string caption = string.Empty;

        /// <summary>
        /// Creates the main window of a started desktop
        /// </summary>
        public MainForm(DesktopStartup startup)
        {
            // Used later for the module list, the refresh event, settings and suppressed desktop
            // items.
            this.startup = startup;
            Text = Application.ProductName;
            Size = new Size(1200, 800);
            StartPosition = FormStartPosition.CenterScreen;

            // FixedPanel.Panel1 keeps the tree's width when the window resizes; only the content
            // area grows.
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1, SplitterDistance = 180 };
            split.Panel1.Controls.Add(functions);
            split.Panel2.Controls.Add(content);
            statusBar.Items.Add(statusLabel);
            // Docking is laid out from the last added control back to the first, so the status bar
            // takes the bottom, the menu bar the top, the tool panel sits under the menu and the
            // split fills the rest.
            Controls.Add(split);
            Controls.Add(toolPanel);
            Controls.Add(menuBar);
            Controls.Add(statusBar);
            MainMenuStrip = menuBar;

            home.Columns.Add("Item", 420);
            home.Columns.Add("Detail", 300);
            home.Columns.Add("Module", 120);
            // Activating an item (double-click or Enter) performs its default action, named by the
            // empty string.
            home.ItemActivate += (s, e) => PerformHomeItem(string.Empty);
            home.MouseUp += Home_MouseUp;

            statusTimer.Tick += (s, e) => { statusTimer.Stop(); statusLabel.Text = string.Empty; };
            // Shows the page before the node is selected; if the active component refuses to
            // leave, the selection is cancelled and the tree keeps the current page highlighted.
            functions.BeforeSelect += (s, e) => e.Cancel = !ShowPage((int)e.Node.Tag);
            // Only refreshes when displayMode is Home, which ShowPage also sets on pages other
            // than the student database, so the home list is refilled there too while hidden.
            startup.Desktop.RefreshData += (s, e) => { if (displayMode == ApplicationEnum.DisplayMode.Home) { FillHome(); } };
            // Closing is cancelled when the active component refuses to go inactive.
            FormClosing += (s, e) => e.Cancel = !LeavePage();
        }

        /// <summary>
        /// Emitted once the modules are loaded, before the desktop shows
        /// </summary>
        public event EventHandler<CancelEventArgs> Loading;

        /// <summary>
        /// Emitted for a coordination request
        /// </summary>
        public event EventHandler<CoordinateEventArgs> Coordinate;

        /// <summary>
        /// Emitted before the open student changes
        /// </summary>
        public event EventHandler<StudentChangingEventArgs> StudentChanging;

        /// <summary>
        /// Emitted after the open student changed
        /// </summary>
        public event EventHandler<StudentChangedEventArgs> StudentChanged;

        /// <summary>
        /// The open student, null when none is
        /// </summary>
        public IStudent CurrentStudent { get; private set; }

        /// <summary>
        /// The components of the page shown
        /// </summary>
        public IReadOnlyList<IVisualComponent> Components
        {
            get { return components; }
        }

        /// <summary>
        /// Builds the menus and tool bars, routes the modules' requests and raises Loading
        /// </summary>
        /// <returns>False if a module cancelled the start</returns>
        public bool RaiseLoading()
        {
            foreach (ModuleBase module in startup.Modules)
            {
                // The lambda reads Coordinate when the module raises its request, so handlers
                // attached to Coordinate after this call still receive it, with the module as
                // sender.
                module.RequestCoordination += (s, e) => Coordinate?.Invoke(s, e);
            }

            // Menus and global bars come first so the page tree and home page are built on a
            // complete window.
            BuildMenus();
            BuildFunctions();

            CancelEventArgs args = new CancelEventArgs();
            // A Loading handler can set Cancel; then no page is shown and the caller gets false.
            Loading?.Invoke(this, args);
            if (!args.Cancel)
            {
                // Index 0 is the home page, always present in the tree.
                SelectPage(0);
            }

            return !args.Cancel;
        }

        /// <summary>
        /// What the desktop shows
        /// </summary>
        public ApplicationEnum.DisplayMode GetDisplayMode()
        {
            return displayMode;
        }

        /// <summary>
        /// Shows the home page or the student database
        /// </summary>
        public void SetDisplayMode(ApplicationEnum.DisplayMode mode)
        {
            // Home mode always goes through page 0, which sets displayMode itself.
            if (mode == ApplicationEnum.DisplayMode.Home)
            {
                SelectPage(0);
            }
            else
            {
                // Any other mode opens the Student Database page (index 1) unless an entry is
                // already active; the requested mode is then stored even if that page switch was
                // refused.
                if (activeComponent == null || !(activeComponent is IEntry))
                {
                    SelectPage(1);
                }

                displayMode = mode;
            }
        }

        /// <summary>
        /// Sets the caption of the main window
        /// </summary>
        public void SetCaption(string text)
        {
            caption = text ?? string.Empty;
            // For example caption "Smith" gives "<product> - Smith"; null or empty leaves the
            // product name alone.
            Text = caption.Length > 0 ? string.Format("{0} - {1}", Application.ProductName, caption) : Application.ProductName;
        }

        /// <summary>
        /// Shows a message in the status bar; -1 seconds keeps it
        /// </summary>
        public void SetStatusMessage(string message, int seconds)
        {
            // Stopping first keeps an earlier message's countdown from clearing this newer
            // message.
            statusTimer.Stop();
            statusLabel.Text = message;
            // Zero or a negative count keeps the message until the next call; 10 seconds sets a
            // 10000 ms interval.
            if (seconds > 0)
            {
                statusTimer.Interval = seconds * 1000;
                statusTimer.Start();
            }
        }

        /// <summary>
        /// Shows a report written as PDF
        /// </summary>
        public void PrintPreview(string pdffile)
        {
            // Modal, and the preview form is disposed once it closes.
            using (Stubs.PdfPreviewForm preview = new Stubs.PdfPreviewForm(pdffile))
            {
                preview.ShowDialog(this);
            }
        }

        /// <summary>
        /// Shows the about box
        /// </summary>
        public void About()
        {
            // Lists release, award year and the names of all loaded modules, comma separated.
            MessageBox.Show(
                string.Format("{0}\nRelease {1}\nAward year {2}\n\nModules: {3}", Application.ProductName, ApplicationObjects.Constants.SoftwareRelease, ApplicationObjects.Constants.AwardYear, string.Join(", ", startup.Modules.Select(m => m.Name))),
                Application.ProductName);
        }

        /// <summary>
        /// Opens, adds, refreshes or closes the student
        /// </summary>
        public bool SetStudent(IStudent student, StudentChangingEnum.StudentChangedAction operation)
        {
            // closing the student leaves the active entry tab first, as leaving the page does
            IVisualComponent entry = operation == StudentChangingEnum.StudentChangedAction.StudentClosed ? activeComponent as IEntry : null;
            // Only set when closing the student with an entry active; that entry must go inactive
            // before StudentChanging is raised, and a refusal aborts the close.
            if (entry != null)
            {
                if (!entry.ActiveStateChanged(VisualComponentEnum.ActivationState.Inactive))
                {
                    return false;
                }

                // Cleared so the later Activate(entry) does not return early as a no-op for the
                // same component.
                activeComponent = null;
            }

            StudentChangingEventArgs changing = new StudentChangingEventArgs { Student = student };
            StudentChanging?.Invoke(this, changing);
            // A handler vetoed the change; the entry deactivated above is made active again and
            // nothing else changes.
            if (changing.Cancel)
            {
                if (entry != null)
                {
                    Activate(entry);
                }

                return false;
            }

            // A close always clears the student, whatever was passed.
            CurrentStudent = operation == StudentChangingEnum.StudentChangedAction.StudentClosed ? null : student;
            if (CurrentStudent != null)
            {
                // Opening, adding or refreshing a student moves the desktop to the student
                // database page unless an entry is already active.
                SetDisplayMode(ApplicationEnum.DisplayMode.StudentDatabase);
            }

            deleteItem.Enabled = CurrentStudent != null;
            // Raised with the new current student, null after a close, and the operation that
            // caused it.
            StudentChanged?.Invoke(this, new StudentChangedEventArgs(CurrentStudent, operation));
            // The entry is reactivated only if nothing else became active meanwhile and it is
            // still on the page shown, since handlers may have changed page.
            if (entry != null && activeComponent == null && components.Contains(entry))
            {
                Activate(entry);
            }

            return true;
        }

        /// <summary>
        /// Shows a page of the desktop by its position in the function list
        /// </summary>
        /// <returns>False if the page shown keeps the focus</returns>
        public bool ShowPage(int index)
        {
            // Nothing is torn down when the active component refuses to leave; the caller gets
            // false.
            if (!LeavePage())
            {
                return false;
            }

            // The old page's controls, tabs and component list are dropped before the new page is
            // built.
            content.Controls.Clear();
            tabs = null;
            components = new List<IVisualComponent>();
            ModuleEnum.VisualComponent? kind = Pages[index].Item3;
            // Only the home page has no component kind.
            if (kind == null)
            {
                displayMode = ApplicationEnum.DisplayMode.Home;
                content.Controls.Add(home);
                FillHome();
                return true;
            }

            // Home never reaches here, where HasFlag with None would match every module.
            foreach (ModuleBase module in startup.Modules.Where(m => m.IncludedFunctions.Functions.HasFlag(Pages[index].Item2)))
            {
                // A component whose runtime type is already on the page is skipped, so the first
                // module in module order to supply a type wins; a null result counts as none.
                components.AddRange((module.GetVisualComponent(kind.Value) ?? new IVisualComponent[0]).Where(c => !components.Any(o => o.GetType() == c.GetType())));
            }

            if (kind == ModuleEnum.VisualComponent.Database)
            {
                // Entries order by PreferredIndex and other components go last; OrderBy is stable,
                // so ties keep module order. Entries with indexes 2 and 0 plus a non-entry give 0,
                // 2, non-entry.
                components = components.OrderBy(c => (c as IEntry)?.PreferredIndex ?? int.MaxValue).ToList();
                // With no student open the page is in selection mode.
                displayMode = CurrentStudent == null ? ApplicationEnum.DisplayMode.StudentSelectedMode : ApplicationEnum.DisplayMode.StudentDatabase;
            }
            else
            {
                displayMode = ApplicationEnum.DisplayMode.Home;
            }

            tabs = new TabControl { Dock = DockStyle.Fill };
            foreach (IVisualComponent component in components)
            {
                TabPage page = new TabPage(component.Name) { Tag = component };
                // A component with no interface gets an empty tab.
                Control view = component.GetInterface();
                if (view != null)
                {
                    view.Dock = DockStyle.Fill;
                    page.Controls.Add(view);
                }

                tabs.TabPages.Add(page);
            }

            // Attached after the tabs are added so building them skips Activate; a switch is
            // cancelled when the active component refuses to go inactive.
            tabs.Selecting += (s, e) => e.Cancel = e.TabPage != null && !Activate(e.TabPage.Tag as IVisualComponent);
            content.Controls.Add(tabs);
            // Pages other than the student database get a button bar; with RightToLeft flow the
            // first added button, Run, sits at the right.
            if (kind != ModuleEnum.VisualComponent.Database)
            {
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                Button run = new Button { Text = "&Run", Name = "runButton" };
                Button help = new Button { Text = "&Help", Name = "helpButton" };
                // Acts on whichever component is active at click time, if any.
                run.Click += (s, e) => activeComponent?.Run();
                help.Click += (s, e) => activeComponent?.DisplayHelp();
                buttons.Controls.Add(run);
                buttons.Controls.Add(help);
                AddSelectionCriteriaButton(buttons);
                content.Controls.Add(buttons);
            }

            if (components.Count > 0)
            {
                // The first tab is already selected, so this only sets the active state and bars.
                Activate(components[0]);
            }

            return true;
        }

        /// <summary>
        /// Adds the button that shows the selection criteria of a report component's current report, enabled while
        /// the active component's report takes them
        /// </summary>
        private void AddSelectionCriteriaButton(FlowLayoutPanel buttons)
        {
            // No criteria button when the page has no report components.
            List<IPrint> prints = components.OfType<IPrint>().ToList();
            if (prints.Count == 0)
            {
                return;
            }

            Button criteria = new Button { Text = ApplicationObjects.DataDictionary.GetText("*.L.SELECTIONCRITERIABUTTON"), Name = "criteriaButton", AutoSize = true, Enabled = false };
            // One flag per report component, all off at first, so the button stays disabled until
            // a component enables criteria.
            Dictionary<IPrint, bool> enabled = prints.ToDictionary(p => p, p => false);
            criteria.Click += (s, e) => (activeComponent as IPrint)?.ShowSelectionCritiera();
            foreach (IPrint print in prints)
            {
                print.EnableSelectionCriteria += (s, e) =>
                {
                    enabled[print] = e.Enable;
                    // A component updates only its own flag; the button follows the active
                    // component's flag, so an inactive report cannot turn it on.
                    criteria.Enabled = activeComponent is IPrint active && enabled.TryGetValue(active, out bool on) && on;
                };
            }

            // Runs after Selecting, where Activate has already set the new active component.
            tabs.SelectedIndexChanged += (s, e) => criteria.Enabled = activeComponent is IPrint active && enabled.TryGetValue(active, out bool on) && on;
            buttons.Controls.Add(criteria);
        }

        /// <summary>
        /// Makes a component of the page the active one, showing an entry's menu and tool bars
        /// </summary>
        /// <returns>False if the active component keeps the focus</returns>
        public bool Activate(IVisualComponent component)
        {
            // Also makes the re-entry from the Selecting event raised at the SelectedTab
            // assignment below a no-op.
            if (component == activeComponent)
            {
                return true;
            }

            // The current component can refuse; then nothing changes.
            if (activeComponent != null && !activeComponent.ActiveStateChanged(VisualComponentEnum.ActivationState.Inactive))
            {
                return false;
            }

            // Old entry bars go before the switch, even when the new component is not an entry.
            SetEntryBars(null);
            activeComponent = component;
            if (component != null)
            {
                SetEntryBars(component as IEntry);
                // The new component's answer to activation is not checked.
                component.ActiveStateChanged(VisualComponentEnum.ActivationState.Active);
                if (tabs != null)
                {
                    // Tabs are matched to components through their Tag.
                    TabPage page = tabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Tag == component);
                    if (page != null && tabs.SelectedTab != page)
                    {
                        tabs.SelectedTab = page;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Selects a page in the function list, which shows it
        /// </summary>
        private void SelectPage(int index)
        {
            // Matched by Tag, because the tree omits pages no module offers.
            TreeNode node = functions.Nodes.Cast<TreeNode>().FirstOrDefault(n => (int)n.Tag == index);
            if (node == null)
            {
                // A page without a node is shown directly.
                ShowPage(index);
            }
            else if (functions.SelectedNode != node)
            {
                // Setting the selection raises BeforeSelect, which shows the page; if refused, the
                // selection stays where it was.
                functions.SelectedNode = node;
            }
            else
            {
                // The node is already selected, so BeforeSelect would not fire; the page is
                // rebuilt directly.
                ShowPage(index);
            }
        }

        /// <summary>
        /// Deactivates the page's active component
        /// </summary>
        /// <returns>False if it keeps the focus</returns>
        private bool LeavePage()
        {
            if (activeComponent != null)
            {
                if (!activeComponent.ActiveStateChanged(VisualComponentEnum.ActivationState.Inactive))
                {
                    return false;
                }

                // The entry's bars leave with it.
                SetEntryBars(null);
                activeComponent = null;
            }

            return true;
        }

        /// <summary>
        /// Shows the menu bar and tool bars of an entry, or removes the ones shown
        /// </summary>
        private void SetEntryBars(IEntry entry)
        {
            // Removes only the previous entry's bars, leaving the modules' global bars.
            foreach (ToolStrip bar in new ToolStrip[] { entryMenu }.Concat(entryToolbars).Where(b => b != null))
            {
                toolPanel.Controls.Remove(bar);
            }

            // The panel does not size itself, so its height is the sum of the bars still in it.
            toolPanel.Height = toolPanel.Controls.Cast<Control>().Sum(c => c.Height);

            entryMenu = entry?.GetMenuBar();
            // Null bars are dropped; a null entry or a null array leaves none.
            entryToolbars = entry?.GetToolBars()?.Where(t => t != null).ToArray() ?? new ToolStrip[0];
            foreach (ToolStrip bar in new ToolStrip[] { entryMenu }.Concat(entryToolbars).Where(b => b != null))
            {
                JoinBar(bar);
            }
        }

        /// <summary>
        /// Shows a bar under the bars shown
        /// </summary>
        private void JoinBar(ToolStrip bar)
        {
            bar.Dock = DockStyle.Top;
            toolPanel.Controls.Add(bar);
            // Index 0 is docked last, so each new bar lands below the bars already shown: a module
            // bar followed by an entry menu puts the menu under it.
            toolPanel.Controls.SetChildIndex(bar, 0);
            toolPanel.Height = toolPanel.Controls.Cast<Control>().Sum(c => c.Height);
        }

        /// <summary>
        /// Builds the menu bar: the desktop's File and Help menus around the modules' menus
        /// </summary>
        private void BuildMenus()
        {
            ToolStripMenuItem clear = new ToolStripMenuItem("&Clear Files...");
            ToolStripMenuItem settings = new ToolStripMenuItem("Desktop &Settings...");
            ToolStripMenuItem exit = new ToolStripMenuItem("E&xit");
            clear.Click += (s, e) => ClearFiles();
            // deleteItem and fileMenu are fields, so a second call would add this handler and the
            // menu items again.
            deleteItem.Click += (s, e) => DeleteStudentRecords();
            // Stays disabled until SetStudent opens a student.
            deleteItem.Enabled = false;
            settings.Click += (s, e) => startup.Desktop.ShowSettings();
            exit.Click += (s, e) => Close();
            // Each File item is shown only when some module offers its function.
            clear.Visible = startup.Modules.Any(m => m.IncludedFunctions.Functions.HasFlag(ModuleFunctionality.ProvidedFunctionality.ClearRecords));
            deleteItem.Visible = startup.Modules.Any(m => m.IncludedFunctions.Functions.HasFlag(ModuleFunctionality.ProvidedFunctionality.DataDelete));
            fileMenu.DropDownItems.AddRange(new ToolStripItem[] { deleteItem, clear, settings, new ToolStripSeparator(), exit });
            menuBar.Items.Add(fileMenu);

            foreach (ModuleBase module in startup.Modules)
            {
                // Because File already exists, module items whose path starts with File join the
                // desktop's File menu.
                foreach (IMenuItem item in module.GetGlobalMenus() ?? new IMenuItem[0])
                {
                    AddMenuItem(item);
                }

                foreach (ToolStrip bar in module.GetGlobalToolbars() ?? new ToolStrip[0])
                {
                    moduleToolbars.Add(bar);
                    JoinBar(bar);
                }

                foreach (IToolStripItem item in module.GetGlobalToolStripItems() ?? new IToolStripItem[0])
                {
                    // Loose items go on the first global bar; an empty bar is created for them
                    // when no module has supplied one yet.
                    if (moduleToolbars.Count == 0)
                    {
                        moduleToolbars.Add(new ToolStrip());
                        JoinBar(moduleToolbars[0]);
                    }

                    moduleToolbars[0].Items.Add(item.GetItem());
                }
            }

            // Added after the module menus, so Help ends the menu bar.
            ToolStripMenuItem helpMenu = new ToolStripMenuItem("&Help");
            ToolStripMenuItem about = new ToolStripMenuItem("&About...");
            about.Click += (s, e) => About();
            helpMenu.DropDownItems.Add(about);
            menuBar.Items.Add(helpMenu);
        }

        /// <summary>
        /// Adds a module's menu item along its menu path, sharing menus of the same caption
        /// </summary>
        private void AddMenuItem(IMenuItem item)
        {
            string[] path = item.MenuPath;
            // An item without a path is ignored.
            if (path == null || path.Length == 0)
            {
                return;
            }

            ToolStripItemCollection level = menuBar.Items;
            for (int i = 0; i < path.Length - 1; i++)
            {
                // Menus match ignoring mnemonic ampersands and case, so "&Tools" shares a menu
                // with "tools".
                ToolStripMenuItem menu = level.OfType<ToolStripMenuItem>().FirstOrDefault(m => string.Equals(m.Text.Replace("&", string.Empty), path[i].Replace("&", string.Empty), StringComparison.OrdinalIgnoreCase));
                if (menu == null)
                {
                    // Missing intermediate menus are created under the caption of the first item
                    // that needs them.
                    menu = new ToolStripMenuItem(path[i]);
                    level.Add(menu);
                }

                level = menu.DropDownItems;
            }

            // A separator is never added to an empty menu or straight after another separator, so
            // "A", "-", "-", "B" gives one separator.
            if (item.IsSeperator || path[path.Length - 1] == "-")
            {
                if (level.Count > 0 && !(level[level.Count - 1] is ToolStripSeparator))
                {
                    level.Add(new ToolStripSeparator());
                }
            }
            else
            {
                ToolStripMenuItem menuitem = new ToolStripMenuItem(path[path.Length - 1]);
                // The module item receives the new menu item before it is added.
                item.Initialize(menuitem);
                level.Add(menuitem);
            }
        }

        /// <summary>
        /// Lists the pages of the functions the modules offer
        /// </summary>
        private void BuildFunctions()
        {
            for (int i = 0; i < Pages.Length; i++)
            {
                // Home is always listed; other pages appear only when some module offers their
                // function.
                if (i == 0 || startup.Modules.Any(m => m.IncludedFunctions.Functions.HasFlag(Pages[i].Item2)))
                {
                    functions.Nodes.Add(new TreeNode(Pages[i].Item1) { Tag = i });
                }
            }
        }

        /// <summary>
        /// Fills the home page with the modules' startup messages and desktop items
        /// </summary>
        private void FillHome()
        {
            // Suspends redrawing while the list is rebuilt.
            home.BeginUpdate();
            home.Items.Clear();
            // Groups are cleared too, so each refill does not duplicate them.
            home.Groups.Clear();
            AddHomeItems("Messages", startup.Modules.SelectMany(m => m.GetStartupMessages() ?? new StartupMessage[0]).Cast<DesktopItem>());
            // Pending imports come from the modules directly and from answers to a coordination
            // request.
            AddHomeItems("Pending Imports", startup.Modules.SelectMany(m => m.GetPendingImports() ?? new PendingImport[0]).Cast<DesktopItem>().Concat(AskModules(DesktopEnum.Section.ImportDesktopData)));
            AddHomeItems("Favorites", AskModules(DesktopEnum.Section.Favorites));
            AddHomeItems("Queries", AskModules(DesktopEnum.Section.Queries));
            home.EndUpdate();
        }

        /// <summary>
        /// Asks every module for the items of a desktop section
        /// </summary>
        private IEnumerable<DesktopItem> AskModules(DesktopEnum.Section section)
        {
            DesktopDataNeededEventArgs needed = new DesktopDataNeededEventArgs(section);
            // Addressed to "*" and raised through Coordinate; handlers add their items to the
            // needed object.
            CoordinateEventArgs request = new CoordinateEventArgs { DestinationIdentifierCode = "*", SourceIdentifierCode = string.Empty, Hint = CoordinateOptions.DesktopNeedData.ToString(), Data = needed };
            Coordinate?.Invoke(this, request);
            // Returns whatever the handlers left in the request's data.
            return needed.Data;
        }

        /// <summary>
        /// Adds the items of a group to the home page, leaving out the suppressed ones
        /// </summary>
        private void AddHomeItems(string group, IEnumerable<DesktopItem> items)
        {
            // The group is added even when no item ends up in it.
            ListViewGroup listgroup = new ListViewGroup(group, group);
            home.Groups.Add(listgroup);
            foreach (DesktopItem item in items.Where(i => !startup.Desktop.IsSuppressed(i)))
            {
                // Startup messages show their detail, pending imports their file name, other items
                // nothing.
                string detail = (item as StartupMessage)?.Detail ?? (item as PendingImport)?.Filename ?? string.Empty;
                home.Items.Add(new ListViewItem(new[] { item.Name, detail, item.Module }, listgroup) { Tag = item });
            }
        }

        /// <summary>
        /// Offers the actions of the clicked home item
        /// </summary>
        private void Home_MouseUp(object sender, MouseEventArgs e)
        {
            ListViewItem clicked = home.GetItemAt(e.X, e.Y);
            // Only a right-click on an item that has actions opens a menu.
            if (e.Button == MouseButtons.Right && clicked?.Tag is DesktopItem item && item.Actions.Count > 0)
            {
                // Selected so PerformHomeItem acts on this item.
                clicked.Selected = true;
                ContextMenuStrip menu = new ContextMenuStrip();
                foreach (Tuple<string, string> action in item.Actions)
                {
                    ToolStripItem entry = menu.Items.Add(action.Item1);
                    entry.ToolTipText = action.Item2;
                    // The action's first string names the action passed to the item; the second is
                    // its tool tip.
                    entry.Click += (s, a) => PerformHomeItem(action.Item1);
                }

                menu.Show(home, e.Location);
            }
        }

        /// <summary>
        /// Performs an action of the selected home item
        /// </summary>
        private void PerformHomeItem(string action)
        {
            // Acts on the first selected item; with no selection nothing happens.
            if (home.SelectedItems.Count > 0 && home.SelectedItems[0].Tag is DesktopItem item)
            {
                item.PerformTask(action);
            }
        }

        /// <summary>
        /// Clears the records of the kinds the user picks
        /// </summary>
        private void ClearFiles()
        {
            // Pairs each clear option with its module, in the same order the list box shows them,
            // so a checked index is also an index into this list.
            List<Tuple<ModuleBase, string>> options = startup.Modules
                .Where(m => m.IncludedFunctions.Functions.HasFlag(ModuleFunctionality.ProvidedFunctionality.ClearRecords))
                .SelectMany(m => (m.ClearFileOptions() ?? new string[0]).Select(o => Tuple.Create(m, o)))
                .ToList();
            using (Form form = new Form { Text = "Clear Files", Width = 420, Height = 320, StartPosition = FormStartPosition.CenterParent })
            {
                CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
                options.ForEach(o => list.Items.Add(string.Format("{0}: {1}", o.Item1.Name, o.Item2)));
                Button ok = new Button { Text = "Clear", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (int index in list.CheckedIndices)
                    {
                        bool cleared = options[index].Item1.ClearFiles(options[index].Item2);
                        // Each result replaces the previous status message, so after several
                        // clears only the last one stays visible, for 10 seconds.
                        SetStatusMessage(string.Format("{0}: {1} {2}", options[index].Item1.Name, options[index].Item2, cleared ? "cleared" : "not cleared"), 10);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the open student's records the modules offer to delete
        /// </summary>
        private void DeleteStudentRecords()
        {
            // The menu item is disabled without a student, but the call is still guarded.
            if (CurrentStudent == null)
            {
                return;
            }

            foreach (IDeleteRecord record in startup.Modules
                .Where(m => m.IncludedFunctions.Functions.HasFlag(ModuleFunctionality.ProvidedFunctionality.DataDelete))
                .SelectMany(m => m.GetDeleteComponent() ?? new IDeleteRecord[0]))
            {
                // Delete runs only after a Yes, and each record kind asks separately.
                if (MessageBox.Show(string.Format("Delete the {0} of {1}?", record.Name, Genlib.FormatSSN(CurrentStudent.OriginalSSN)), Application.ProductName, MessageBoxButtons.YesNo) == DialogResult.Yes
                    && record.Delete(CurrentStudent))
                {
                    // A successful delete refreshes the student through SetStudent, which raises
                    // StudentChanging and StudentChanged.
                    SetStudent(CurrentStudent, StudentChangingEnum.StudentChangedAction.StudentDataChanged);
                }
            }
        }
    }
}
