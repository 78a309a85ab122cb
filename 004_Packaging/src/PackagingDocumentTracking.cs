using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Packaging's part of the student's document tracking: the student's packaging status and the tracked documents
    /// required for packaging, with their status. It follows the open student and reloads when run.
    /// </summary>
    public class PackagingDocumentTracking : IVisualComponent, IDisposable
    {
        private UserControl userInterface;
        private Label labelStatus;
        private GDBGrid gridDocuments;
        private IStudent student;
        private bool disposedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="PackagingDocumentTracking"/> class for the open student.
        /// </summary>
        public PackagingDocumentTracking()
        {
            // The student open at creation; later changes arrive through StudentChanged.
            this.student = PackagingModule.Instance.CurrentStudent;
            if (PackagingModule.Instance.ParentApplication != null)
            {
                // Removed in Dispose; until then the application holds a reference to this
                // component.
                PackagingModule.Instance.ParentApplication.StudentChanged += this.Application_StudentChanged;
            }
        }

        /// <summary>
        /// Gets the display name of the component.
        /// </summary>
        public string Name
        {
            get { return ApplicationObjects.DataDictionary.GetText("P.L.PACKAGINGDOCUMENTS"); }
        }

        /// <summary>
        /// Gets the icon of the component.
        /// </summary>
        public Image Icon
        {
            get { return Properties.Resources.PackagingSetup.ToBitmap(); }
        }

        /// <summary>
        /// Gets the user interface, loaded with the open student's packaging documents.
        /// </summary>
        /// <returns>The user interface control.</returns>
        public UserControl GetInterface()
        {
            if (this.userInterface == null)
            {
                this.InitializeComponent();
            }

            return this.userInterface;
        }

        /// <summary>
        /// Reloads the student's packaging documents when the component becomes active.
        /// </summary>
        /// <param name="state">The inactive/active state.</param>
        /// <returns>Always true: nothing is edited here.</returns>
        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            // Nothing is loaded before the interface exists; the first load comes from
            // HandleCreated.
            if (state == VisualComponentEnum.ActivationState.Active && this.userInterface != null)
            {
                this.LoadStudent();
            }

            return true;
        }

        /// <summary>
        /// Reloads the student's packaging status and documents, after the documents were changed.
        /// </summary>
        /// <returns>True once reloaded.</returns>
        public bool Run()
        {
            if (this.userInterface != null)
            {
                this.LoadStudent();
            }

            return true;
        }

        /// <summary>
        /// Shows the help of packaging.
        /// </summary>
        public void DisplayHelp()
        {
            // "P" is the module's identity code, which also serves as its help topic.
            Genlib.ShowHelp(this.userInterface, "P");
        }

        /// <summary>
        /// Stops following the open student and releases the user interface.
        /// </summary>
        public void Dispose()
        {
            if (!this.disposedValue)
            {
                // Detaches the handler the constructor attached, guarded for a missing module or
                // parent.
                if (PackagingModule.Instance?.ParentApplication != null)
                {
                    PackagingModule.Instance.ParentApplication.StudentChanged -= this.Application_StudentChanged;
                }

                if (this.userInterface != null)
                {
                    this.userInterface.Dispose();
                    this.userInterface = null;
                }

                this.disposedValue = true;
            }
        }

        private void Application_StudentChanged(object sender, StudentChangedEventArgs e)
        {
            this.student = e.Student;
            if (this.userInterface != null)
            {
                this.LoadStudent();
            }
        }

        /// <summary>
        /// Reads the student's packaging status and the tracked documents required for packaging,
        /// once the user interface is shown (its grid binds at once, which needs a window handle).
        /// </summary>
        private void LoadStudent()
        {
            // The grid binds its data at once, which needs a window handle. HandleCreated calls
            // this method again, so the load still happens when the control is shown.
            if (!this.userInterface.IsHandleCreated)
            {
                return;
            }

            string status = string.Empty;
            DataTable documents = new DataTable("tbl_A_DocTracking");

            try
            {
                using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT tbl_A_DocTracking.DOCCODE, tbl_A_Document.TITLE, tbl_A_DocTracking.DOCSTATUS, tbl_A_DocTracking.RECDATE, tbl_A_DocTracking.DOCDTADD FROM tbl_A_DocTracking LEFT JOIN tbl_A_Document ON tbl_A_DocTracking.DOCCODE = tbl_A_Document.CODE WHERE tbl_A_DocTracking.SSNORIG = ? AND tbl_A_DocTracking.DOCPKGREQ = ? ORDER BY tbl_A_DocTracking.DOCCODE";
                        // With no open student the query still runs with an empty SSN, so the grid
                        // is cleared rather than left showing the previous student.
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", this.student?.OriginalSSN ?? string.Empty));
                        // Only documents flagged as required for packaging are listed.
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("DOCPKGREQ", true));
                        documents.Load(command.ExecuteReader());

                        if (this.student != null)
                        {
                            command.Parameters.Clear();
                            // ExecuteScalar reads the first row, so the status comes from the
                            // student's highest transaction.
                            command.CommandText = "SELECT PKGSTAT FROM tbl_P_Student WHERE SSNORIG = ? ORDER BY TRANS DESC";
                            command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", this.student.OriginalSSN));
                            object pkgstat = command.ExecuteScalar();
                            if (pkgstat != null && !DBNull.Value.Equals(pkgstat))
                            {
                                // Shows the status by its display text from the PKGSTAT list; a
                                // code not in the list is shown as stored.
                                DataRow entry = ApplicationObjects.DataDictionary.GetListItems("P.F.PKGSTAT").Rows.Cast<DataRow>()
                                    .FirstOrDefault(r => string.Equals(Convert.ToString(r["Value"]), Convert.ToString(pkgstat), StringComparison.OrdinalIgnoreCase));
                                status = entry == null ? Convert.ToString(pkgstat) : Convert.ToString(entry["DisplayValue"]);
                            }
                            else
                            {
                                status = ApplicationObjects.DataDictionary.GetText("P.M.RecordNotExist");
                            }
                        }
                    }
                }
            }
            catch (System.Data.Common.DbException ex)
            {
                // A database error is logged, and the label and grid are still updated with
                // whatever was read before it.
                ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.DatabaseException);
            }

            ApplicationObjects.DataDictionary.PrepDataTable(documents, "B", "tbl_A_DocTracking", "tbl_A_Document");
            this.labelStatus.Text = string.Format("{0} {1}", ApplicationObjects.DataDictionary.GetText("P.F.PKGSTAT[:]"), status);
            this.gridDocuments.Data = documents;
        }

        /// <summary>
        /// The grid is added before the label, so the label docks to the top first and the grid
        /// fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.userInterface = new UserControl();
            this.labelStatus = new Label();
            this.gridDocuments = new GDBGrid();
            ((System.ComponentModel.ISupportInitialize)this.gridDocuments).BeginInit();
            this.userInterface.SuspendLayout();
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Dock = DockStyle.Top;
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Padding = new Padding(3);
            // 
            // gridDocuments
            // 
            this.gridDocuments.AllowUserToAddRows = false;
            this.gridDocuments.AllowUserToDeleteRows = false;
            this.gridDocuments.Dock = DockStyle.Fill;
            this.gridDocuments.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.gridDocuments.Name = "gridDocuments";
            this.gridDocuments.ReadOnly = true;
            // 
            // userInterface
            // 
            this.userInterface.Controls.Add(this.gridDocuments);
            this.userInterface.Controls.Add(this.labelStatus);
            this.userInterface.Name = "PackagingDocumentTracking";
            this.userInterface.Size = new Size(480, 240);
            this.userInterface.HelpRequested += (s, e) => this.DisplayHelp();
            this.userInterface.HandleCreated += (s, e) => this.LoadStudent();
            ((System.ComponentModel.ISupportInitialize)this.gridDocuments).EndInit();
            this.userInterface.ResumeLayout(false);
            this.userInterface.PerformLayout();
        }
    }
}
