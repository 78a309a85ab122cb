using System;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Entry
{
    /// <summary>
    /// Base of the Global module's student database entry tabs: the open student, the display state and what
    /// every tab does alike.
    /// </summary>
    public abstract class GlobalEntryScreenBase
    {
        private VisualComponentEnum.ComponentState displayState;

        /// <summary>
        /// Emitted when the display state changed
        /// </summary>
        public event EventHandler<EventArgs> DisplayStateChanged;

        /// <summary>
        /// Whether the tab is set for selecting a student or for entering the student's data
        /// </summary>
        public VisualComponentEnum.ComponentState DisplayState
        {
            get
            {
                return this.displayState;
            }

            protected set
            {
                if (this.displayState != value)
                {
                    this.displayState = value;
                    this.OnDisplayStateChanged();
                }
            }
        }

        /// <summary>
        /// The tabs have no icon of their own
        /// </summary>
        public Image Icon
        {
            get { return null; }
        }

        /// <summary>
        /// The student the tab shows, null when none is open
        /// </summary>
        protected IStudent CurrentStudent { get; set; }

        /// <summary>
        /// An entry tab has nothing to run: its changes are saved from its tool bar
        /// </summary>
        /// <returns>Always true</returns>
        public bool Run()
        {
            return true;
        }

        /// <summary>
        /// Shows the Global help for the tab
        /// </summary>
        public virtual void DisplayHelp()
        {
            Control view = (this as IVisualComponent)?.GetInterface();
            if (view != null)
            {
                Genlib.ShowHelp(view, "B");
            }
        }

        /// <summary>
        /// Tells whether the tab lets the student change (pending changes settled)
        /// </summary>
        public abstract bool CanChangeStudent();

        /// <summary>
        /// Shows the student the desktop opened, added or refreshed
        /// </summary>
        public abstract void SetStudent(StudentChangedEventArgs studentinfo);

        /// <summary>
        /// Follows the desktop's student: shows an opened student, and when the student is closed, forgets it
        /// and disables the tab's entries until a student is open again
        /// </summary>
        /// <param name="studentinfo">The student event of the desktop</param>
        public void FollowStudent(StudentChangedEventArgs studentinfo)
        {
            Control view = (this as IVisualComponent)?.GetInterface();
            if (studentinfo.Student == null)
            {
                this.CurrentStudent = null;
                this.DisplayState = VisualComponentEnum.ComponentState.SetForStudentSelection;
                if (view != null)
                {
                    view.Enabled = false;
                }
            }
            else
            {
                if (view != null)
                {
                    view.Enabled = true;
                }

                this.SetStudent(studentinfo);
            }
        }

        protected void OnDisplayStateChanged()
        {
            this.DisplayStateChanged?.Invoke(this, new EventArgs());
        }
    }
}
