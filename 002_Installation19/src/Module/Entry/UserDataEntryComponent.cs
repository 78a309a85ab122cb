/*
 * Presents a student's user data as an entry screen around a UserDataEntryUI. The control and a
 * GlobalToolbars menu are built on first request, the current student is loaded while the screen
 * is active, and menu clicks become save or print actions. Read-only access, decided once at
 * construction from the principal, makes the control read-only and disables saving in both the
 * menu and the toolbar. Before the screen is left or the student changes, the control is asked
 * about pending edits, and a true answer makes those calls report false.
 */
using System;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global.Reports;

namespace DradaVia.ED.Gov.Global.Entry
{
    public class UserDataEntryComponent : GlobalEntryScreenBase, IEntry, IVisualComponent, IDisposable
    {
        //private components
        private UserDataEntryUI userInterface;
        private GlobalToolbars toolbars;

        //private fields
        private bool disposedValue;
        private bool isActive;
        private bool isReadOnly;

        public UserDataEntryComponent()
        {
            // Read-only when EntryIsReadOnly is set or when the principal lacks the save role.
            if (((SecurityAccess)System.Threading.Thread.CurrentPrincipal).EntryIsReadOnly
                || !((SecurityAccess)System.Threading.Thread.CurrentPrincipal).EntryIsReadOnly && !System.Threading.Thread.CurrentPrincipal.IsInRole($"Global_FILE MENU_Save"))
            {
                isReadOnly = true;
            }
        }

        #region IEntry Members

        public string Name
        {
            get { return ApplicationObjects.DataDictionary.GetText("*.L.UserData"); }
        }

        public int PreferredIndex
        {
            get { return 6; }
        }

        /// <summary>
        /// Returns false, and keeps isActive set, when the control reports edits the user keeps.
        /// Activation reloads the current student, if any.
        /// </summary>
        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            bool allowinactive = true;
            switch (state)
            {
                case VisualComponentEnum.ActivationState.Active:
                    isActive = state == VisualComponentEnum.ActivationState.Active;
                    {
                        if (CurrentStudent != null)
                        {
                            this.LoadStudent();
                        }
                    }
                    break;

                default:
                    if (userInterface != null)
                    {
                        allowinactive = !userInterface.CheckForChanges();
                    }
                    isActive = !allowinactive;
                    break;
            }
            return allowinactive;
        }

        public UserControl GetInterface()
        {
            if (userInterface == null)
            {
                // SetReadOnly is applied only here, when the control is first built.
                userInterface = new UserDataEntryUI();
                if (isReadOnly)
                {
                    userInterface.SetReadOnly();
                }
            }

            return userInterface;
        }

        public MenuStrip GetMenuBar()
        {
            if (toolbars == null)
            {
                this.InitToolbars();
            }

            return toolbars.StudentMenu;
        }

        public ToolStrip[] GetToolBars()
        {
            if (toolbars == null)
            {
                this.InitToolbars();
            }

            return new ToolStrip[] { toolbars.EntryToolbar, GlobalModule.Instance.OpenStudentBar.ToolStrip };
        }

        #endregion IEntry Members

        #region IDisposable Support

        public void Dispose()
        {
            this.Dispose(true);
        }

        #endregion IDisposable Support

        /// <summary>
        /// True lets the student change; false means the control reported pending edits to keep.
        /// </summary>
        public override bool CanChangeStudent()
        {
            bool allowinactive = true;
            if (userInterface != null)
            {
                allowinactive = !userInterface.CheckForChanges();
            }

            return allowinactive;
        }

        /// <summary>
        /// The student is always recorded, but the control reloads only while the screen is active;
        /// otherwise the next activation loads it.
        /// </summary>
        public override void SetStudent(StudentChangedEventArgs studentinfo)
        {
            CurrentStudent = studentinfo.Student;
            DisplayState = studentinfo.Operation == StudentChangingEnum.StudentChangedAction.StudentDataChanged ? VisualComponentEnum.ComponentState.SetForStudentDataEntry : VisualComponentEnum.ComponentState.SetForStudentSelection;
            if (isActive)
            {
                this.LoadStudent();
            }
        }

        //protected methods
        protected virtual void Dispose(bool disposing)
        {
            // disposedValue is set after every call, so later calls release nothing.
            if (!this.disposedValue)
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
                }
            }
            this.disposedValue = true;
        }

        //private methods
        private void Toolbars_MenuClicked(object sender, SingleTypeCancelEventArgs<string> e)
        {
            // The result of Save is not used here. Print builds the user-data report for the
            // current student's original SSN and shows it in a modal dialog.
            if (string.Compare(e.Data, "saveButton", true) == 0)
            {
                if (userInterface != null)
                {
                    userInterface.Save();
                    return;
                }
            }
            else if (string.Compare(e.Data, "printToolStripMenuItem", true) == 0 || string.Compare(e.Data, "printButton", true) == 0)
            {
                if (userInterface != null && CurrentStudent != null)
                {
                    IVisualComponent notepadpages = new ReportComponentFromEntry(ReportComponentFromEntry.EntryScreenType.UserData);
                    ((ReportComponentFromEntry)notepadpages).SSN = CurrentStudent.OriginalSSN;
                    using (var printdialog = new FrmPrint(GlobalModule.Instance, notepadpages))
                    {
                        printdialog.ShowDialog();
                    }
                }
            }
        }

        private void InitToolbars()
        {
            toolbars = new GlobalToolbars();

            var foundnodes = toolbars.StudentMenu.Items.Find("processToolStripMenuItem", false);
            if (foundnodes.Length > 0)
            {
                foundnodes[0].GetCurrentParent().Items.Remove(foundnodes[0]);
            }

            foundnodes = toolbars.StudentMenu.Items.FindItems("cODAcceptedStudentIDToolStripMenuItem", true);
            if (foundnodes.Length > 0)
            {
                foundnodes[0].GetCurrentParent().Items.Remove(foundnodes[0]);
            }

            // Delete is disabled for every user on this screen. Save is disabled in both the menu
            // and the entry toolbar only when read-only.
            foundnodes = toolbars.StudentMenu.Items.FindItems("deleteToolStripMenuItem", true);
            if (foundnodes.Length > 0)
            {
                foundnodes[0].Enabled = false;
            }

            if (isReadOnly)
            {
                foundnodes = toolbars.StudentMenu.Items.FindItems("saveToolStripMenuItem", true);
                if (foundnodes.Length > 0)
                {
                    foundnodes[0].Enabled = false;
                }
                foundnodes = toolbars.EntryToolbar.Items.FindItems("saveButton", true);
                if (foundnodes.Length > 0)
                {
                    foundnodes[0].Enabled = false;
                }
            }

            // The menu is attached only when the open-student bar exists, and the click handler is
            // attached once because toolbars are built once.
            GlobalModule.Instance.OpenStudentBar?.AttachMenu(toolbars.StudentMenu);
            toolbars.MenuClicked += new EventHandler<SingleTypeCancelEventArgs<string>>(Toolbars_MenuClicked);
        }

        /// <summary>
        /// Does nothing until GetInterface has built the control. It sets the window caption to the
        /// formatted SSN and name before loading.
        /// </summary>
        private void LoadStudent()
        {
            if (userInterface != null)
            {
                GlobalModule.Instance.ParentApplication.SetCaption($"[({Genlib.FormatSSN(CurrentStudent.OriginalSSN)}) {Genlib.FormatName(CurrentStudent.FirstName, CurrentStudent.MiddleName, CurrentStudent.LastName, true)}]");
                userInterface.LoadStudent(CurrentStudent);
            }
        }
    }
}
