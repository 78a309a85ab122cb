/*
 * Connects the Documents tab to the entry shell. The tab's UI and toolbars are built on first
 * request. The current student is loaded into the UI when the tab becomes active, or when the
 * student changes while the tab is active. Leaving the tab or switching students is allowed only
 * once pending edits are saved. The read-only flag is set once in the constructor from the
 * principal's access, and it both disables the save controls and puts the UI into read-only mode.
 * Toolbar clicks go through Toolbars_MenuClicked: save writes and then reloads, and print saves
 * pending edits, passes a nested print component for the current student to the UI, and reloads
 * afterwards.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global.Reports;

namespace DradaVia.ED.Gov.Global.Entry
{
    /// <summary>
    /// The Documents tab: tracks the documents a student was asked for (tbl_A_DocTracking), saves them with the
    /// student's document and packaging status, and prints the student's document tracking letter.
    /// </summary>
    public class DocumentsEntryComponent : GlobalEntryScreenBase, IEntry, IVisualComponent, IDisposable
    {
        //private components
        private DocumentsUI userInterface;
        /// <summary>
        /// Created by InitToolbars on the first GetMenuBar or GetToolBars call; both methods share
        /// this one instance.
        /// </summary>
        private GlobalToolbars toolbars;

        //private fields
        private bool disposedValue;
        /// <summary>
        /// True from activation until a deactivation that CanChangeStudent allows; SetStudent
        /// reloads the UI only while this is set.
        /// </summary>
        private bool isActive;
        private bool isReadOnly;

        public DocumentsEntryComponent()
        {
            // Read-only when the principal's SecurityAccess marks entry as read-only or the
            // principal lacks the save role; nothing clears the flag later.
            if (((SecurityAccess)Thread.CurrentPrincipal).EntryIsReadOnly || !Thread.CurrentPrincipal.IsInRole("Global_FILE MENU_Save"))
            {
                this.isReadOnly = true;
            }
        }

        #region IEntry Members

        public string Name
        {
            get { return ApplicationObjects.DataDictionary.GetText("*.L.Documents"); }
        }

        public int PreferredIndex
        {
            get { return 7; }
        }

        /// <summary>
        /// Activation loads the open student; a deactivation is refused (false) when pending edits
        /// can't be saved, and isActive then stays true.
        /// </summary>
        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            bool allowchange = true;
            if (state == VisualComponentEnum.ActivationState.Active)
            {
                this.isActive = true;
                // No student is open yet, so there is nothing to load.
                if (this.CurrentStudent != null)
                {
                    this.LoadStudent();
                }
            }
            else
            {
                allowchange = this.CanChangeStudent();
                if (allowchange)
                {
                    this.isActive = false;
                }
            }

            return allowchange;
        }

        /// <summary>
        /// Read-only mode is applied only when the UI is created, which is enough because
        /// isReadOnly doesn't change after the constructor.
        /// </summary>
        public UserControl GetInterface()
        {
            if (this.userInterface == null)
            {
                this.userInterface = new DocumentsUI();
                if (this.isReadOnly)
                {
                    this.userInterface.SetReadOnly();
                }
            }

            return this.userInterface;
        }

        public MenuStrip GetMenuBar()
        {
            if (this.toolbars == null)
            {
                this.InitToolbars();
            }

            return this.toolbars.StudentMenu;
        }

        public ToolStrip[] GetToolBars()
        {
            if (this.toolbars == null)
            {
                this.InitToolbars();
            }

            // The second strip belongs to the module's open-student bar; Dispose releases only
            // this component's own toolbars.
            return new ToolStrip[] { this.toolbars.EntryToolbar, GlobalModule.Instance.OpenStudentBar.ToolStrip };
        }

        #endregion IEntry Members

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Lets the student change once pending document changes are saved or dropped
        /// </summary>
        public override bool CanChangeStudent()
        {
            // Checked in order: no UI yet, or read-only, means nothing to save (true); a clean UI
            // gives true; otherwise the result of Save, so a failed save blocks the change.
            return this.userInterface == null || this.isReadOnly || !this.userInterface.IsDirty() || this.userInterface.Save();
        }

        public override void SetStudent(StudentChangedEventArgs studentinfo)
        {
            this.CurrentStudent = studentinfo.Student;
            // StudentDataChanged puts the component in data-entry state; every other operation
            // gives the selection state.
            this.DisplayState = studentinfo.Operation == StudentChangingEnum.StudentChangedAction.StudentDataChanged ? VisualComponentEnum.ComponentState.SetForStudentDataEntry : VisualComponentEnum.ComponentState.SetForStudentSelection;
            if (this.isActive)
            {
                this.LoadStudent();
            }
        }

        public override void DisplayHelp()
        {
            if (this.userInterface != null)
            {
                this.userInterface.DisplayHelp();
            }
            else
            {
                base.DisplayHelp();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second call finds disposedValue set and releases nothing.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    if (this.userInterface != null)
                    {
                        this.userInterface.Dispose();
                        this.userInterface = null;
                    }

                    if (this.toolbars != null)
                    {
                        this.toolbars.Dispose();
                        this.toolbars = null;
                    }
                }
            }

            this.disposedValue = true;
        }

        private void Toolbars_MenuClicked(object sender, SingleTypeCancelEventArgs<string> e)
        {
            // Clicks are ignored before the UI exists or while no student is open.
            if (this.userInterface == null || this.CurrentStudent == null)
            {
                return;
            }

            // Item names are compared case-insensitively; the menu item and the toolbar button
            // trigger the same action.
            if (string.Compare(e.Data, "saveButton", true) == 0 || string.Compare(e.Data, "saveToolStripMenuItem", true) == 0)
            {
                // Saves only when writable and dirty; after a successful save the student is
                // reloaded so the UI shows the stored values.
                if (!this.isReadOnly && this.userInterface.IsDirty() && this.userInterface.Save())
                {
                    GlobalModule.Instance.ParentApplication.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.M.RECORD_SAVED(2)"), 5);
                    this.userInterface.LoadStudent(this.CurrentStudent);
                }
            }
            else if (string.Compare(e.Data, "printToolStripMenuItem", true) == 0 || string.Compare(e.Data, "printButton", true) == 0)
            {
                // Used here to save pending edits before printing; if the save fails, nothing is
                // printed.
                if (this.CanChangeStudent())
                {
                    // The using block disposes the letter's print screen once Print returns.
                    using (DocumentTrackingPrint letter = new DocumentTrackingPrint(this.CurrentStudent.OriginalSSN))
                    {
                        this.userInterface.Print(letter);
                    }

                    //the letter counts and mail date of the student change when letters go out
                    this.userInterface.LoadStudent(this.CurrentStudent);
                }
            }
        }

        private void InitToolbars()
        {
            this.toolbars = new GlobalToolbars();

            // The delete item is disabled for every user on this tab; FindItems also searches
            // nested menu items.
            var foundnodes = this.toolbars.StudentMenu.Items.FindItems("deleteToolStripMenuItem", true);
            if (foundnodes.Length > 0)
            {
                foundnodes[0].Enabled = false;
            }

            // Read-only users also lose the save menu item and the save button.
            if (this.isReadOnly)
            {
                foundnodes = this.toolbars.StudentMenu.Items.FindItems("saveToolStripMenuItem", true);
                if (foundnodes.Length > 0)
                {
                    foundnodes[0].Enabled = false;
                }

                foundnodes = this.toolbars.EntryToolbar.Items.FindItems("saveButton", true);
                if (foundnodes.Length > 0)
                {
                    foundnodes[0].Enabled = false;
                }
            }

            GlobalModule.Instance.OpenStudentBar?.AttachMenu(this.toolbars.StudentMenu);
            // Subscribed only once, because InitToolbars runs only while toolbars is null.
            this.toolbars.MenuClicked += new EventHandler<SingleTypeCancelEventArgs<string>>(this.Toolbars_MenuClicked);
        }

        private void LoadStudent()
        {
            // With no UI yet, neither the caption nor the UI is updated.
            if (this.userInterface != null)
            {
                // The caption has the form "[(formatted SSN) formatted name]".
                GlobalModule.Instance.ParentApplication.SetCaption($"[({Genlib.FormatSSN(this.CurrentStudent.OriginalSSN)}) {Genlib.FormatName(this.CurrentStudent.FirstName, this.CurrentStudent.MiddleName, this.CurrentStudent.LastName, true)}]");
                this.userInterface.LoadStudent(this.CurrentStudent);
            }
        }

        /// <summary>
        /// The print dialog's component of the Documents tab: the document tracking letter of the open student
        /// </summary>
        private sealed class DocumentTrackingPrint : IPrint
        {
            private readonly string ssn;
            /// <summary>
            /// Created by GetInterface; Run returns false until it exists.
            /// </summary>
            private PrintStandardInterface printInterface;

            public DocumentTrackingPrint(string ssn)
            {
                this.ssn = ssn;
            }

            public event EventHandler<SelectionCritieraEnableEventArgs> EnableSelectionCriteria;

            public string Name
            {
                get { return GlobalModule.Instance.Name; }
            }

            public Image Icon
            {
                get { return null; }
            }

            public UserControl GetInterface()
            {
                if (this.printInterface == null)
                {
                    // The print screen offers a single report, the document tracking letter for
                    // this SSN, with no default report name.
                    this.printInterface = new PrintStandardInterface(new IReportOptions[] { new DocumentTrackingLetterOptions(this.ssn) }, GlobalModule.Instance.IdentityCode, null);
                    // Re-raised with the letter component as the sender, so listeners see the
                    // IPrint they hold.
                    this.printInterface.EnableSelectionCriteria += (s, e) => this.EnableSelectionCriteria?.Invoke(this, e);
                }

                return this.printInterface;
            }

            public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
            {
                return true;
            }

            public bool Run()
            {
                return this.printInterface != null && this.printInterface.RunCurrentReport();
            }

            public void DisplayHelp()
            {
                // GetInterface is called so that the help has a control, creating the print screen
                // if needed.
                Genlib.ShowHelp(this.GetInterface(), "B", 4290);
            }

            public void ShowSelectionCritiera()
            {
                this.printInterface?.ShowSelectionCritiera();
            }

            public void Dispose()
            {
                // After the first call the field is null, so a second call does nothing.
                if (this.printInterface != null)
                {
                    this.printInterface.Dispose();
                    this.printInterface = null;
                }
            }
        }
    }
}
