using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Global
{
    /// <summary>
    /// School setup: the assumed federal school code (tbl_E_ParmGeneral.ASSUMEDVENDOR) the letters and
    /// imports take when a record names none; the codes of tbl_A_Institution are offered.
    /// </summary>
    public class SchoolSetup : IVisualComponent, IDisposable
    {
        private UserControl userInterface;
        private ComboBox comboVendor;
        private string savedVendor;
        private bool disposedValue;

        public string Name
        {
            get { return ApplicationObjects.DataDictionary.GetText("B.L.SchoolSetup"); }
        }

        public Image Icon
        {
            get { return null; }
        }

        public UserControl GetInterface()
        {
            // The interface is built once. Later calls return the same control and do not reload
            // from the database.
            if (this.userInterface == null)
            {
                this.userInterface = new UserControl { Name = "SchoolSetupUI", Size = new Size(480, 120) };
                TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
                layout.ColumnStyles.Add(new ColumnStyle());
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                // DropDown allows a code that is not in tbl_A_Institution to be typed, up to 8
                // characters.
                this.comboVendor = new ComboBox { Name = "comboVendor", DropDownStyle = ComboBoxStyle.DropDown, Width = 320, MaxLength = 8, Anchor = AnchorStyles.Left };
                layout.Controls.Add(new Label { AutoSize = true, Anchor = AnchorStyles.Left, Tag = "A.F.ASSUMEDVENDOR[:]" }, 0, 0);
                layout.Controls.Add(this.comboVendor, 1, 0);
                this.userInterface.Controls.Add(layout);
                this.userInterface.HelpRequested += (s, e) => this.DisplayHelp();
                ApplicationObjects.DataDictionary.InitAllFields(layout, false, false);
                this.LoadSetup();
            }

            return this.userInterface;
        }

        public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
        {
            bool allowchange = true;
            // A null combo means the interface was never built, so nothing can be pending. Null
            // and empty saved values compare as equal.
            if (state == VisualComponentEnum.ActivationState.Inactive && this.comboVendor != null && this.VendorEntered() != (this.savedVendor ?? string.Empty))
            {
                // Yes leaves the page only if the save succeeds. No restores the saved code.
                // Cancel, or closing the box, keeps the page active.
                switch (ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_UPDATES_PENDING", MessageBoxButtons.YesNoCancel))
                {
                    case DialogResult.Yes:
                        allowchange = this.Run();
                        break;

                    case DialogResult.No:
                        this.comboVendor.Text = this.savedVendor ?? string.Empty;
                        break;

                    default:
                        allowchange = false;
                        break;
                }
            }

            return allowchange;
        }

        /// <summary>
        /// Saves the assumed school code
        /// </summary>
        /// <returns>True if it was saved</returns>
        public bool Run()
        {
            if (this.comboVendor == null)
            {
                return false;
            }

            string vendor = this.VendorEntered();
            // An empty code is refused, so the setting cannot be cleared from this page.
            if (vendor.Length == 0)
            {
                ApplicationObjects.DataDictionary.MessageBox("B.M.FieldRequired", new object[] { ApplicationObjects.DataDictionary.GetText("A.F.ASSUMEDVENDOR") }, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.comboVendor.Focus();
                return false;
            }

            bool saved = false;
            try
            {
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        // There is no WHERE clause, so every row of tbl_E_ParmGeneral is set. When
                        // no row exists, one is inserted. The INSERT reuses the single parameter
                        // already added, which fits its one placeholder.
                        cmd.CommandText = "UPDATE tbl_E_ParmGeneral SET ASSUMEDVENDOR = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("ASSUMEDVENDOR", vendor));
                        if (cmd.ExecuteNonQuery() == 0)
                        {
                            cmd.CommandText = "INSERT INTO tbl_E_ParmGeneral (ASSUMEDVENDOR) VALUES (?)";
                            cmd.ExecuteNonQuery();
                        }

                        saved = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Database);
                ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_SAVED", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // savedVendor changes only after a successful write. After a failure the entered code
            // still differs from it, and leaving the page prompts again.
            if (saved)
            {
                this.savedVendor = vendor;
                GlobalModule.Instance.ParentApplication?.SetStatusMessage(ApplicationObjects.DataDictionary.GetText("*.M.RECORD_SAVED(2)"), 5);
            }

            return saved;
        }

        public void DisplayHelp()
        {
            Genlib.ShowHelp(this.GetInterface(), "B");
        }

        public void Dispose()
        {
            if (!this.disposedValue)
            {
                this.userInterface?.Dispose();
                this.userInterface = null;
                this.disposedValue = true;
            }
        }

        /// <summary>
        /// The code entered: the code of a listed school, or the text typed
        /// </summary>
        private string VendorEntered()
        {
            // SelectedValue is preferred so that picking a "VENDOR - INSTNAME" entry yields only
            // the code. Typed text is trimmed, so whitespace alone counts as empty.
            return this.comboVendor.SelectedValue as string ?? this.comboVendor.Text.Trim();
        }

        private void LoadSetup()
        {
            DataTable schools = new DataTable("tbl_A_Institution");
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT VENDOR, VENDOR & ' - ' & INSTNAME AS Display FROM tbl_A_Institution ORDER BY VENDOR";
                    schools.Load(cmd.ExecuteReader());

                    cmd.CommandText = "SELECT ASSUMEDVENDOR FROM tbl_E_ParmGeneral";
                    object vendor = cmd.ExecuteScalar();
                    // A missing row gives null and an empty column gives DBNull; both load as an
                    // empty string.
                    this.savedVendor = vendor == null || DBNull.Value.Equals(vendor) ? string.Empty : vendor.ToString();
                }
            }

            this.comboVendor.DisplayMember = "Display";
            this.comboVendor.ValueMember = "VENDOR";
            this.comboVendor.DataSource = schools;
            // Binding the DataSource selects the first row, so the selection is cleared first. The
            // saved code is then selected; if no listed school has it, it is shown as typed text
            // instead.
            this.comboVendor.SelectedIndex = -1;
            this.comboVendor.SelectedValue = this.savedVendor;
            if (this.comboVendor.SelectedIndex < 0)
            {
                this.comboVendor.Text = this.savedVendor;
            }
        }
    }
}
