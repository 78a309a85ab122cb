/*
 * Runs the award-letter entry screen for one student at a time. It responds to activation and
 * student-change notifications and loads the chosen student into a single-student domain. It
 * routes toolbar and menu clicks (save, delete, print, package, unpackage, repackage) to that
 * domain and to PackageAlgorithm. The UI, the domain and the toolbars are shared state: the UI
 * pushes edits into the domain with UpdateData(true) before each action and redraws with
 * UpdateData(false) after it. Leaving the screen or changing student passes through
 * CheckForChanges, which can save through the same click handler. Permissions come from the thread
 * principal's roles, reduced to EditModes flags.
 */
using DradaVia.ED.Gov.Packaging.Entry;
using DradaVia.ED.Gov.Packaging.ProblemDomain;
using DradaVia.ED.Gov.Packaging.Reports;
using FileHelpers;
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Main entry/maintenance screen for Award Letters
    /// </summary>
    public class AwardEntryComponent : PackagingEntryScreenBase, IEntry, IVisualComponent, IDisposable
    {

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public AwardEntryComponent()
        {
            // The cast is direct, so the principal must be a SecurityAccess here. The entry ends
            // up writable only when EntryIsReadOnly is false and the principal holds the Save
            // role; every other combination sets isReadOnly.
            if (((SecurityAccess)Thread.CurrentPrincipal).EntryIsReadOnly || (!((SecurityAccess)Thread.CurrentPrincipal).EntryIsReadOnly && !Thread.CurrentPrincipal.IsInRole("Packaging_FILE MENU_Save")))
                isReadOnly = true;

            // The tab starts on the student already open
            if (PackagingModule.Instance.CurrentStudent != null)
                SetStudent(new StudentChangedEventArgs(PackagingModule.Instance.CurrentStudent, StudentChangingEnum.StudentChangedAction.StudentChanged));
        }
        #endregion

        #region IEntry, private fields
        /// <summary>
        /// Created lazily by GetInterface; LoadStudent does nothing while this is null.
        /// </summary>
        private Entry.AwardUI userInterface;
        /// <summary>
        /// Built once by InitToolbars on first request; the click handler and
        /// EnablePackagingControls dereference it without a null check.
        /// </summary>
        private PackagingToolbars toolbars;
        private bool disposedValue;
        /// <summary>
        /// True only after an accepted switch to Active; gates reloading in SetStudent and the
        /// pending-change prompt on leaving.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// Fixed in the constructor; AllowEditing, InitToolbars and EnablePackagingControls all
        /// fold it in.
        /// </summary>
        private bool isReadOnly;
        /// <summary>
        /// One domain for the component's lifetime, handed to the AwardUI and to every
        /// PackageAlgorithm built in the click handler.
        /// </summary>
        private PkgDomain domain = new PkgDomain(PkgDomain.Mode.Single);


        #region Dispose Methods
        /// <summary>Standard Dispose method with disposing defaulted to true</summary>
        public void Dispose()
        {
            // No finalizer calls Dispose(false), so managed references are always released through
            // this path.
            Dispose(true);
        }

        /// <summary>Dispose model including <b>domain</b></summary>
        /// <param name="disposing">If <b>true</b>, it is safe to dispose managed references</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops.
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (userInterface != null)
                    {
                        userInterface.Dispose();
                        userInterface = null;
                    }
                    if (toolbars != null)
                    {
                        toolbars.Dispose();
                        toolbars = null;
                    }

                    if (domain != null)
                    {
                        domain.Dispose();
                        domain = null;
                    }
                }
                disposedValue = true;
            }
        }
        #endregion
        #endregion

        #region IEntry Members

        /// <summary>
        /// Display name for the selections tree.
        /// </summary>
        public string Name
        {
            get
            {
                return ApplicationObjects.DataDictionary.GetText("*.L.Awards");
            }
        }

        /// <summary>
        /// Preferred sort order in the selections tree.
        /// </summary>
        public int PreferredIndex
        {
            get { return 99; }
        }

        /// <summary>
        /// Notification of change in the active / inactive status for this entry.
        /// </summary>
        /// <param name="state">The inactive/active state.</param>
        /// <returns>True if it is OK to change state, false if the change is being blocked.</returns>
        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            bool okChange = true;

            // Each activation reloads the student so the screen reflects current stored data, even
            // when the same student was shown before.
            if (state == VisualComponentEnum.ActivationState.Active)
            {
                if (CurrentStudent != null)
                    LoadStudent();
            }
            else
            {
                // Only a screen that was active can veto going inactive; CheckForChanges returns
                // true when the user cancels or a save leaves changes pending.
                if (isActive)
                    okChange = !CheckForChanges();
            }

            // isActive changes only when the switch is accepted, so a blocked deactivation leaves
            // the screen active.
            if (okChange)
                isActive = (state == VisualComponentEnum.ActivationState.Active);
            return okChange;
        }

        /// <summary>
        /// Return the UI for this entry type.
        /// </summary>
        /// <returns>The user interface control.</returns>
        public UserControl GetInterface()
        {
            // The UI's read-only flag is the inverse of the Save permission at first creation and
            // is not recomputed later.
            if (userInterface == null)
                userInterface = new AwardUI(domain, !AllowEditing().HasFlag(EditModes.Save));
            return userInterface;
        }

        /// <summary>
        /// Return the menu bar for this entry type.
        /// </summary>
        /// <returns>The menu bar.</returns>
        public MenuStrip GetMenuBar()
        {
            if (toolbars == null)
                InitToolbars();
            return toolbars.StudentMenu;
        }

        /// <summary>
        /// Returns the tool bars for this entry type.
        /// </summary>
        /// <returns>The tool bar array.</returns>
        public ToolStrip[] GetToolBars()
        {
            if (toolbars == null)
                InitToolbars();
            // The second strip is the module-wide open-student bar, not one owned by this
            // component.
            return new ToolStrip[] { toolbars.EntryToolbar, 
						PackagingModule.Instance.OpenStudentBar.ToolStrip};
        }

        #endregion IEntry Members

        /// <summary>
        /// Perform the custom validation.
        /// </summary>
        /// <returns>True if the component can change the student, false if it cannot.</returns>
        public override bool CanChangeStudent()
        {
            bool canChange = true;

            // An inactive screen never blocks a student change, because its data has not been
            // loaded for editing.
            if (isActive)
                canChange = !CheckForChanges();

            return canChange;
        }

        /// <summary>
        /// Notification of new student to focus on.
        /// </summary>
        /// <param name="studentinfo">The student selected event information.</param>
        public override void SetStudent(StudentChangedEventArgs studentinfo)
        {
            CurrentStudent = studentinfo.Student;

            // StudentAdded puts the screen in Creation; any other operation means Editing. The
            // base setter raises DisplayStateChanged only when the value actually changes.
            DisplayState = (studentinfo.Operation == StudentChangingEnum.StudentChangedAction.StudentAdded) ?
                VisualComponentEnum.ComponentState.Creation : VisualComponentEnum.ComponentState.Editing;

            if (isActive)
                LoadStudent();
        }

        /// <summary>
        /// Dispatches on the item name carried in e.Data, compared case-insensitively, so a toolbar
        /// button and its menu twin share one branch. CheckForChanges also calls this with
        /// "saveButton" to reuse the save path.
        /// </summary>
        private void Toolbars_MenuClicked(object sender, SingleTypeCancelEventArgs<string> e)
        {
            if (ComparisonExtensions.InIgnoreCase(e.Data, new string[] { "saveButton", "saveToolStripMenuItem" }))
            {
                if (userInterface != null)
                {
                    // Edits are copied into the domain first so validation and saving see what is
                    // on screen.
                    userInterface.UpdateData(true);
                    // Validation errors stop the save. If repackaging is needed and the user
                    // answers Yes, the repackage runs instead of Save; answering No falls through
                    // to a plain Save.
                    if (domain.HasErrors())
                        userInterface.HandleErrors();
                    else if (domain.NeedRepackage() && MessageBox.Show("Do you want to repackage the student?", Application.ProductName, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        PackageAlgorithm algorithm = new PackageAlgorithm(domain);
                        if (algorithm.RePackage())
                            MessageBox.Show(algorithm.PackagingResultMessge, Application.ProductName);
                        userInterface.UpdateData(false);
                        EnablePackagingControls();
                    }
                    else if (domain.Save())
                    {
                        PackagingModule.Instance.ParentApplication.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.M.RECORD_SAVED(2)"), 5);
                        userInterface.UpdateData(false);
                        EnablePackagingControls();
                    }
                }
            }
            else if (string.Compare(e.Data, "deleteToolStripMenuItem", true) == 0)
            {
                // After deleting, the same student is reloaded with the same arguments LoadStudent
                // uses, so the domain and UI show the post-delete record.
                domain.DeleteStudent();
                domain.LoadStudent(CurrentStudent.OriginalSSN, "", "", true);
                userInterface.UpdateData(false);
                EnablePackagingControls();
            }
            else if (ComparisonExtensions.InIgnoreCase(e.Data, new string[] { "printToolStripMenuItem", "printButton" }))
            {
                // Printing goes ahead only when CheckForChanges returns false, meaning nothing was
                // pending, or pending edits were saved or discarded.
                if (!CheckForChanges() && userInterface != null)
                {
                    IVisualComponent component = new ReportComponentFromEntry(domain.GetField<bool>(("Tbl_P_Student"), "IsPackaged"))
                    {
                        SSN = CurrentStudent.OriginalSSN
                    };

                    using (FrmPrint form = new FrmPrint(PackagingModule.Instance, component))
                    {
                        form.ShowDialog();
                        userInterface.UpdateData(false);
                        // After the print dialog closes, the UI is redrawn and the award letter
                        // refreshed in the domain.
                        domain.RefreshAwardLetter();
                    }
                }
            }
            else if (ComparisonExtensions.InIgnoreCase(e.Data, new string[] { "packageToolStripButton", "processPackageToolStripMenuItem" }))
            {
                // Packaging is skipped while the domain has errors; its result message is shown
                // only when non-empty.
                PackageAlgorithm package = new PackageAlgorithm(domain);
                userInterface.UpdateData(true);
                if (domain.HasErrors())
                    userInterface.HandleErrors();
                else
                {
                    package.Package();
                    if (!string.IsNullOrEmpty(package.PackagingResultMessge))
                        MessageBox.Show(package.PackagingResultMessge, Application.ProductName);
                }
                userInterface.UpdateData(false);
                EnablePackagingControls();
            }
            else if (ComparisonExtensions.InIgnoreCase(e.Data, new string[] { "unpackageToolStripButton", "processUnpackageToolStripMenuItem" }))
            {
                // Unlike packaging, unpackaging does not check HasErrors first; the message
                // appears only when UnPackage returns true.
                PackageAlgorithm package = new PackageAlgorithm(domain);
                userInterface.UpdateData(true);
                if (package.UnPackage())
                    MessageBox.Show(package.PackagingResultMessge, Application.ProductName);

                userInterface.UpdateData(false);
                EnablePackagingControls();
            }
            else if (ComparisonExtensions.InIgnoreCase(e.Data, new string[] { "repackageToolStripButton", "processRepackageToolStripMenuItem" }))
            {
                PackageAlgorithm package = new PackageAlgorithm(domain);
                userInterface.UpdateData(true);
                if (package.RePackage())
                    MessageBox.Show(package.PackagingResultMessge, Application.ProductName);
                userInterface.UpdateData(false);
                EnablePackagingControls();
            }

            // Hide the delete option if no records are packaged or if records don't need packaging
            toolbars.StudentMenu.Items.FindItems("deleteToolStripMenuItem", true)[0].Enabled = AllowEditing().HasFlag(EditModes.Delete) &&
                !domain.IsNewAward && !ComparisonExtensions.InIgnoreCase(domain.GetField<string>("Tbl_P_Student", "PkgStat"), new string[] { "P", "H", "M" });
        }

        private void InitToolbars()
        {
            toolbars = new PackagingToolbars();

            // Permissions are read once here; Save already excludes isReadOnly inside
            // AllowEditing, and the extra check also covers Delete.
            EditModes edit = AllowEditing();
            var items = toolbars.StudentMenu.Items.FindItems("saveToolStripMenuItem", true);
            // Each lookup checks the result length, so a missing item is skipped rather than
            // raising an exception.
            if (items.Length > 0)
                items[0].Enabled = (edit.HasFlag(EditModes.Save) && !isReadOnly);
            items = toolbars.EntryToolbar.Items.FindItems("saveButton", true);
            if (items.Length > 0)
                items[0].Enabled = (edit.HasFlag(EditModes.Save) && !isReadOnly);
            items = toolbars.StudentMenu.Items.FindItems("deleteToolStripMenuItem", true);
            if (items.Length > 0)
                items[0].Enabled = (edit.HasFlag(EditModes.Delete) && !isReadOnly);
            PackagingModule.Instance.OpenStudentBar?.AttachMenu(toolbars.StudentMenu);
            // Subscribed once, since the toolbars are built only once per component.
            toolbars.MenuClicked += new EventHandler<SingleTypeCancelEventArgs<string>>(Toolbars_MenuClicked);
        }

        /// <summary>
        /// Package is enabled only for an unpackaged student, while unpackage and repackage are
        /// enabled only for a packaged one; all three are off when read-only. The matching menu
        /// items copy the button states. The caption shows SSNORIG, NameID and Trans run together
        /// in parentheses, followed by the formatted student name, all in brackets.
        /// </summary>
        private void EnablePackagingControls()
        {
            toolbars.EntryToolbar.Items["packageToolStripButton"].Enabled = !domain.GetField<bool>("Tbl_P_Student", "IsPackaged") && !isReadOnly;
            toolbars.EntryToolbar.Items["unpackageToolStripButton"].Enabled = domain.GetField<bool>("Tbl_P_Student", "IsPackaged") && !isReadOnly;
            toolbars.EntryToolbar.Items["repackageToolStripButton"].Enabled = domain.GetField<bool>("Tbl_P_Student", "IsPackaged") && !isReadOnly;

            // Menu items mirror the toolbar buttons, so the two stay in step.
            toolbars.StudentMenu.Items.FindItems("processPackageToolStripMenuItem", true)[0].Enabled = toolbars.EntryToolbar.Items["packageToolStripButton"].Enabled && !isReadOnly;
            toolbars.StudentMenu.Items.FindItems("processUnpackageToolStripMenuItem", true)[0].Enabled = toolbars.EntryToolbar.Items["unpackageToolStripButton"].Enabled && !isReadOnly;
            toolbars.StudentMenu.Items.FindItems("processRepackageToolStripMenuItem", true)[0].Enabled = toolbars.EntryToolbar.Items["repackageToolStripButton"].Enabled && !isReadOnly;

            // Update Student information in title bar
            PackagingModule.Instance.ParentApplication.SetCaption
                ($"[({domain.GetField<string>("tbl_P_Student", "SSNORIG")}{domain.GetField<string>("tbl_P_Student", "NameID")}{domain.GetField<string>("tbl_P_Student", "Trans")}) {Genlib.FormatName(CurrentStudent.FirstName, CurrentStudent.MiddleName, CurrentStudent.LastName, true)}]");
        }

        private void LoadStudent()
        {
            // Nothing loads until GetInterface has run, so an activation before the UI exists
            // leaves the domain empty.
            if (userInterface != null)
            {
                // With the count at 4 and the load call evaluated before the count test, a load
                // that keeps failing is tried five times with four 500 ms pauses, about two
                // seconds in total. Execution continues whether or not the last attempt succeeded.
                int retryCount = 4;
                while (!domain.LoadStudent(CurrentStudent.OriginalSSN, "", "", true) && retryCount > 0)
                {
                    Thread.Sleep(500);  // Wait half a second and try again (something else may be grabbing the connection)
                    retryCount--;
                }
                // A new award is seeded with the student's SSN, the demographic NameID (two spaces
                // when empty), and a Trans value of "00".
                if (domain.IsNewAward)
                {
                    domain.SetField("Tbl_P_Student", "SSNORIG", CurrentStudent.OriginalSSN);

                    string NameID = domain.GetField<string>("Tbl_A_Demographic", "NameID");
                    if (String.IsNullOrEmpty(NameID))
                        NameID = "  ";
                    domain.SetField("Tbl_P_Student", "NameID", NameID);
                    domain.SetField("Tbl_P_STudent", "Trans", "00");
                }
                // Update Student information in title bar
                PackagingModule.Instance.ParentApplication.SetCaption
                    ($"[({domain.GetField<string>("tbl_P_Student", "SSNORIG")}{domain.GetField<string>("tbl_P_Student", "NameID")}{domain.GetField<string>("tbl_P_Student", "Trans")}) {Genlib.FormatName(CurrentStudent.FirstName, CurrentStudent.MiddleName, CurrentStudent.LastName, true)}]");


                // Set through the type name, so every PackagingToolbars instance sees this
                // student.
                PackagingToolbars.CurrentStudent = CurrentStudent;
                userInterface.UpdateData(false);
                // Same delete rule as the one applied after each click, applied here to the
                // freshly loaded record.
                toolbars.StudentMenu.Items.FindItems("deleteToolStripMenuItem", true)[0].Enabled = AllowEditing().HasFlag(EditModes.Delete) &&
                    !domain.IsNewAward && !ComparisonExtensions.InIgnoreCase(domain.GetField<string>("Tbl_P_Student", "PkgStat"), new string[] { "P", "H", "M" });
                EnablePackagingControls();
            }
        }

        /// <summary>
        /// Bit flags: ReadOnly is the empty set, and Save | Delete gives 3.
        /// </summary>
        [Flags]
        private enum EditModes
        {
            ReadOnly = 0,
            Save = 1,
            Delete = 2
        }

        /// <summary>
        /// When the principal is not a SecurityAccess, roles are still checked. Save needs its role
        /// and !isReadOnly; Delete needs only its role. Example: EntryIsReadOnly false with both
        /// roles and isReadOnly false returns 3.
        /// </summary>
        private EditModes AllowEditing()
        {
            EditModes edit = EditModes.ReadOnly;

            SecurityAccess sa = Thread.CurrentPrincipal as SecurityAccess;
            if (sa == null || !sa.EntryIsReadOnly)
            {
                if (Thread.CurrentPrincipal.IsInRole("Packaging_FILE MENU_Save") && !isReadOnly)
                    edit |= EditModes.Save;
                if (Thread.CurrentPrincipal.IsInRole("Packaging_FILE MENU_Delete"))
                    edit |= EditModes.Delete;
            }
            return edit;
        }

        /// <summary>
        /// Returns true when the caller must stay put. It prompts only when a UI exists and saving
        /// is allowed. Yes runs the save branch, then blocks if changes are still pending, such as
        /// after errors or a chosen repackage. No returns false without reverting the domain.
        /// Cancel returns true.
        /// </summary>
        private bool CheckForChanges()
        {
            bool haveChanges = false;

            if (userInterface != null && AllowEditing().HasFlag(EditModes.Save))
            {
                // Pulls on-screen edits into the domain so HasChanges sees them.
                userInterface.UpdateData(true);
                if (domain == null || domain.HasChanges())
                {
                    DialogResult mbResult = ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_UPDATES_PENDING", MessageBoxButtons.YesNoCancel, MessageBoxIcon.None);
                    if (mbResult != DialogResult.Cancel)
                    {
                        if (mbResult == DialogResult.Yes)
                        {
                            Toolbars_MenuClicked(this, new SingleTypeCancelEventArgs<string>() { Data = "saveButton" });
                            haveChanges = domain.HasChanges();
                        }
                        else
                            haveChanges = false;
                    }
                    else
                        haveChanges = true;
                }
            }

            return haveChanges;
        }
    }

    public abstract class PackagingEntryScreenBase
    {
        private VisualComponentEnum.ComponentState displayState;

        public VisualComponentEnum.ComponentState DisplayState
        {
            get { return displayState; }
            protected set
            {
                // Assigning the current value again raises no event.
                if (displayState != value)
                {
                    displayState = value;
                    OnDisplayStateChanged();
                }
            }
        }

        public Image Icon
        {
            // No icon is supplied for this entry.
            get { return null; }
        }

        /// <summary>
        /// Always reports success.
        /// </summary>
        public bool Run()
        {
            return true;
        }
        public void DisplayHelp() { }

        public event EventHandler<EventArgs> DisplayStateChanged;

        protected void OnDisplayStateChanged() => DisplayStateChanged?.Invoke(this, new EventArgs());

        public abstract bool CanChangeStudent();
        public abstract void SetStudent(StudentChangedEventArgs studentinfo);

        /// <summary>
        /// Set by SetStudent and read by every load, print and caption step; it may be null before
        /// any student is chosen.
        /// </summary>
        protected IStudent CurrentStudent { get; set; }
    }
}
