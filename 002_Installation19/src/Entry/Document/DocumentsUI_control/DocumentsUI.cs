using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global.Entry
{
    public partial class DocumentsUI : UserControl
    {
        /// <summary>
        /// This holds the packaging data, the document list and the tracking table, which are
        /// reused across students.
        /// </summary>
        private DataSet documentTrackingData;
        /// <summary>
        /// This is set while loading the student and decides which codes and columns are offered.
        /// </summary>
        private bool packaged;
        /// <summary>
        /// This is set by the public LoadStudent and used as the key of the placeholder row and of
        /// every packaging query.
        /// </summary>
        private string studentSSN;

        public DocumentsUI()
        {
            InitializeComponent();
            // Fields are initialised after InitializeComponent because they need the controls to
            // exist.
            ApplicationObjects.DataDictionary.InitAllFields(this);
            // This handler is attached after the designer's, so it runs after the doc-code logic
            // in DataGridViewDocuments_CellValueChanged.
            dataGridViewDocuments.CellValueChanged += this.DataGridViewDocuments_NewRowChanged;
        }

        public void DisplayHelp()
        {
            Genlib.ShowHelp(this, "B", 4290);
        }

        public bool Print(IVisualComponent component)
        {
            var result = false;
            using (var form = new FrmPrint(GlobalModule.Instance, component))
            {
                // Only OK counts as printed. Closing the dialog any other way returns false.
                if (form.ShowDialog() == DialogResult.OK)
                {
                    result = true;
                }
            }

            return result;
        }

        public bool IsDirty()
        {
            var dirty = false;
            // A read-only grid is never reported dirty.
            if (!dataGridViewDocuments.ReadOnly)
            {
                // Force the DataGridView to commit it's changes into the datatable
                if (dataGridViewDocuments.IsCurrentCellInEditMode || dataGridViewDocuments.IsCurrentRowDirty)
                {
                    Validate();
                    dataGridViewDocuments.EndEdit();
                }

                // On Mono, Validate does not end row edits, so they are ended by hand before
                // HasChanges is read.
                this.EndRowEdits();
                var table = dataGridViewDocuments.DataSource as DataTable;
                if (table != null)
                {
                    // The placeholder is accepted, so it counts only once a code has been picked
                    // in it.
                    dirty = table.HasChanges();
                }
            }

            return dirty;
        }

        public bool Save()
        {
            // Force the DataGridView to commit it's changes into the datatable
            if (dataGridViewDocuments.IsCurrentCellInEditMode || dataGridViewDocuments.IsCurrentRowDirty)
            {
                // An open cell edit is committed before placeholders are resolved.
                Validate();
                dataGridViewDocuments.EndEdit();
            }

            // Placeholders are resolved before the pending-change check. A picked code then counts
            // as an insert, and an unpicked placeholder leaves nothing to save.
            this.TakeNewRows();

            // Save any pending modifications
            if ((documentTrackingData != null) && documentTrackingData.Tables["Tbl_A_DocTracking"].HasChanges())
            {
                // Yes saves, No discards and Cancel aborts the save.
                var result = ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_UPDATES_PENDING", MessageBoxButtons.YesNoCancel);
                if (result == DialogResult.Yes)
                {
                    try
                    {
                        using (var cn = ApplicationObjects.SchoolDatabase.CreateConnection())
                        {
                            cn.Open();

                            // if we have changes in the DataSet then update the tables
                            var adapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();

                            // Mark some columns as read-only so that we can take advantage of the underlying ADO.NET system...
                            documentTrackingData.Tables["Tbl_A_DocTracking"].Columns["ADDID"].SetInsertUpdateValue(false, true);
                            documentTrackingData.Tables["Tbl_A_DocTracking"].Columns["ADDDATETIME"].SetInsertUpdateValue(true, true);
                            documentTrackingData.Tables["Tbl_A_DocTracking"].Columns["UPDDATETIME"].SetInsertUpdateValue(true, false);
                            documentTrackingData.Tables["Tbl_A_DocTracking"].Columns["SSNORIG"].SetInsertUpdateValue(false, true);

                            // Setup the adapter fron the data Dictionary...
                            documentTrackingData.Tables["Tbl_A_DocTracking"].InitializeDataAdapter(cn, adapter);

                            ApplicationObjects.SchoolDatabase.DataTableUpdate(adapter, documentTrackingData.Tables["Tbl_A_DocTracking"]);

                            // Let's make sure we are setting packaging status correctly...
                            CheckPackagingStatus();

                            using (IDbCommand cmd = cn.CreateCommand())
                            {
                                // Update the student's Document status...
                                Genlib.UpdateDocumentStatus(studentSSN, cmd);
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        // The error is logged, and the pending state is left for the caller to see
                        // through the result.
                        ApplicationObjects.Logger.LogException(err);
                    }
                }
                else if (result == DialogResult.No)
                {
                    // reject any changes
                    documentTrackingData.Tables["Tbl_A_DocTracking"].RejectChanges();
                }
                else if (result == DialogResult.Cancel)
                {
                    // Cancel leaves the pending changes and the focus as they are.
                    return false;
                }
            }

            dataGridViewDocuments.Focus();
            // A failed save is only logged, so the result reports whether changes are still
            // pending rather than whether the update ran.
            return !IsDirty();
        }

        /// <summary>
        /// Loads the form with Student data
        /// </summary>
        /// <param name="student">An instance of the Student object</param>
        public int LoadStudent(IStudent student)
        {
            // The SSN is stored before loading because OfferNewRow and CheckPackagingStatus use
            // studentSSN.
            studentSSN = student.OriginalSSN;
            return LoadStudent(student.OriginalSSN);
        }

        /// <summary>
        /// Make the contents of the user control readonly
        /// </summary>
        public void SetReadOnly()
        {
            // Read-only also stops IsDirty from ever reporting changes.
            dataGridViewDocuments.ReadOnly = true;
        }

        /// <summary>
        /// Ensures that the Document Tracking Status is set appropriately
        /// </summary>
        private void CheckPackagingStatus()
        {
            // The student is ready until one of the checks below fails.
            var ready = true;
            var packagingStatus = string.Empty;

            // Let's get the student's package status because no matter what we do here we don't want to unpackage a student
            // or mark them ready who are already in the packaging system or packaged
            var studentPackage = new DataTable();

            try
            {
                using (var cn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    cn.Open();

                    using (var cmd = cn.CreateCommand())
                    {
                        cmd.Parameters.Clear();
                        // These columns hold the packaging status, the SAP code and the award
                        // profile parts.
                        cmd.CommandText = "Select PKGSTAT, SAP, YRCOLL, AYPROFILE, BUDCODE FROM tbl_P_Student WHERE SSNORIG = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", studentSSN));

                        // Lets make sure we need to do this...
                        studentPackage.Load(cmd.ExecuteReader());

                        if (studentPackage.Rows.Count > 0)
                        {
                            // Only the first row is read, because the query selects by SSNORIG.
                            packagingStatus = studentPackage.Rows[0]["PKGSTAT"].ToString();

                            // Are we already packaged, then do nothing else is needed...
                            if (!"PHM".Contains(packagingStatus))
                            {
                                // Check for blank document status and required to package being true...

                                // Check that we have no documents marked that are not received
                                foreach (DataRow dr in documentTrackingData.Tables["Tbl_A_DocTracking"].Rows)
                                {
                                    // Placeholder rows carry DOCPKGREQ false, so they never block
                                    // readiness.
                                    if (dr.Field<bool>("DOCPKGREQ"))
                                    {
                                        // If it has no status, or a status of I, N or D, then clear readyflag and quit...
                                        if (dr.Field<string>("DOCSTATUS") == null || "IND".Contains(dr.Field<string>("DOCSTATUS")))
                                        {
                                            ready = false;
                                            break;
                                        }
                                    }
                                }

                                // check the student's SAP too, if they have one...
                                if (ready)
                                {
                                    // lets check out SAP first, since we don't need to do any update if this fails...
                                    var sapcode = studentPackage.Rows[0]["SAP"].ToString();

                                    // A blank SAP code skips the check and leaves the student
                                    // ready.
                                    if (!string.IsNullOrWhiteSpace(sapcode))
                                    {
                                        // now check the flag in tbl_P_SAP to see if this is supposed to influence student status...
                                        cmd.Parameters.Clear();
                                        cmd.CommandText = "SELECT PKGFLAG FROM tbl_P_SAP WHERE SAPCODE = ?";
                                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SAP", sapcode));

                                        // A SAP code whose PKGFLAG is true makes the student not
                                        // ready.
                                        ready = !(bool) cmd.ExecuteScalar();
                                    }
                                }

                                // check the award profile
                                if (ready)
                                {
                                    // All three values must be present for the student to count as
                                    // having an award profile.
                                    var hasAwardProfile = (!string.IsNullOrWhiteSpace(studentPackage.Rows[0]["YRCOLL"].ToString()) &&
                                                           !string.IsNullOrWhiteSpace(studentPackage.Rows[0]["AYPROFILE"].ToString()) &&
                                                           !string.IsNullOrWhiteSpace(studentPackage.Rows[0]["BUDCODE"].ToString()));

                                    // Not ready to package - check that they have one or more Award Profiles
                                    ready = hasAwardProfile;

                                    // check if they have a packaging term...
                                    if (hasAwardProfile)
                                    {
                                        cmd.Parameters.Clear();
                                        cmd.CommandText =
                                            "SELECT * FROM tbl_P_StudentAwardTerms WHERE SSNORIG = ? AND (TERM <> -1) AND ((ENROLLSTAT = ' ') OR (ENROLLSTAT IS NULL))";
                                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", studentSSN));

                                        // spelled out the else case for readability
                                        ready = (cmd.ExecuteScalar() == null ? true : false);
                                    }
                                }
                            }

                            // Are we being marked not ready? If previous packaging status was something other then N update...
                            if (!ready)
                            {
                                // The comparison ignores case. A student already at N is not
                                // rewritten, and READYDATE is cleared along with the status.
                                if (!string.Compare("N", packagingStatus, true).Equals(0))
                                {
                                    cmd.Parameters.Clear();
                                    cmd.CommandText = "UPDATE tbl_P_Student set PKGSTAT = ?, READYDATE = ? WHERE SSNORIG = ?";
                                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("PKGSTAT", "N"));
                                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("READYDATE", DBNull.Value));
                                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", studentSSN));
                                    cmd.ExecuteNonQuery();
                                }
                            }

                            // Ready and previous status was N or U - mark student as ready
                            if (ready)
                            {
                                // Only N or U moves to R. Any other status is left alone even when
                                // every check passes.
                                if (string.Compare("N", packagingStatus, true).Equals(0) || string.Compare("U", packagingStatus, true).Equals(0))
                                {
                                    cmd.Parameters.Clear();
                                    cmd.CommandText = "UPDATE tbl_P_Student set PKGSTAT = ?, READYDATE = ? WHERE SSNORIG = ?";
                                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("PKGSTAT", "R"));
                                    // READYDATE is written as a short date string in the current
                                    // culture.
                                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("READYDATE", Genlib.Now.ToShortDateString()));
                                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", studentSSN));
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                ApplicationObjects.Logger.LogException(err);
            }
        }

        /// <summary>
        /// Get the latest document code data from tbl_A_Document
        /// </summary>
        private void InitDocCodes()
        {
            try
            {
                using (var cn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    cn.Open();

                    using (var cmd = cn.CreateCommand())
                    {
                        cmd.Parameters.Clear();
                        // For a packaged student, only documents not required for packaging are
                        // listed.
                        if (packaged)
                        {
                            cmd.CommandText = "SELECT CODE, Title, REQPACKAGE, REQVERIFY from tbl_A_Document WHERE REQPACKAGE = ?";
                            // The parameter selects documents whose REQPACKAGE is false.
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("REQPACKAGE", false));
                        }
                        else
                        {
                            // An unpackaged student sees every document code.
                            cmd.CommandText = "SELECT CODE, Title, REQPACKAGE, REQVERIFY from tbl_A_Document ";
                        }

                        if (documentTrackingData == null)
                        {
                            documentTrackingData = new DataSet();
                        }

                        if (documentTrackingData.Tables.Contains("tbl_A_Document"))
                        {
                            // Clearing keeps the table's columns, including UsageCount, and the
                            // relation, so they survive a reload.
                            documentTrackingData.Tables["tbl_A_Document"].Clear();
                        }
                        else
                        {
                            // The document list table is created once per data set and reused
                            // afterwards.
                            documentTrackingData.Tables.Add(new DataTable("tbl_A_Document"));
                        }

                        documentTrackingData.Tables["tbl_A_Document"].Load(cmd.ExecuteReader());

                        ApplicationObjects.DataDictionary.PrepDataTable(documentTrackingData.Tables["tbl_A_Document"], "B", "tbl_A_Document");

                        documentTrackingData.Tables["tbl_A_Document"].DefaultView.Sort = "CODE";
                        // CODE is the key used by Rows.Find when a code is picked and when the
                        // blank document is looked up.
                        documentTrackingData.Tables["tbl_A_Document"].PrimaryKey = new[] { documentTrackingData.Tables["tbl_A_Document"].Columns["CODE"] };
                    }
                }
            }
            catch (Exception err)
            {
                // On failure the list may be empty, which leaves the dropdowns without codes.
                ApplicationObjects.Logger.LogException(err);
            }
        }

        /// <summary>
        /// Gets the Student's document tracking data, and returns the index of the row the primary key is located at.
        /// </summary>
        /// <param name="ssn">The student's synthetic ssn</param>
        private int LoadStudent(string ssn)
        {
            var rowIndex = 0;

            try
            {
                using (var cn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    cn.Open();

                    using (var cmd = cn.CreateCommand())
                    {
                        if (documentTrackingData == null)
                        {
                            documentTrackingData = new DataSet();
                        }
                        else
                        {
                            // Constraints are off while tables are cleared and reloaded. Otherwise
                            // clearing the document list under existing tracking rows would break
                            // the SetupToStudent relation. They are turned back on at the end of
                            // the load.
                            documentTrackingData.EnforceConstraints = false;
                        }

                        if (documentTrackingData.Tables.Contains("PackagingData"))
                        {
                            documentTrackingData.Tables["PackagingData"].Clear();
                        }
                        else
                        {
                            documentTrackingData.Tables.Add(new DataTable("PackagingData"));
                        }

                        // The left join still returns the demographic row when the student has no
                        // packaging record.
                        cmd.CommandText =
                            "SELECT tbl_A_Demographic.SSNORIG, tbl_A_Demographic.LASTMAILDATE, tbl_A_Demographic.LETTERCT, tbl_A_Demographic.EMAIL, tbl_A_Demographic.EMAIL2, tbl_P_Student.PKGSTAT FROM tbl_A_Demographic LEFT JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG WHERE tbl_A_Demographic.SSNORIG = ?";
                        // Parameters are cleared so only the SSN is bound.
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));
                        // The packaging data feeds the text boxes and the packaged flag.
                        documentTrackingData.Tables["PackagingData"].Load(cmd.ExecuteReader());

                        // This sets packaged, which InitDocCodes reads on the next line, so the
                        // order matters.
                        SetDemoPackagingData();

                        // If not programatically initialized and re-filled, the DocCode dropdown does not populate with data for some reason...
                        InitDocCodes();
                        // The column itself gets no list. Each DOCCODE cell gets its own DataView
                        // in CellBeginEdit or DataBindingComplete, so each cell's RowFilter can
                        // differ.
                        DOCCODE.DataSource = null;

                        // get the data
                        cmd.CommandText =
                            "SELECT DOCCODE, DOCVERREQ, DOCPKGREQ, DOCSTATUS, RECDATE, DOCDTADD, SSNORIG, ADDID, ADDDATETIME, UPDID, UPDDATETIME FROM tbl_A_DocTracking WHERE SSNORIG = ?";
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));

                        if (documentTrackingData.Tables.Contains("Tbl_A_DocTracking"))
                        {
                            // Clearing keeps the key and the default values set on an earlier
                            // load.
                            documentTrackingData.Tables["Tbl_A_DocTracking"].Clear();
                        }
                        else
                        {
                            documentTrackingData.Tables.Add(new DataTable("Tbl_A_DocTracking"));
                        }

                        // The tracking rows for this student only.
                        documentTrackingData.Tables["Tbl_A_DocTracking"].Load(cmd.ExecuteReader());

                        // Some columns need to have values or aren't displayed...
                        documentTrackingData.Tables["Tbl_A_DocTracking"].Columns["SSNORIG"].DefaultValue = ssn;
                        documentTrackingData.Tables["Tbl_A_DocTracking"].Columns["ADDID"].DefaultValue = (Thread.CurrentPrincipal as SecurityAccess)?.UserId;
                        documentTrackingData.Tables["Tbl_A_DocTracking"].Columns["ADDDATETIME"].DefaultValue = Genlib.Now;
                        documentTrackingData.Tables["Tbl_A_DocTracking"].Columns["UPDID"].DefaultValue = (Thread.CurrentPrincipal as SecurityAccess)?.UserId;
                        documentTrackingData.Tables["Tbl_A_DocTracking"].Columns["UPDDATETIME"].DefaultValue = Genlib.Now;

                        // The key is set only once, because a reloaded table keeps its key.
                        if (documentTrackingData.Tables["Tbl_A_DocTracking"].PrimaryKey.Length == 0)
                        {
                            documentTrackingData.Tables["Tbl_A_DocTracking"].PrimaryKey = new[]
                                                                                          {
                                                                                              documentTrackingData.Tables["Tbl_A_DocTracking"].Columns["DOCCODE"],
                                                                                              documentTrackingData.Tables["Tbl_A_DocTracking"].Columns["SSNORIG"]
                                                                                          };
                        }

                        // The data dictionary prepares the table after its key and defaults are
                        // set.
                        ApplicationObjects.DataDictionary.PrepDataTable(documentTrackingData.Tables["Tbl_A_DocTracking"], "*", "tbl_A_DocTracking");

                        // Reload this afterwards, because setting the SSNORIG value is placing null into the cells...
                        cmd.CommandText =
                            "SELECT tbl_A_Demographic.SSNORIG, tbl_A_Demographic.LASTMAILDATE, tbl_A_Demographic.LETTERCT, tbl_A_Demographic.EMAIL, tbl_A_Demographic.EMAIL2, tbl_P_Student.PKGSTAT FROM tbl_A_Demographic LEFT JOIN tbl_P_Student ON tbl_A_Demographic.SSNORIG = tbl_P_Student.SSNORIG WHERE tbl_A_Demographic.SSNORIG = ?";
                        // The same SSN selects the demographic and packaging row again.
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));
                        documentTrackingData.Tables["PackagingData"].Load(cmd.ExecuteReader());

                        // Disable AutoGenerateColumns when not using a BindingSource
                        dataGridViewDocuments.AutoGenerateColumns = false;
                        // This header matches the row numbers drawn in RowPostPaint.
                        dataGridViewDocuments.TopLeftHeaderCell.Value = "#";
                        // The placeholder is added before binding so the grid shows it from the
                        // start.
                        this.OfferNewRow();
                        dataGridViewDocuments.DataSource = documentTrackingData.Tables["Tbl_A_DocTracking"];
                        // The add date is only set when a code is picked, never typed.
                        DocAddDate.ReadOnly = true;

                        // Both date columns show full dates.
                        DocReceivedDate.DateFormat = GEditBox.DateFormats.FullDate;
                        DocAddDate.DateFormat = GEditBox.DateFormats.FullDate;

                        // Add a relationship between the document and the doc tracking table so that we can count instances
                        if (!documentTrackingData.Relations.Contains("SetupToStudent"))
                        {
                            // The relation also puts a unique constraint on CODE and a foreign key
                            // on DOCCODE. This is why the blank code is added to the document list
                            // before any blank tracking row.
                            documentTrackingData.Relations.Add(new DataRelation(
                                                                   "SetupToStudent",
                                                                   documentTrackingData.Tables["Tbl_A_Document"].Columns["CODE"],
                                                                   documentTrackingData.Tables["Tbl_A_DocTracking"].Columns["DOCCODE"]));
                            // UsageCount is the number of tracking rows using each code. The
                            // DOCCODE dropdown filters hide every code whose count is above zero.
                            documentTrackingData.Tables["Tbl_A_Document"].Columns.Add("UsageCount", typeof(int), "Count(Child(SetupToStudent).DocCode)");
                        }

                        // Constraints are checked again here, so a reload that breaks the relation
                        // fails at this line.
                        documentTrackingData.EnforceConstraints = true;
                    }
                }
            }
            catch (Exception err)
            {
                // A failed load is logged, and the grid keeps whatever it was bound to before.
                ApplicationObjects.Logger.LogException(err);
            }

            return rowIndex;
        }

        /// <summary>
        /// Make control(s) readonly based on a parameter
        /// </summary>
        /// <param name="readOnly">Whether or not to mark the control readonly</param>
        /// <param name="packaged">have we been packaged</param>
        private void MakeControlsReadOnly(bool readOnly, bool packaged = false)
        {
            if (!readOnly)
            {
                // Unlocking sets the flag from readOnly itself, which is false here.
                RequiredForVerification.ReadOnly = readOnly;
                // This is the only place packaged has an effect, and only when the controls are
                // not read-only.
                RequiredToPackage.ReadOnly = packaged;
                DocStatus.ReadOnly = readOnly;
                DocReceivedDate.ReadOnly = readOnly;
            }
            else
            {
                // Setting read-only locks all four columns whatever packaged is.
                RequiredForVerification.ReadOnly = readOnly;
                RequiredToPackage.ReadOnly = readOnly;
                DocStatus.ReadOnly = readOnly;
                DocReceivedDate.ReadOnly = readOnly;
            }
        }

        /// <summary>
        /// Set some controls to display/not display if student is packaged
        /// </summary>
        private void SetDemoPackagingData()
        {
            if ((documentTrackingData != null) && documentTrackingData.Tables["PackagingData"].Rows.Count > 0)
            {
                // An empty mail date shows as blank. Otherwise it is shown in short date form.
                textBoxLastMailDate.Text = DBNull.Value.Equals(documentTrackingData.Tables["PackagingData"].Rows[0]["LASTMAILDATE"])
                                               ? string.Empty
                                               : ((DateTime) documentTrackingData.Tables["PackagingData"].Rows[0]["LASTMAILDATE"]).ToString("d");
                // A missing letter count shows as blank.
                textBoxLetterCount.Text = DBNull.Value.Equals(documentTrackingData.Tables["PackagingData"].Rows[0]["LETTERCT"])
                                              ? string.Empty
                                              : documentTrackingData.Tables["PackagingData"].Rows[0]["LETTERCT"].ToString();
                // Missing email addresses show as blank.
                textBoxEmail.Text = DBNull.Value.Equals(documentTrackingData.Tables["PackagingData"].Rows[0]["EMAIL"])
                                        ? string.Empty
                                        : documentTrackingData.Tables["PackagingData"].Rows[0]["EMAIL"].ToString();
                textBoxEmail2.Text = DBNull.Value.Equals(documentTrackingData.Tables["PackagingData"].Rows[0]["EMAIL2"])
                                         ? string.Empty
                                         : documentTrackingData.Tables["PackagingData"].Rows[0]["EMAIL2"].ToString();

                // PKGSTAT is tested for DBNull first. Any status that is a substring of "HMP",
                // including an empty one, shows the banner and sets packaged.
                if (!DBNull.Value.Equals(documentTrackingData.Tables["PackagingData"].Rows[0]["PKGSTAT"]) &&
                    "HMP".Contains(documentTrackingData.Tables["PackagingData"].Rows[0]["PKGSTAT"].ToString()))
                {
                    textBoxPackagedOrBlank.Visible = true;

                    // Display a banner if the student has been packaged
                    textBoxPackagedOrBlank.Text = ApplicationObjects.DataDictionary.GetText(textBoxPackagedOrBlank.Tag as string);

                    // set the document status tracker to packaged mode...doesn't need to re-assign datasource, spec. by the load packaged data...
                    packaged = true;
                }
                else
                {
                    // A student whose status is not packaged hides the banner and clears the flag.
                    textBoxPackagedOrBlank.Visible = false;
                    packaged = false;
                }
            }
            else
            {
                // Without a data row the banner is hidden and packaged keeps its value.
                textBoxPackagedOrBlank.Visible = false;
            }

            // Makes the controls NOT readonly, and sets packaged controls as readonly...
            MakeControlsReadOnly(false, packaged);

            // for demographic requirements..
            textBoxLastMailDate.Focus();
        }

        /// <summary>
        /// Paints the row header
        /// </summary>
        /// <param name="sender">The datagridview object</param>
        /// <param name="e">DataGridViewRowPostPaintEventArgs parameters</param>
        private void DocumentEntry_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            var grid = sender as DataGridView;
            // Row numbers are one-based, and the placeholder row gets a number too. Row index 0
            // shows "1".
            var rowNumber = (e.RowIndex + 1).ToString();
            // The format centres the text both ways.
            var format = new StringFormat {Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center};
            // The number is centred in the row header, which is as wide as RowHeadersWidth.
            var rect = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, grid.RowHeadersWidth, e.RowBounds.Height);

            e.Graphics.DrawString(rowNumber, Font, SystemBrushes.ControlText, rect, format);
        }

        #region DataGridView Events

        /// <summary>
        /// Filters the DOCCODE dropdown to prevent the user from selecting a doc code that is already being tracked
        /// </summary>
        /// <param name="sender">The Datagridview object</param>
        /// <param name="e">DataGridViewEditingControlShowingEventArgs parameters</param>
        private void DataGridViewDocuments_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // if this is the DataGridViewGComboBoxControl, then let's make sure we don't allow to select the same DocCode twice...
            if (dataGridViewDocuments.CurrentCell.ColumnIndex == 0)
            {
                // get the DataView for this cell, and set the filter up
                var view = (dataGridViewDocuments.CurrentCell as DataGridViewGComboBoxCell).DataSource as DataView;

                if ((dataGridViewDocuments.CurrentCell.Value != null) && !DBNull.Value.Equals(dataGridViewDocuments.CurrentCell.Value))
                {
                    // The list shows unused codes and the blank code. It also shows the cell's own
                    // code, which has UsageCount 1 and would otherwise vanish from its own
                    // dropdown.
                    view.RowFilter = string.Format("UsageCount = 0 or [code] = ' ' or [Code] = '{0}' ", dataGridViewDocuments.CurrentCell.Value);
                }
                else
                {
                    // A cell with no code sees only the unused codes and the blank one.
                    view.RowFilter = "UsageCount = 0 or [code] = ' '";
                }
            }
        }

        /// <summary>
        /// Fills in Required Verification, and Required Package values against the doc code db after
        /// choosing one from the available ones.
        /// </summary>
        /// <param name="sender">The Datagridview object</param>
        /// <param name="e">CellEventArgs parameters</param>
        private void DataGridViewDocuments_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // The column indexes follow the designer order: 0 DOCCODE, 2 RequiredToPackage, 3
            // DocStatus, 4 DocReceivedDate.
            if ((e.ColumnIndex == 0) && (e.RowIndex > -1))
            {
                // Column 0 holds the combo cells, so the cast matches the designer's column.
                var comboBoxCell = dataGridViewDocuments.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewGComboBoxCell;

                // Changing the comboBox's value, we need to update the filter of all comboBox's...
                var view = comboBoxCell.DataSource as DataView;

                if (view != null)
                {
                    // This updates the cell's filter after its code changes, so the current code
                    // stays listed.
                    view.RowFilter = string.Format("UsageCount = 0 or [code] = ' ' or [Code] = '{0}'", dataGridViewDocuments.CurrentCell.Value);
                }

                // Also update Required Verifications and Required Package columns to match the value in the document setup db...
                var selectedDocCode =
                    documentTrackingData.Tables["Tbl_A_Document"].Rows.Find(dataGridViewDocuments.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString());

                if (selectedDocCode != null)
                {
                    // This guards the packaged case: the code is reset and the cell is reopened
                    // for another pick.
                    if (packaged && selectedDocCode.Field<bool>("REQPACKAGE"))
                    {
                        // Should never occur, because only documents that can be used for packaging should be listed, however...
                        ApplicationObjects.DataDictionary.MessageBox("*.M.DocCodeRequiredForPackaging", new object[] {dataGridViewDocuments.CurrentCell.Value.ToString()},
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // An empty value removes the rejected code before the cell is reopened.
                        comboBoxCell.Value = string.Empty;
                        // The current cell moves back to the doc code column before editing.
                        dataGridViewDocuments.CurrentCell = dataGridViewDocuments.Rows[e.RowIndex].Cells[0];
                        // Reopening the cell lets the user pick another code straight away.
                        dataGridViewDocuments.BeginEdit(true);
                    }
                    else
                    {
                        // The flags copy the document setup, so a code picked later overwrites
                        // earlier changes to them.
                        dataGridViewDocuments.Rows[e.RowIndex].Cells["RequiredToPackage"].Value = selectedDocCode.Field<bool>("REQPACKAGE");
                        dataGridViewDocuments.Rows[e.RowIndex].Cells["RequiredForVerification"].Value = selectedDocCode.Field<bool>("REQVERIFY");
                        // The add date is set when the code is picked.
                        dataGridViewDocuments.Rows[e.RowIndex].Cells["DocAddDate"].Value = Genlib.Now;
                        // DocAddDate is read-only in the grid, so it is set only here, when a code
                        // is picked.
                        dataGridViewDocuments.Rows[e.RowIndex].Cells["DOCSTATUS"].Value = "N"; // Not Verified is the default status...
                    }
                }

                // enable the cells once they have the DocCode completed
                dataGridViewDocuments.Rows[e.RowIndex].Cells["RequiredToPackage"].ReadOnly = false;
                dataGridViewDocuments.Rows[e.RowIndex].Cells["RequiredForVerification"].ReadOnly = false;
                dataGridViewDocuments.Rows[e.RowIndex].Cells["DocReceivedDate"].ReadOnly = false;
                dataGridViewDocuments.Rows[e.RowIndex].Cells["DOCSTATUS"].ReadOnly = false;
            }
            else if ((e.ColumnIndex == 3) && (e.RowIndex > -1))
            {
                // User set N, I or W, clear out the RECDATE field; R or D fills in today if it is empty...
                if ("NIW".Contains(dataGridViewDocuments.CurrentCell.Value.ToString()))
                {
                    dataGridViewDocuments.Rows[e.RowIndex].Cells[4].Value = DBNull.Value;
                }
                else if ("RD".Contains(dataGridViewDocuments.CurrentCell.Value.ToString()))
                {
                    // A received date that is already set is kept. Only an empty one gets today's
                    // date.
                    if (dataGridViewDocuments.Rows[e.RowIndex].Cells[4].Value.Equals(DBNull.Value) || dataGridViewDocuments.Rows[e.RowIndex].Cells[4].Value.Equals(null))
                    {
                        dataGridViewDocuments.Rows[e.RowIndex].Cells[4].Value = Genlib.Now.ToShortDateString();
                    }
                }
            }
            else if ((e.ColumnIndex == 4) && (e.RowIndex > -1))
            {
                // If the received date was cleared and status is R or D, set to 'Not Verified'; if a date was set and status is N, I or W, set to R
                if (dataGridViewDocuments.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.Equals(DBNull.Value))
                {
                    // A blank status is contained in "RD", so clearing the date sets it to N.
                    if ("RD".Contains(dataGridViewDocuments.Rows[e.RowIndex].Cells[3].Value.ToString()))
                    {
                        // Clearing the date moves a received or done status back to N.
                        dataGridViewDocuments.Rows[e.RowIndex].Cells[3].Value = "N";
                    }
                }
                else
                {
                    if ("NIW".Contains(dataGridViewDocuments.Rows[e.RowIndex].Cells[3].Value.ToString()))
                    {
                        // Entering a date marks a pending status as R.
                        dataGridViewDocuments.Rows[e.RowIndex].Cells[3].Value = "R";
                    }
                }
            }
        }

        /// <summary>
        /// Prevents the user from unpackaging the packaged doc code entry.
        /// </summary>
        /// <param name="sender">The Datagridview object</param>
        /// <param name="e">DataGridViewCellCancelEventArgs parameters</param>
        private void DataGridViewDocuments_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Only the doc code column needs a list.
            if (dataGridViewDocuments.CurrentCell.ColumnIndex == 0)
            {
                // A cell that already has a view keeps it, together with its filter.
                if ((dataGridViewDocuments.CurrentCell as DataGridViewGComboBoxCell).DataSource == null)
                {
                    var cell = dataGridViewDocuments.CurrentCell as DataGridViewGComboBoxCell;
                    // The view is created lazily, sorted by Code, with no filter until the
                    // dropdown opens.
                    cell.DataSource = new DataView(documentTrackingData.Tables["Tbl_A_Document"], string.Empty, "Code", DataViewRowState.CurrentRows);
                    cell.ValueMember = "Code";
                    cell.DisplayMember = "Code";
                    // The title is shown as the tooltip for each code.
                    cell.ToolTipMember = "Title";
                }
            }

            // Don't allow them to unpackage a packaged student!!!
            else if (packaged && (dataGridViewDocuments.CurrentCell.ColumnIndex == 2) && dataGridViewDocuments.CurrentCell.Value.Equals(true))
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.StudentAlreadyPackaged(2)", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // The cell is reset in place before the edit begins.
                dataGridViewDocuments.CurrentCell.Value = false;
            }
        }

        /// <summary>
        /// Ensures that the DataGridViewComboBoxColumn has a datasource
        /// </summary>
        /// <param name="sender">The Datagridview object</param>
        /// <param name="e">DataGridViewBindingCompleteEventArgs parameters</param>
        private void DataGridViewDocuments_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Make sure the combobox's have data source
            if (e.ListChangedType == ListChangedType.Reset)
            {
                // After a rebind every row gets a view, so the dropdown shows values before any
                // cell is edited.
                foreach (DataGridViewRow row in dataGridViewDocuments.Rows)
                {
                    var cell = row.Cells[0] as DataGridViewGComboBoxCell;

                    // Cells that already have a view keep it and its filter.
                    if (cell.DataSource == null)
                    {
                        // The same lazily built view as in CellBeginEdit.
                        cell.DataSource = new DataView(documentTrackingData.Tables["Tbl_A_Document"], string.Empty, "Code", DataViewRowState.CurrentRows);
                        cell.ValueMember = "Code";
                        // The code is both the stored value and the displayed text, and the title
                        // appears as the tooltip.
                        cell.DisplayMember = "Code";
                        cell.ToolTipMember = "Title";
                    }
                }
            }
        }

        /// <summary>
        /// Used to ensure that we have run out of available doc codes to select. If we have
        /// we disable allowing the DataGridView to allow adding new rows.
        /// </summary>
        /// <param name="sender">The Datagridview object</param>
        /// <param name="e">DataGridViewRowsAddedEventArgs parameters</param>
        private void DataGridViewDocuments_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Once the grid has more rows than there are document codes, adding stops. The change
            // is deferred with BeginInvoke so it happens after the RowsAdded event returns.
            if (dataGridViewDocuments.Rows.Count > documentTrackingData.Tables["Tbl_A_Document"].Rows.Count)
            {
                // The flag is checked first so the change is queued only once.
                if (dataGridViewDocuments.AllowUserToAddRows)
                {
                    BeginInvoke(new Action(() =>
                    {
                        // AllowUserToAddRows is changed outside the event that added the row.
                        dataGridViewDocuments.AllowUserToAddRows = false;
                    }));
                }
            }

            // Fire after the new row has been added, marking all but the first cell as readonly...
            if (dataGridViewDocuments.NewRowIndex > -1)
            {
                // Every cell but DOCCODE starts locked until a code is chosen.
                foreach (DataGridViewColumn c in dataGridViewDocuments.Columns)
                {
                    // Locking every column covers any column the grid has.
                    dataGridViewDocuments.Rows[dataGridViewDocuments.NewRowIndex].Cells[c.Index].ReadOnly = true;
                }

                // Only DOCCODE is editable on a new row, so a code must be chosen first.
                dataGridViewDocuments.Rows[dataGridViewDocuments.NewRowIndex].Cells[0].ReadOnly = false;
            }
        }

        /// <summary>
        /// Used to ensure that we can allow new rows to be added if the number of rows in the datagridview is less than then number of doc codes we have
        /// </summary>
        /// <param name="sender">The Datagridview object</param>
        /// <param name="e">DataGridViewRowsRemovedEventArgs parameters</param>
        private void DataGridViewDocuments_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // BeginInvoke needs a window handle, so nothing is queued before the handle exists.
            if (!dataGridViewDocuments.AllowUserToAddRows && IsHandleCreated)
            {
                // The count includes the blank document.
                if (dataGridViewDocuments.Rows.Count < documentTrackingData.Tables["Tbl_A_Document"].Rows.Count)
                {
                    BeginInvoke(new Action(() =>
                    {
                        //an empty document is offered in place of the grid's new row (see OfferNewRow)
                        this.OfferNewRow();
                    }));
                }
            }
        }

        /// <summary>
        /// Suppresses the grid's default data error dialog
        /// </summary>
        /// <param name="sender">The Datagridview object</param>
        /// <param name="e">DataGridViewDataErrorEventArgs parameters</param>
        private void DataGridViewDocuments_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Setting Cancel suppresses the grid's default error dialog, so bad cell values are
            // not reported to the user.
            e.Cancel = true;
        }

        #endregion

        #region New document row

        /// <summary>
        /// The document code of the empty document the grid offers (the blank code of the document list)
        /// </summary>
        private const string NoDocument = " ";

        /// <summary>
        /// Gives the grid an empty document at its end to pick the next document code in, in place of the grid's own
        /// new row: Mono's grid adds its new row to the table twice, which a document without a code can't be
        /// </summary>
        private void OfferNewRow()
        {
            // Both tables must already be loaded before a placeholder can be offered.
            DataTable documents = documentTrackingData.Tables["Tbl_A_Document"];
            DataTable tracking = documentTrackingData.Tables["Tbl_A_DocTracking"];
            // The grid's own new row is turned off for good here, so the placeholder is the only
            // way to add a document.
            dataGridViewDocuments.AllowUserToAddRows = false;
            // The blank document must exist before a tracking row uses it, because the
            // SetupToStudent relation requires every DOCCODE to be a CODE in the document list.
            if (documents.Rows.Find(NoDocument) == null)
            {
                // The blank document uses the list's own columns.
                DataRow blank = documents.NewRow();
                // The blank code matches the blank entry that the dropdown filters always keep.
                blank["CODE"] = NoDocument;
                // An empty title leaves the blank code without a tooltip.
                blank["Title"] = string.Empty;
                // The blank document is never required for packaging or verification.
                blank["REQPACKAGE"] = false;
                // The verification flag is false for the blank entry.
                blank["REQVERIFY"] = false;
                // The blank document is added to the list so a tracking row with the blank code
                // satisfies the relation.
                documents.Rows.Add(blank);
                // The blank document is accepted so the list itself shows no pending change.
                blank.AcceptChanges();
            }

            // The Find on (DOCCODE, SSNORIG) keeps at most one placeholder, and studentSSN must
            // already be set. The documents count includes the blank entry, hence the minus one.
            // With 5 real codes and the blank there are 6 rows, so a placeholder is offered only
            // while fewer than 5 tracking rows exist.
            if (!dataGridViewDocuments.ReadOnly && tracking.Rows.Find(new object[] { NoDocument, studentSSN }) == null
                && tracking.Rows.Count < documents.Rows.Count - 1)
            {
                // The new row takes its SSN and audit defaults from the column settings made at
                // load.
                DataRow row = tracking.NewRow();
                // The blank code ties the placeholder to the blank document.
                row["DOCCODE"] = NoDocument;
                // The flags start false so readiness checks ignore the placeholder.
                row["DOCVERREQ"] = false;
                // The packaging flag is false for the placeholder.
                row["DOCPKGREQ"] = false;
                // The new placeholder is appended after the student's documents.
                tracking.Rows.Add(row);
                // The placeholder is accepted so HasChanges does not count it and the adapter
                // never writes a row with a blank code. TakeNewRows later recognises it by its
                // original DOCCODE.
                row.AcceptChanges();
            }
        }

        /// <summary>
        /// Makes the documents picked in the empty documents new rows of the table and drops the empty documents left
        /// </summary>
        private void TakeNewRows()
        {
            this.EndRowEdits();
            // The table may be missing when nothing was loaded yet.
            DataTable tracking = documentTrackingData?.Tables["Tbl_A_DocTracking"];
            // Added rows are left out of the selection because they have no Original version, and
            // reading DOCCODE's original value on them would throw. A null data set yields no
            // rows.
            foreach (DataRow row in tracking?.Select(string.Empty, string.Empty, DataViewRowState.Unchanged | DataViewRowState.ModifiedCurrent | DataViewRowState.Deleted) ?? new DataRow[0])
            {
                // A row whose original code is the blank placeholder came from OfferNewRow. Rows
                // whose original code is a real document are left for the adapter as they are.
                if (!NoDocument.Equals(row["DOCCODE", DataRowVersion.Original]))
                {
                    continue;
                }

                // The placeholder was accepted as Unchanged, so a code picked in it leaves the row
                // Modified. SetAdded only works on an Unchanged row, so the row is accepted first
                // and then marked Added. The adapter then inserts it rather than updating a row
                // that was never stored.
                if (row.RowState == DataRowState.Modified && !string.IsNullOrWhiteSpace(row["DOCCODE"] as string))
                {
                    // Accepting leaves the row Unchanged, which SetAdded requires.
                    row.AcceptChanges();
                    // Marked Added, the row is inserted on the next update.
                    row.SetAdded();
                }
                else
                {
                    // An untouched or blanked placeholder is dropped. On a Deleted row
                    // AcceptChanges already detaches it, so only a row that is still attached is
                    // removed.
                    row.AcceptChanges();
                    // Only an attached row can be removed.
                    if (row.RowState != DataRowState.Detached)
                    {
                        // Only rows still attached are removed, since a deleted row is already
                        // detached by AcceptChanges.
                        tracking.Rows.Remove(row);
                    }
                }
            }
        }

        /// <summary>
        /// Ends the edits of the rows that the grid began: Mono's ContainerControl.Validate, which ends them when the
        /// focus leaves the grid, is not implemented
        /// </summary>
        private void EndRowEdits()
        {
            // The views are collected first so EndEdit does not run while the grid's rows are
            // being enumerated.
            List<DataRowView> editing = new List<DataRowView>();
            // Every grid row is checked, including the placeholder.
            foreach (DataGridViewRow row in dataGridViewDocuments.Rows)
            {
                if (row.DataBoundItem is DataRowView view && view.IsEdit)
                {
                    // Only views still in edit are collected.
                    editing.Add(view);
                }
            }

            // Each view that was still in edit commits its values to the table.
            editing.ForEach(view => view.EndEdit());
        }

        /// <summary>
        /// Offers the next empty document once a code is picked in the empty one
        /// </summary>
        private void DataGridViewDocuments_NewRowChanged(object sender, DataGridViewCellEventArgs e)
        {
            // The handle check is needed for BeginInvoke. Deferring lets the grid finish
            // committing the picked code before the next placeholder is added.
            if (e.ColumnIndex == 0 && e.RowIndex > -1 && documentTrackingData != null && IsHandleCreated)
            {
                // Queued after the current event, so the grid sees the finished row before the
                // next placeholder.
                BeginInvoke(new Action(this.OfferNewRow));
            }
        }

        #endregion

        #region Control Events

        /// <summary>
        /// Just here for the help system, boo.
        /// </summary>
        /// <param name="sender">The DocumentsUI object</param>
        /// <param name="hlpevent">HelpEventArgs parameters</param>
        private void DocumentsUI_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // This routes the control's help request to the same topic as DisplayHelp.
            DisplayHelp();
        }

        /// <summary>
        /// Just here for the help system, boo.
        /// </summary>
        /// <param name="sender">The textBoxEmail2 object</param>
        /// <param name="hlpevent">HelpEventArgs parameters</param>
        private void TextBoxEmail2_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // This is the help topic for the second email box.
            Genlib.ShowHelp(this, "B", 4478);
        }

        /// <summary>
        /// Just here for the help system, boo.
        /// </summary>
        /// <param name="sender">The textBoxEmail object</param>
        /// <param name="hlpevent">HelpEventArgs parameters</param>
        private void TextBoxEmail_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // This is the help topic for the first email box.
            Genlib.ShowHelp(this, "B", 4477);
        }

        #endregion
    }
}
