/*
 * Presents a student's notes as an entry screen. It builds a NotesUI grid and a GlobalToolbars
 * menu on first request, loads the current student into the grid whenever the screen is active,
 * and turns menu clicks into save, delete-all and print actions. Editing needs two things: the
 * read-only check made at construction must pass, and AllowEditing must return true. The grid and
 * the menu each apply that pair when they are first built. Before the screen is left or the
 * student changes, the grid is asked about pending edits, and a true answer makes those calls
 * report false.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global.Reports;

namespace DradaVia.ED.Gov.Global.Entry
{
    public class NotesEntryComponent : GlobalEntryScreenBase, IEntry, IVisualComponent, IDisposable
    {
        //private components
        private NotesUI userInterface;
        private GlobalToolbars toolbars;

        //private fields
        private bool? allowEditing;
        private bool disposedValue;
        private bool isActive;
        private bool isReadOnly;

        public NotesEntryComponent()
        {
            // The screen is read-only when the principal's EntryIsReadOnly flag is set or when the
            // principal lacks the save role.
            if (((SecurityAccess)System.Threading.Thread.CurrentPrincipal).EntryIsReadOnly
                || !((SecurityAccess)System.Threading.Thread.CurrentPrincipal).EntryIsReadOnly && !System.Threading.Thread.CurrentPrincipal.IsInRole($"Global_FILE MENU_Save"))
            {
                isReadOnly = true;
            }
        }

        #region IEntry Members

        public string Name
        {
            get { return ApplicationObjects.DataDictionary.GetText("*.L.Notes"); }
        }

        public int PreferredIndex
        {
            get { return 5; }
        }

        /// <summary>
        /// Returns whether the screen may become inactive. Activating loads the current student, if
        /// any. Any other state asks the grid about pending edits, so a true answer from
        /// CheckForChanges returns false and leaves isActive set, and SetStudent keeps reloading
        /// this screen.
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
                // The edit flag is fixed here: the grid is created once, and later permission
                // changes do not reach it.
                userInterface = new NotesUI(AllowEditing() && !isReadOnly);
            }

            return userInterface;
        }

        public MenuStrip GetMenuBar()
        {
            if (toolbars == null)
            {
                // GetMenuBar and GetToolBars share one GlobalToolbars. Whichever is called first
                // builds it, so the click handler is attached once.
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
        /// True lets the student change. False comes back when the user cancels or when a Yes to
        /// saving ends in a failed save.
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
        /// The student is always recorded, but the grid reloads only while the screen is active;
        /// otherwise ActiveStateChanged loads it on the next activation.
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
            // disposedValue is set after every call, even with disposing false, so later calls
            // release nothing.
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
            // e.Data carries the clicked item's name, matched without regard to case. After a
            // successful save, the delete item is enabled or disabled from GetNumNotes.
            if (string.Compare(e.Data, "saveButton", true) == 0)
            {
                if (userInterface != null)
                {
                    if (userInterface.Save())
                    {
                        var deletes = toolbars.StudentMenu.Items.FindItems("deleteToolStripMenuItem", true);
                        if (deletes.Length > 0)
                        {
                            deletes[0].Enabled = userInterface.GetNumNotes() != 0;
                            return;
                        }
                    }
                }
            }
            else if (string.Compare(e.Data, "deleteToolStripMenuItem", true) == 0)
            {
                // The user must answer Yes before DeleteAll runs. Only a successful delete
                // disables the clicked item, which must be a ToolStripMenuItem for the cast to
                // succeed.
                if (ApplicationObjects.DataDictionary.MessageBox("B.M.DeleteAllNotes", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes
                    && userInterface.DeleteAll())
                {
                    var deletebutton = (ToolStripMenuItem)sender;
                    deletebutton.Enabled = false;
                    return;
                }
            }
            else if (string.Compare(e.Data, "printToolStripMenuItem", true) == 0 || string.Compare(e.Data, "printButton", true) == 0)
            {
                if (userInterface != null && CurrentStudent != null)
                {
                    // The report is built for the current student's original SSN and shown in a
                    // modal print dialog that is disposed when it closes.
                    IVisualComponent notepadpages = new ReportComponentFromEntry(ReportComponentFromEntry.EntryScreenType.Notepad);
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
            // The process item is looked for only among the menu's top-level items, while the
            // other item is searched in every submenu. Each found item is taken out of its own
            // parent strip.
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

            // Without edit rights, save and delete start disabled; LoadStudent later sets delete
            // again from the same rights and the note count.
            if (!AllowEditing() || isReadOnly)
            {
                foundnodes = toolbars.StudentMenu.Items.FindItems("saveToolStripMenuItem", true);
                if (foundnodes.Length > 0)
                {
                    foundnodes[0].Enabled = false;
                }

                foundnodes = toolbars.StudentMenu.Items.FindItems("deleteToolStripMenuItem", true);
                if (foundnodes.Length > 0)
                {
                    foundnodes[0].Enabled = false;
                }
            }

            GlobalModule.Instance.OpenStudentBar?.AttachMenu(toolbars.StudentMenu);
            toolbars.MenuClicked += new EventHandler<SingleTypeCancelEventArgs<string>>(Toolbars_MenuClicked);
        }

        /// <summary>
        /// Does nothing until GetInterface has built the grid. On an editable screen, a student
        /// with 3 stored notes gives numnotes 3 and an enabled delete item. No stored notes gives 0
        /// and a disabled item, since the offered empty note is not counted.
        /// </summary>
        private void LoadStudent()
        {
            if (userInterface != null)
            {
                GlobalModule.Instance.ParentApplication.SetCaption($"[({Genlib.FormatSSN(CurrentStudent.OriginalSSN)}) {Genlib.FormatName(CurrentStudent.FirstName, CurrentStudent.MiddleName, CurrentStudent.LastName, true)}]");
                var foundnodes = toolbars.StudentMenu.Items.FindItems("deleteToolStripMenuItem", true);

                int numnotes = userInterface.LoadStudent(CurrentStudent);
                if (foundnodes.Length > 0)
                {
                    foundnodes[0].Enabled = AllowEditing() && !isReadOnly && numnotes != 0;
                }
            }
        }

        /// <summary>
        /// Editing needs the notes update role and a true NOTEENTRIES value from the first row of
        /// the parameter table. Without the role it returns false without querying and without
        /// caching, so the role is checked again on each call. A null or DBNull value is not cached
        /// either.
        /// </summary>
        private bool AllowEditing()
        {
            bool blnAllowEdit = false;

            if (!allowEditing.HasValue)
            {
                if (System.Threading.Thread.CurrentPrincipal.IsInRole("Global_SETUP_Notes Entry Update"))
                {
                    using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        conn.Open();
                        using (IDbCommand cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = "SELECT NOTEENTRIES from TBL_A_ParmGeneral";
                            var result = cmd.ExecuteScalar();
                            // A numeric value converts to true when non-zero, so 1 gives true and
                            // 0 gives false.
                            if (result != null && !DBNull.Value.Equals(result))
                            {
                                blnAllowEdit = Convert.ToBoolean(result);
                                allowEditing = blnAllowEdit;
                            }
                        }
                    }
                }
            }
            else
            {
                blnAllowEdit = allowEditing.Value;
            }

            return blnAllowEdit;
        }
    }
}
