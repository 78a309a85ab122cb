/*
 * Edits saved field layouts for the system code given to the constructor. Each layout has a format
 * code, a description and an ordered set of query fields. The constructor adds display columns to
 * the layout-fields table and builds blankULF, a template with one unselected row per query field,
 * each tagged with a record-type letter. FillGrid copies that template for the current layout and
 * marks the fields stored for it. ResequenceData and the select buttons keep a sequence number per
 * record type. gdbControl1 drives navigation, add, save, delete and retrieve through events:
 * `moving` stops change tracking while data is rebound, and editing is enabled only after a record
 * lock is taken, while SaveChanges writes the layout row and then its field rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
  /// <summary>
  /// A visual interface for the FileFormats component
  /// </summary>
  public class FileFormats : UserControl, IVisualComponent
  {
    /// <summary>
    /// Upper limit on selected fields, checked in ValidateFields against checkedItems - 1.
    /// </summary>
    private readonly int maxFormatFields = 255;
    private IContainer components;
    private Button buttonSelect;
    private TableLayoutPanel tableLayoutPanel1;
    private Label label1;
    private GEditBox gEditBoxFormatCode;
    private Label label2;
    private GEditBox gEditBoxFormatDescription;
    private Button buttonSelectAll;
    private Button buttonDeselectAll;
    private Button buttonResequence;
    private GDBControl gdbControl1;
    private DataGridView dataGridView1;
    private TableLayoutPanel tableLayoutPanel2;
    /// <summary>
    /// Set while records are bound or navigated. ChangeMade ignores edits while it is true, and
    /// CellContentClick ignores checkbox clicks, so rebinding never marks the record as changed.
    /// </summary>
    private bool moving;
    /// <summary>
    /// Key of the lock currently held: the format code followed by the system code, for example
    /// "F1" and "P" give "F1P". It is empty when no lock is held. LockFileFormat compares against
    /// it so the same layout is not locked twice.
    /// </summary>
    private string recordLocked = string.Empty;
    /// <summary>
    /// Written by the Saving handler as the inverse of ValidateFields. CheckForChanges reads it
    /// after PerformClickSave to learn whether the save was refused.
    /// </summary>
    private bool saveCancelled;
    /// <summary>
    /// Dataset passed to the constructor, holding tbl_A_UserLayout, tbl_A_UserLayoutFields and
    /// tbl_A_QueryFields.
    /// </summary>
    private DataSet data;
    /// <summary>
    /// Chooses the component name and how record types are assigned. It is also written into the
    /// SYSTEM column of new layouts and appended to the lock key.
    /// </summary>
    private string system = string.Empty;
    /// <summary>
    /// Number of selected fields plus one, so 1 means none are selected and three checked fields
    /// give 4. FillGrid and Deselect All reset it to 1, and ValidateFields subtracts the one back
    /// out.
    /// </summary>
    private int checkedItems;
    /// <summary>
    /// Template of unselected field rows, one per query field, built once in the constructor and
    /// copied whenever a layout's field list is built.
    /// </summary>
    private DataTable blankULF;
    /// <summary>
    /// Field tables keyed by layout ID, filled by SaveChanges. FillGrid reuses a cached table
    /// instead of rebuilding it from the template and stored rows.
    /// </summary>
    private Dictionary<int, DataTable> userLayoutFields = new Dictionary<int, DataTable>();
    /// <summary>
    /// Grid order by record type, then description. ResequenceData compares the view's current sort
    /// with this exact string to choose between editing DataTable rows and editing grid cells.
    /// </summary>
    private string defaultSort = "RecordType, Field Description";
    /// <summary>
    /// NullEmptyCheck is 0 for selected rows and 1 for unselected ones. Sorting it ascending lists
    /// the selected fields first, grouped by record type in sequence order, with the unselected
    /// fields after them.
    /// </summary>
    private string resequenceSort = "NullEmptyCheck asc, RecordType asc, Sequence asc, Field Description asc";

    /// <summary>
    /// Constructor
    /// </summary>
    public FileFormats(string system, DataSet queryData)
    {
        // The designer controls must exist before InitAllFields is given this control.
        InitializeComponent();
        ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
        this.system = system;

        // The system code picks the dictionary text key used as the component name, which
        // IVisualComponent.Name returns. Any code not listed gives "Unknown".
        switch (this.system)
        {
            case "A":
                this.Name = ApplicationObjects.DataDictionary.GetText("*.L.BROWSEAPPEXPRESSMENU");
                break;
            case "B":
                this.Name = ApplicationObjects.DataDictionary.GetText("*.L.BROWSEGLOBALMENU");
                break;
            case "P":
                this.Name = ApplicationObjects.DataDictionary.GetText("*.L.BROWSEPACKAGINGMENU");
                break;
            case "L":
                this.Name = ApplicationObjects.DataDictionary.GetText("*.L.BROWSEPELLMENU");
                break;
            case "H":
                this.Name = ApplicationObjects.DataDictionary.GetText("*.L.BROWSETEACHMENU");
                break;
            case "D":
                this.Name = ApplicationObjects.DataDictionary.GetText("*.L.BROWSEDIRECTLOANMENU");
                break;
            default:
                this.Name = "Unknown";
                break;
        }

        // Add, save and delete use gdbControl1's default handling. Retrieve does not; it is served
        // by GDBControl1_Retrieve through a browse dialog.
        gdbControl1.ButtonUseDefaultAdd = true;
        gdbControl1.ButtonUseDefaultSave = true;
        gdbControl1.ButtonUseDefaultRetrieve = false;
        gdbControl1.ButtonUseDefaultDelete = true;

        // Editing stays disabled until FileFormats_Load either starts a new record or obtains the
        // record lock.
        EnableControls(false);
        // Table preparation and data binding only happen when a dataset is supplied.
        if (queryData != null)
        {
            // moving stays true until FileFormats_Load ends, so the RowChanged and cell events
            // raised during binding do not mark the record as changed.
            moving = true;                  // perform data bind operations
            dataGridView1.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.EnableResizing;
            data = queryData;
            // CODE accepts null so a layout row added through gdbControl1 can exist before a code
            // is typed.
            data.Tables["tbl_A_UserLayout"].Columns["ID"].SetInsertUpdateValue(true, true);
            data.Tables["tbl_A_UserLayout"].Columns["CODE"].AllowDBNull = true;
            // Adds columns that are not stored: the Select checkbox, the description, the field
            // name, the table/system label and the NullEmptyCheck sort key. Select is moved to
            // ordinal 0 because the grid handlers read the checkbox as cell index 0.
            data.Tables["tbl_A_UserLayoutFields"].Columns.Add("Select", typeof(bool));
            data.Tables["tbl_A_UserLayoutFields"].Columns.Add("Field Description");
            data.Tables["tbl_A_UserLayoutFields"].Columns.Add("Field Name");
            data.Tables["tbl_A_UserLayoutFields"].Columns.Add("Table/System");
            data.Tables["tbl_A_UserLayoutFields"].Columns.Add("NullEmptyCheck", typeof(int));
            data.Tables["tbl_A_UserLayoutFields"].Columns["Select"].DefaultValue = false;
            data.Tables["tbl_A_UserLayoutFields"].Columns["Select"].SetOrdinal(0);
            data.Tables["tbl_A_UserLayoutFields"].Columns["Field Description"].SetOrdinal(1);
            data.Tables["tbl_A_UserLayoutFields"].Columns["Table/System"].SetOrdinal(2);
            data.Tables["tbl_A_UserLayoutFields"].Columns["Sequence"].SetOrdinal(3);
            // Unselected rows keep a null Sequence and template rows keep a null ID. Constraints
            // are cleared before the Clone below, so blankULF and its copies carry none and many
            // rows may share one ID or a null ID.
            data.Tables["tbl_A_UserLayoutFields"].Columns["ID"].AllowDBNull = true;
            data.Tables["tbl_A_UserLayoutFields"].Columns["Sequence"].AllowDBNull = true;
            data.Tables["tbl_A_UserLayoutFields"].Constraints.Clear();
            data.Tables["tbl_A_UserLayoutFields"].DefaultView.Sort = defaultSort;

            // Each query field becomes one template row. Its description is looked up under the
            // key ModuleOfField.F.ID, with the caption type added in parentheses when present:
            // module "X", ID "Y" and caption type 2 give "X.F.Y(2)".
            blankULF = data.Tables["tbl_A_UserLayoutFields"].Clone();
            blankULF.DefaultView.Sort = "Field Name";
            foreach (DataRow queryRow in data.Tables["tbl_A_QueryFields"].Rows)
            {
                DataRow nextRow = blankULF.NewRow();
                if (queryRow["captiontype"] != System.DBNull.Value)
                {
                    nextRow["Field Description"] = ApplicationObjects.DataDictionary.GetText(string.Format("{0}.F.{1}({2})", queryRow["ModuleOfField"], queryRow["ID"], queryRow["captiontype"]));
                }
                else
                {
                    nextRow["Field Description"] = ApplicationObjects.DataDictionary.GetText(string.Format("{0}.F.{1}", queryRow["ModuleOfField"], queryRow["ID"]));
                }

                // Template rows have no layout ID and no sequence. NullEmptyCheck 1 marks them as
                // unselected, which places them last under resequenceSort.
                nextRow["Field Name"] = queryRow["ID"];
                nextRow["Sequence"] = System.DBNull.Value;
                nextRow["ID"] = System.DBNull.Value;
                nextRow["FIELDID"] = queryRow["QryFieldId"];
                nextRow["NullEmptyCheck"] = 1;

                // RecordType and Table/System always get the same letter. Systems "A" and "B" use
                // one fixed letter for every field. "P", "L", "H" and "D" test the upper-cased
                // table name of the field with Contains, in order. Any other system copies the
                // query row's Module value.
                string systemTableName = string.Empty;
                switch (this.system)
                {
                    case "A":
                        nextRow["RecordType"] = nextRow["Table/System"] = "E";
                        break;
                    case "B":
                        nextRow["RecordType"] = nextRow["Table/System"] = "B";
                        break;
                    case "P":
                        // TBL_P_STUDENTBUDGET and TBL_P_STUDENTFUND are tested before
                        // TBL_P_STUDENT, because both contain that shorter name and would
                        // otherwise match it. Under "P" a table that matches none of these names
                        // leaves both columns unset.
                        systemTableName = ApplicationObjects.DataDictionary.GetTableName(string.Format("{0}.F.{1}", queryRow["ModuleOfField"], queryRow["ID"])).ToUpper();
                        if (systemTableName.Contains("TBL_A_DEMOGRAPHIC"))
                        {
                            nextRow["RecordType"] = nextRow["Table/System"] = "A";
                        }
                        else
                        {
                            if (systemTableName.Contains("TBL_A_USERDATABASE"))
                            {
                                nextRow["RecordType"] = nextRow["Table/System"] = "B";
                            }
                            else
                            {
                                if (systemTableName.Contains("TBL_P_STUDENTBUDGET"))
                                {
                                    nextRow["RecordType"] = nextRow["Table/System"] = "Q";
                                }
                                else
                                {
                                    if (systemTableName.Contains("TBL_P_STUDENTFUND"))
                                    {
                                        nextRow["RecordType"] = nextRow["Table/System"] = "R";
                                    }
                                    else
                                    {
                                        if (systemTableName.Contains("TBL_P_STUDENT"))
                                        {
                                            nextRow["RecordType"] = nextRow["Table/System"] = "P";
                                        }
                                    }
                                }
                            }
                        }

                        break;
                    case "L":
                        // TBL_PELL_DISBURSEMENT is tested before TBL_PELL_STUDENT. Any other table
                        // falls back to "L".
                        systemTableName = ApplicationObjects.DataDictionary.GetTableName(string.Format("{0}.F.{1}", queryRow["ModuleOfField"], queryRow["ID"])).ToUpper();
                        if (systemTableName.Contains("TBL_A_DEMOGRAPHIC"))
                        {
                            nextRow["RecordType"] = nextRow["Table/System"] = "A";
                        }
                        else
                        {
                            if (systemTableName.Contains("TBL_A_USERDATABASE"))
                            {
                                nextRow["RecordType"] = nextRow["Table/System"] = "B";
                            }
                            else
                            {
                                if (systemTableName.Contains("TBL_PELL_DISBURSEMENT"))
                                {
                                    nextRow["RecordType"] = nextRow["Table/System"] = "S";
                                }
                                else
                                {
                                    if (systemTableName.Contains("TBL_PELL_STUDENT"))
                                    {
                                        nextRow["RecordType"] = nextRow["Table/System"] = "T";
                                    }
                                    else
                                    {
                                        nextRow["RecordType"] = nextRow["Table/System"] = "L";
                                    }
                                }
                            }
                        }

                        break;
                    case "H":
                        // Only the disbursement table gets its own letter here; any other table
                        // falls back to "H".
                        systemTableName = ApplicationObjects.DataDictionary.GetTableName(string.Format("{0}.F.{1}", queryRow["ModuleOfField"], queryRow["ID"])).ToUpper();
                        if (systemTableName.Contains("TBL_A_DEMOGRAPHIC"))
                        {
                            nextRow["RecordType"] = nextRow["Table/System"] = "A";
                        }
                        else
                        {
                            if (systemTableName.Contains("TBL_A_USERDATABASE"))
                            {
                                nextRow["RecordType"] = nextRow["Table/System"] = "B";
                            }
                            else
                            {
                                if (systemTableName.Contains("TBL_TEACH_DISBURSEMENT"))
                                {
                                    nextRow["RecordType"] = nextRow["Table/System"] = "C";
                                }
                                else
                                {
                                    nextRow["RecordType"] = nextRow["Table/System"] = "H";
                                }
                            }
                        }

                        break;
                    case "D":
                        // The actual and anticipated disbursement tables each get their own
                        // letter; any other table falls back to "D".
                        systemTableName = ApplicationObjects.DataDictionary.GetTableName(string.Format("{0}.F.{1}", queryRow["ModuleOfField"], queryRow["ID"])).ToUpper();
                        if (systemTableName.Contains("TBL_A_DEMOGRAPHIC"))
                        {
                            nextRow["RecordType"] = nextRow["Table/System"] = "A";
                        }
                        else
                        {
                            if (systemTableName.Contains("TBL_A_USERDATABASE"))
                            {
                                nextRow["RecordType"] = nextRow["Table/System"] = "B";
                            }
                            else
                            {
                                if (systemTableName.Contains("TBL_D_ACTUALDISBURSEMENT"))
                                {
                                    nextRow["RecordType"] = nextRow["Table/System"] = "M";
                                }
                                else
                                {
                                    if (systemTableName.Contains("TBL_D_ANTICIPATEDDISBURSEMENT"))
                                    {
                                        nextRow["RecordType"] = nextRow["Table/System"] = "N";
                                    }
                                    else
                                    {
                                        nextRow["RecordType"] = nextRow["Table/System"] = "D";
                                    }
                                }
                            }
                        }

                        break;
                    default:
                        // For an unlisted system the record type comes straight from the query
                        // row's Module column.
                        nextRow["RecordType"] = nextRow["Table/System"] = queryRow["Module"];
                        break;
                }

                blankULF.Rows.Add(nextRow);
            }

            // Layout rows are bound through a BindingSource shared with gdbControl1. AcceptChanges
            // makes every row Unchanged, so later edits show as Modified and SaveChanges sees only
            // the user's changes. The RowChanged handler ignores the Commit action this raises.
            var bindingSource1 = new BindingSource();
            bindingSource1.DataSource = data.Tables["tbl_A_UserLayout"];
            (bindingSource1.DataSource as DataTable).RowChanged += UserLayout_RowChanged;
            (bindingSource1.DataSource as DataTable).AcceptChanges();
            // Sorting the BindingSource sorts the table's DefaultView. Navigation positions and
            // the Retrieve list therefore both follow format code order.
            bindingSource1.Sort = "CODE";
            gdbControl1.BindingSource = bindingSource1;

            // The code and description boxes follow the current layout row. FillGrid reads the
            // code box text to decide which layout's fields to show.
            gEditBoxFormatCode.DataBindings.Add("Data", gdbControl1.BindingSource, "CODE", true);
            gEditBoxFormatDescription.DataBindings.Add("Data", gdbControl1.BindingSource, "TITLE", true);
        }
    }

    #region Public Properties

    /// <summary>
    /// Gets the icon to display in the visual component menu
    /// </summary>
    public Image Icon
    {
        // No menu icon is supplied.
        get
        { return null; }
    }

    /// <summary>
    /// Returns the name chosen from the system code in the constructor.
    /// </summary>
    string IVisualComponent.Name
    {
        get
        { return this.Name; }
    }

    #endregion Public Properties

    /// <summary>
    /// Retrieve the interface for the visual component
    /// </summary>
    /// <returns>Display Interface</returns>
    public UserControl GetInterface()
    {
        // The control itself is the interface shown by the host.
        return this;
    }

    /// <summary>
    /// Display the help document for this component.
    /// </summary>
    public void DisplayHelp()
    {
        Genlib.ShowHelp(this, "*", 5751);
    }

    /// <summary>
    /// Calls the active states changed.
    /// </summary>
    /// <param name="state">The state.</param>
    /// <returns>
    /// True if it's okay to move off.
    /// </returns>
    public bool ActiveStateChanged(VisualComponentEnum.ActivationState state)
    {
        // Only a change away from Active is checked. CheckForChanges may prompt to save or
        // discard, and the lock is released only when the user did not cancel. Returning false
        // keeps the component active when the user cancels or the save is refused.
        bool stillEditing = false;
        if (state != VisualComponentEnum.ActivationState.Active)
        {
            stillEditing = CheckForChanges();
            if (stillEditing == false)
            {
                this.ReleaseAllRecordLocks();
            }
        }

        return !stillEditing;
    }

    /// <summary>
    /// Saves changes that may occur here.
    /// </summary>
    /// <returns>
    /// <c>true</c> if success.
    /// </returns>
    public bool Run()
    {
        // Commits any edit in progress through gdbControl1 and reports success. Saving itself
        // happens through gdbControl1's Save button.
        gdbControl1.EndEditing();
        return true;
    }

    private void FileFormats_Load(object sender, EventArgs e)
    {
        // With no stored layouts, a new record is started at once. Changed is reset so that
        // leaving an untouched new record does not prompt.
        if (gdbControl1.BindingSource.Count == 0)
        {
            //No availables formats, create a new one
            EnableControls(true);
            gdbControl1.PerformClickAdd();
            gdbControl1.Changed = false;
            return;
        }
        else
        {
            // Otherwise the first layout's fields are shown. Editing is enabled only when the lock
            // is obtained; if not, the screen stays read-only.
            FillGrid();

            if (LockFileFormat())
            {
                EnableControls(true);
                UpdateSelectButtonText();
            }
        }

        // Change tracking starts only once loading has finished.
        moving = false;
    }

    #region Buttons

    /// <summary>
    /// Toggles the current row's checkbox, then lets ResequenceData give it the next sequence
    /// number for its record type or remove its number and close the gap.
    /// </summary>
    private void ButtonSelect_Click(object sender, EventArgs e)
    {
        if (dataGridView1.CurrentCell != null)
        {
            dataGridView1.CurrentRow.Cells[0].Value = !Convert.ToBoolean(dataGridView1.CurrentRow.Cells[0].Value);
            ChangeMade();
            UpdateSelectButtonText();
            ResequenceData(dataGridView1.CurrentCell.RowIndex, Convert.ToBoolean((dataGridView1.Rows[dataGridView1.CurrentCell.RowIndex]).Cells[0].Value));
        }
    }

    /// <summary>
    /// Selects every field at once. For each record type the next number is the current maximum
    /// sequence plus one, or 1 when none is set. For example, if the 'B' rows hold 1, 2 and 3, the
    /// newly selected 'B' rows get 4, 5 and so on.
    /// </summary>
    private void ButtonSelectAll_Click(object sender, EventArgs e)
    {
        Cursor = Cursors.WaitCursor;
        ChangeMade();
        // Edit mode wraps the bulk change so the grid applies it in one pass.
        dataGridView1.BeginEdit(true);
        //Get the next sequence number for each file type to assign from
        object result = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", "RecordType = 'E'");
        int epos = DBNull.Value.Equals(result) ? 1 : Convert.ToInt32(result) + 1;
        result = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", "RecordType = 'B'");
        int bpos = DBNull.Value.Equals(result) ? 1 : Convert.ToInt32(result) + 1;
        result = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", "RecordType = 'A'");
        int apos = DBNull.Value.Equals(result) ? 1 : Convert.ToInt32(result) + 1;
        result = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", "RecordType = 'Q'");
        int qpos = DBNull.Value.Equals(result) ? 1 : Convert.ToInt32(result) + 1;
        result = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", "RecordType = 'R'");
        int rpos = DBNull.Value.Equals(result) ? 1 : Convert.ToInt32(result) + 1;
        result = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", "RecordType = 'P'");
        int ppos = DBNull.Value.Equals(result) ? 1 : Convert.ToInt32(result) + 1;
        result = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", "RecordType = 'T'");
        int tpos = DBNull.Value.Equals(result) ? 1 : Convert.ToInt32(result) + 1;
        result = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", "RecordType = 'S'");
        int spos = DBNull.Value.Equals(result) ? 1 : Convert.ToInt32(result) + 1;
        result = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", "RecordType = 'H'");
        int hpos = DBNull.Value.Equals(result) ? 1 : Convert.ToInt32(result) + 1;
        result = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", "RecordType = 'C'");
        int cpos = DBNull.Value.Equals(result) ? 1 : Convert.ToInt32(result) + 1;
        result = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", "RecordType = 'D'");
        int dpos = DBNull.Value.Equals(result) ? 1 : Convert.ToInt32(result) + 1;
        result = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", "RecordType = 'M'");
        int mpos = DBNull.Value.Equals(result) ? 1 : Convert.ToInt32(result) + 1;
        result = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", "RecordType = 'N'");
        int npos = DBNull.Value.Equals(result) ? 1 : Convert.ToInt32(result) + 1;

        // Rows are numbered in the table's physical order. After FillGrid that order is the
        // default order of record type, then description.
        foreach (DataRow nextRow in (dataGridView1.DataSource as DataTable).Rows)
        {
            // Rows that are already selected keep their numbers. Only newly selected rows are
            // counted in checkedItems and numbered. A row whose RecordType matches no case below
            // is selected but keeps a null Sequence.
            if (Convert.ToBoolean(nextRow[0]) != true)
            {
                nextRow[0] = true;
                nextRow["NullEmptyCheck"] = 0;
                checkedItems++;
                switch (nextRow["RecordType"].ToString())
                {
                    // APP EXPRESS
                    case "E":
                        nextRow["Sequence"] = epos++;
                        break;
                    // GLOBAL
                    case "B":
                        nextRow["Sequence"] = bpos++;
                        break;
                    // DEMOGRAPHIC
                    case "A":
                        nextRow["Sequence"] = apos++;
                        break;
                    // STUDENT BUDGET
                    case "Q":
                        nextRow["Sequence"] = qpos++;
                        break;
                    // STUDENT FUND
                    case "R":
                        nextRow["Sequence"] = rpos++;
                        break;
                    // PACKAGING
                    case "P":
                        nextRow["Sequence"] = ppos++;
                        break;
                    // PELL STUDENT
                    case "T":
                        nextRow["Sequence"] = tpos++;
                        break;
                    // PELL DISBURSEMENT
                    case "S":
                        nextRow["Sequence"] = spos++;
                        break;
                    // TEACH
                    case "H":
                        nextRow["Sequence"] = hpos++;
                        break;
                    // TEACH DISBURSEMENT
                    case "C":
                        nextRow["Sequence"] = cpos++;
                        break;
                    // DIRECT LOAN
                    case "D":
                        nextRow["Sequence"] = dpos++;
                        break;
                    // ACTUAL DISBURSEMENT
                    case "M":
                        nextRow["Sequence"] = mpos++;
                        break;
                    // ANTICIPATED DISBURSEMENT
                    case "N":
                        nextRow["Sequence"] = npos++;
                        break;
                }
            }
        }

        dataGridView1.EndEdit();
        //Sets the datagrid to the first cell to allow the scroll bar to update
        dataGridView1.CurrentCell = null;
        dataGridView1.CurrentCell = dataGridView1.Rows[0].Cells[0];
        UpdateSelectButtonText();
        //Forces the datagridview to update the scroll bars and such
        dataGridView1.RefreshEdit();
        dataGridView1.Refresh();
        dataGridView1.Invalidate();
        Cursor = Cursors.Default;
    }

    /// <summary>
    /// Clears every selection and sequence and marks every row unselected with NullEmptyCheck 1.
    /// checkedItems returns to 1, meaning zero fields are selected.
    /// </summary>
    private void ButtonDeselectAll_Click(object sender, EventArgs e)
    {
        Cursor = Cursors.WaitCursor;
        ChangeMade();
        dataGridView1.BeginEdit(true);
        foreach (DataRow nextRow in (dataGridView1.DataSource as DataTable).Rows)
        {
            nextRow[0] = false;
            nextRow["Sequence"] = System.DBNull.Value;
            nextRow["NullEmptyCheck"] = 1;
        }

        checkedItems = 1;
        dataGridView1.EndEdit();
        dataGridView1.Invalidate();
        UpdateSelectButtonText();
        Cursor = Cursors.Default;
    }

    /// <summary>
    /// Only the view's sort changes here; no sequence value is rewritten. From now on
    /// ResequenceData takes its grid-cell branch, because the sort no longer equals defaultSort.
    /// </summary>
    private void ButtonResequence_Click(object sender, EventArgs e)
    {
        (dataGridView1.DataSource as DataTable).DefaultView.Sort = resequenceSort;
        dataGridView1.RefreshEdit();
        dataGridView1.Refresh();
        // Moving the current cell to the first row brings the grid back to the top of the new
        // order.
        dataGridView1.CurrentCell = null;
        dataGridView1.CurrentCell = dataGridView1.Rows[0].Cells[0];
    }

    #endregion Buttons

    #region Grid

    /// <summary>
    /// Keeps the Select button label in step with the row that was clicked.
    /// </summary>
    private void DataGridView1_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        if (dataGridView1.CurrentCell != null)
        {
            UpdateSelectButtonText();
        }
    }

    /// <summary>
    /// Reacts only to the checkbox column, only on data rows (not headers), and not while
    /// rebinding. The grid is read-only, so the checkbox value is flipped here in code rather than
    /// by the grid.
    /// </summary>
    private void DataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
        if (e.ColumnIndex == 0 && e.RowIndex >= 0 && moving == false)
        {
            if (Convert.ToBoolean((sender as DataGridView).Rows[e.RowIndex].Cells[e.ColumnIndex].Value) == false)
            {
                (sender as DataGridView).Rows[e.RowIndex].Cells[e.ColumnIndex].Value = true;
            }
            else
            {
                (sender as DataGridView).Rows[e.RowIndex].Cells[e.ColumnIndex].Value = false;
            }

            ChangeMade();
            UpdateSelectButtonText();
            ResequenceData(e.RowIndex, Convert.ToBoolean((sender as DataGridView).Rows[e.RowIndex].Cells[0].Value));
        }
    }

    /// <summary>
    /// Draws a 1-based row number centred in each row header, so RowIndex 0 is shown as "1". The
    /// number reflects the displayed position, not the Sequence value.
    /// </summary>
    private void DataGridView1_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
    {
        DataGridView grid = (sender as DataGridView);
        var rowIdx = (e.RowIndex + 1).ToString();
        var centerFormat = new StringFormat()
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center
        };

        var headerBounds = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, grid.RowHeadersWidth, e.RowBounds.Height);

        e.Graphics.DrawString(rowIdx, Font, SystemBrushes.ControlText, headerBounds, centerFormat);
    }

    #endregion Grid

    #region Controls Events

    /// <summary>
    /// Cancels the add when the user cancels the save prompt or the save is refused. Otherwise the
    /// current layout's lock is released, since the new record has no code to lock yet.
    /// </summary>
    private void GDBControl1_Adding(object sender, CancelEventArgs e)
    {
        if (CheckForChanges())
        {
            e.Cancel = true;
        }
        else
        {
            moving = true;
            UnlockFileFormat();
            EnableControls(true);
        }
    }

    /// <summary>
    /// The new row has no code yet, so FillGrid finds no matching layout and shows the blank
    /// template with nothing selected. The new row is then given the system code.
    /// </summary>
    private void GDBControl1_Added(object sender, EventArgs e)
    {
        FillGrid();
        (gdbControl1.BindingSource.Current as DataRowView).Row["SYSTEM"] = system;
        dataGridView1.Refresh();
        EnableControls(true);

        gdbControl1.ButtonEnableDelete = false;     // Force user to save this record in order to delete
        moving = false;
        // FillGrid cleared Changed, so it is set again here; leaving the new record without saving
        // will then prompt.
        gdbControl1.Changed = true;
        gEditBoxFormatCode.Focus();
    }

    /// <summary>
    /// Refuses to move when unsaved changes are kept, and disables editing during the move.
    /// </summary>
    private void GDBControl1_Moving(object sender, DBCtrlMovingEventArgs e)
    {
        if (CheckForChanges())
        {
            e.Cancel = true;
        }
        else
        {
            moving = true;
            EnableControls(false);
        }
    }

    /// <summary>
    /// Shows the fields of the newly current layout. Editing is enabled only if that layout can be
    /// locked.
    /// </summary>
    private void GDBControl1_Moved(object sender, EventArgs e)
    {
        FillGrid();

        if (LockFileFormat())
        {
            EnableControls(true);
        }

        moving = false;
    }

    /// <summary>
    /// The outcome is stored in saveCancelled as well as in e.Cancel, so CheckForChanges can see it
    /// after it triggers a save.
    /// </summary>
    private void GDBControl1_Saving(object sender, CancelEventArgs e)
    {
        e.Cancel = saveCancelled = !ValidateFields();
    }

    /// <summary>
    /// Once gdbControl1 has saved, SaveChanges writes the layout and its fields to the database.
    /// All navigation buttons are then re-enabled, including Delete, which was disabled for a new
    /// record.
    /// </summary>
    private void GDBControl1_Saved(object sender, EventArgs e)
    {
        SaveChanges();

        gdbControl1.ButtonEnableAdd = true;
        gdbControl1.ButtonEnableDelete = true;
        gdbControl1.ButtonEnableSave = true;
        gdbControl1.ButtonEnableRetrieve = true;
    }

    /// <summary>
    /// Handles the Deleted event of the GDBControl1 control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void GDBControl1_Deleted(object sender, EventArgs e)
    {
        // When a layout deletion is pending, every selected field row is marked Modified with its
        // Sequence set to null. SaveChanges then sees original not null and current null and
        // classifies each row as "Delete". For example, a row with original 2 and current null
        // becomes a Delete.
        if (data.Tables["tbl_A_UserLayout"].GetChanges(DataRowState.Deleted).Rows.Count > 0)
        {
            foreach (DataRow fieldsRow in (dataGridView1.DataSource as DataTable).Select("NullEmptyCheck = 0"))
            {
                fieldsRow.SetModified();
                fieldsRow["Sequence"] = System.DBNull.Value;
                fieldsRow["NullEmptyCheck"] = 1;
            }
        }

        // Moves to the first record before writing, then shows a new record if none remain.
        // Otherwise it loads the first layout, locking it or disabling editing.
        gdbControl1.CurrentRecord = 0;
        SaveChanges();

        if (gdbControl1.MaxRecord == 0)
        {
            gdbControl1.PerformClickAdd();
        }
        else
        {
            FillGrid();

            if (LockFileFormat() == false)
            {
                EnableControls(false);
            }
        }
    }

    /// <summary>
    /// Builds a browse table with the layout ID and localized code and description headings, in the
    /// current view order, and shows it with the ID column hidden.
    /// </summary>
    private void GDBControl1_Retrieve(object sender, CancelEventArgs e)
    {
        try
        {
            DataTable retrievalDataSource = new DataTable("tbl_A_UserLayout");
            retrievalDataSource.Columns.Add("ID");
            retrievalDataSource.Columns.Add(ApplicationObjects.DataDictionary.GetText("*.F.FORMAT_CODE(1)"));
            retrievalDataSource.Columns.Add(ApplicationObjects.DataDictionary.GetText("*.F.FORMAT_DESCRIPTION(1)"));
            retrievalDataSource.PrimaryKey = new DataColumn[] { retrievalDataSource.Columns["ID"] };

            foreach (DataRowView nextRow in (gdbControl1.BindingSource.DataSource as DataTable).DefaultView)
            {
                DataRow dr = retrievalDataSource.NewRow();
                dr["ID"] = nextRow["ID"];
                dr[ApplicationObjects.DataDictionary.GetText("*.F.FORMAT_CODE(1)")] = nextRow["CODE"];
                dr[ApplicationObjects.DataDictionary.GetText("*.F.FORMAT_DESCRIPTION(1)")] = nextRow["TITLE"];
                retrievalDataSource.Rows.Add(dr);
            }

            using (FrmBrowse selectFileFormat = new FrmBrowse(retrievalDataSource, ApplicationObjects.DataDictionary.GetText("*.L.RETRIEVEBUTTON")))
            {
                selectFileFormat.HideField("ID");
                selectFileFormat.SetColumnSizeMode(ApplicationObjects.DataDictionary.GetText("*.F.FORMAT_CODE(1)"), DataGridViewAutoSizeColumnMode.AllCells);
                selectFileFormat.SetColumnSizeMode(ApplicationObjects.DataDictionary.GetText("*.F.FORMAT_DESCRIPTION(1)"), DataGridViewAutoSizeColumnMode.Fill);

                if (selectFileFormat.ShowDialog() == DialogResult.OK)
                {
                    // Column 1 is the code. Choosing the layout already on screen does nothing.
                    if (selectFileFormat.SelectedRow != null && selectFileFormat.SelectedRow[1].ToString() != gEditBoxFormatCode.Text)
                    {
                        // The DefaultView shares the BindingSource sort, so the position counted
                        // here is the record index passed to CurrentRecord.
                        int count = -1;
                        foreach (DataRowView nextrow in (gdbControl1.BindingSource.DataSource as DataTable).DefaultView)
                        {
                            count++;
                            if (nextrow.Row["ID"].ToString() == selectFileFormat.SelectedRow["ID"].ToString())
                            {
                                if (CheckForChanges())  // Check and see if there's any unsaved changes, if so exit the loop
                                {
                                    break;
                                }

                                moving = true;
                                Cursor = Cursors.WaitCursor;
                                EnableControls(false);
                                gdbControl1.CurrentRecord = count;
                                FillGrid();

                                // If the code box already has focus, focus moves to this control
                                // first so the following Focus call is a real change of focus.
                                if (gEditBoxFormatCode.Focused)
                                {
                                    this.Focus();
                                }

                                gEditBoxFormatCode.Focus();

                                if (LockFileFormat())
                                {
                                    EnableControls(true);
                                }

                                moving = false;
                                Cursor = Cursors.Default;
                                break;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged rather than passed on to gdbControl1.
            ApplicationObjects.Logger?.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Error, ExceptionLoggingEnum.LoggingVerbosity.Default);
        }
    }

    #endregion Control Events

    /// <summary>
    /// Marks the screen as changed when a user layout row is modified.
    /// </summary>
    /// <param name="sender">The event sender</param>
    /// <param name="e">The DataRowChangeEventArgs describing the event data</param>
    private void UserLayout_RowChanged(object sender, DataRowChangeEventArgs e)
    {
        // Only real edits to existing rows mark the screen changed. Commit and rollback
        // notifications from AcceptChanges or RejectChanges pass without effect.
        if (e.Action == DataRowAction.Change && e.Row.RowState == DataRowState.Modified)
        {
            ChangeMade();
        }
    }

    #region Helpers for screen & calculation display.

    /// <summary>
    /// Rebuilds the field grid for the layout whose CODE equals the code box text, with single
    /// quotes doubled for the filter: "AB'C" becomes CODE = 'AB''C'. The result is an ID of 0 when
    /// no layout matches, for example for a new record with no code yet.
    /// </summary>
    private void FillGrid()
    {
        try
        {
            string formatCode = gEditBoxFormatCode.Text;
            DataView tempView = new DataView(gdbControl1.BindingSource.DataSource as DataTable, string.Format("CODE = '{0}'", formatCode?.Replace("'", "''")), string.Empty, DataViewRowState.CurrentRows);
            int userLayoutId = 0;
            if (tempView.Count > 0)
            {
                userLayoutId = Convert.ToInt32(tempView[0]["ID"]);
            }

            // The grid is unbound first, and checkedItems starts at 1, meaning none selected,
            // before the new table is counted.
            dataGridView1.DataSource = null;
            checkedItems = 1;
            if (userLayoutId == 0)
            {
                //A blank format, add all blank database fields
                DataTable newBlankULF = blankULF.Copy();
                // DefaultView.ToTable produces a table whose physical row order is the sorted
                // order. Grid row indexes therefore equal DataTable row indexes under defaultSort,
                // which ResequenceData relies on.
                newBlankULF.DefaultView.Sort = defaultSort;
                dataGridView1.DataSource = newBlankULF.DefaultView.ToTable();
            }
            else
            {
                //An existing format
                if (userLayoutFields.ContainsKey(userLayoutId))
                {
                    //The fields are in memory
                    dataGridView1.DataSource = userLayoutFields[userLayoutId];
                    // A cached table already holds its selections, so only its selected rows are
                    // counted.
                    checkedItems = (dataGridView1.DataSource as DataTable).Select("NullEmptyCheck = 0").Length + 1;
                }
                else
                {
                    //We must get them from the database
                    DataTable newBlankULF = blankULF.Copy();
                    foreach (DataRow nextNewBlankULFRow in newBlankULF.Rows)
                    {
                        nextNewBlankULFRow["ID"] = userLayoutId;

                        //Select only the rows from the temp table with the needed ID for the provided Format Code
                        DataRow[] temprows = data.Tables["tbl_A_UserLayoutFields"].Select(string.Format("id = {0}", userLayoutId));

                        //Select each row in temprows and match it with the current row in the "beingbuild" table
                        foreach (DataRow nextTempRow in temprows)
                        {
                            if (String.Compare(nextNewBlankULFRow["FieldId"].ToString(), nextTempRow["FieldId"].ToString(), true) == 0)
                            {
                                nextNewBlankULFRow["Sequence"] = nextTempRow["Sequence"];
                                nextNewBlankULFRow["Select"] = true;
                                nextNewBlankULFRow["NullEmptyCheck"] = 0;
                                checkedItems++;
                                // Only the first stored row that matches is used for each field.
                                break;
                            }
                        }
                    }

                    newBlankULF.DefaultView.Sort = defaultSort;
                    dataGridView1.DataSource = newBlankULF.DefaultView.ToTable();
                }
            }

            (dataGridView1.DataSource as DataTable).DefaultView.Sort = defaultSort;
            // Helper columns are hidden. Header sorting is turned off, so only defaultSort and
            // resequenceSort decide the order and the row-index rules in ResequenceData hold.
            dataGridView1.Columns["FIELDID"].Visible = false;
            dataGridView1.Columns["RecordType"].Visible = false;
            dataGridView1.Columns["ID"].Visible = false;
            dataGridView1.Columns["NullEmptyCheck"].Visible = false;
            dataGridView1.Columns["Field Name"].Visible = false;
            dataGridView1.Columns["Select"].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns["Field Description"].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns["Table/System"].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns["Sequence"].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridView1.Columns["Field Description"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            (dataGridView1.DataSource as DataTable).AcceptChanges();
            gdbControl1.Changed = false;
        }
        catch (Exception ex)
        {
            ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Error, ExceptionLoggingEnum.LoggingVerbosity.Default);
        }
    }

    /// <summary>
    /// Returns true without a new call when the same code and system are already locked. On success
    /// the key is remembered; on failure a message is shown that includes the current user's ID,
    /// and false is returned.
    /// </summary>
    private bool LockFileFormat()
    {
        bool lockSuccessful = false;

        if (recordLocked == gEditBoxFormatCode.Text + system)
        {
            lockSuccessful = true;
        }
        else
        {
            if (RecordLockingExtensions.LockRecord(this, "tbl_A_UserLayout", gEditBoxFormatCode.Text + system, true))
            {
                recordLocked = gEditBoxFormatCode.Text + system;
                lockSuccessful = true;
            }
            else
            {
                object[] replacements = { "the user ", (Thread.CurrentPrincipal as SecurityAccess)?.UserId };
                ApplicationObjects.DataDictionary.MessageBox("*.M.CANNOT_LOCKUNLOCK_RECORD", replacements, MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        return lockSuccessful;
    }

    /// <summary>
    /// Releases the held lock and clears the key when the unlock succeeds. When nothing is locked
    /// it does nothing. When the unlock fails it shows a message and keeps the key. The one caller
    /// here ignores the return value.
    /// </summary>
    private bool UnlockFileFormat()
    {
        bool unlockSuccessful = false;
        if (string.IsNullOrEmpty(recordLocked) == false)
        {
            if (RecordLockingExtensions.UnlockRecord(this, "tbl_A_UserLayout", recordLocked))
            {
                recordLocked = string.Empty;
            }
            else
            {
                MessageBox.Show($"Unable to unlock the user {recordLocked}");
                return unlockSuccessful;
            }
        }

        return unlockSuccessful;
    }

    /// <summary>
    /// Add and Retrieve are not touched, so the user can still leave a layout that could not be
    /// locked.
    /// </summary>
    private void EnableControls(bool enable)
    {
        gEditBoxFormatCode.Enabled = enable;
        gEditBoxFormatDescription.Enabled = enable;
        buttonDeselectAll.Enabled = enable;
        buttonResequence.Enabled = enable;
        buttonSelect.Enabled = enable;
        buttonSelectAll.Enabled = enable;
        gdbControl1.ButtonEnableDelete = enable;
        gdbControl1.ButtonEnableSave = enable;
        dataGridView1.Enabled = enable;
    }

    /// <summary>
    /// Checks for changes.
    /// </summary>
    /// <returns>True if user wants to cancel the operation</returns>
    private bool CheckForChanges()
    {
        // Commits the edit in progress, then asks Yes, No or Cancel only when gdbControl1 reports
        // changes. Yes saves through gdbControl1 and returns saveCancelled, which is true when
        // validation refused the save. Cancel returns true. No discards the changes and returns
        // false.
        bool result = false;
        gdbControl1.EndEditing();
        if (gdbControl1.Changed)
        {
            DialogResult dr = ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_UPDATES_PENDING", MessageBoxButtons.YesNoCancel, MessageBoxIcon.None);
            if (dr == DialogResult.Yes)
            {
                saveCancelled = false;
                gdbControl1.PerformClickSave();
                result = saveCancelled;
            }
            else if (dr == DialogResult.No)
            {
                // An unsaved new row is removed. Add mode stays on only when no stored records
                // remain, and the view returns to the first record.
                if (gdbControl1.AddMode)
                {
                    gdbControl1.BindingSource.RemoveCurrent();
                    gdbControl1.AddMode = gdbControl1.MaxRecord > 0 ? false : true;
                    gdbControl1.CurrentRecord = 0;
                }

                RejectChanges();

                gdbControl1.ButtonEnableAdd = true;
                gdbControl1.ButtonEnableDelete = true;
                gdbControl1.ButtonEnableRetrieve = true;
            }
            else
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>Rejects all changes made to the format and its fields since the last successful update.</summary>
    private void RejectChanges()
    {
        (gdbControl1.BindingSource.DataSource as DataTable).RejectChanges();
        // Refreshes the bound code and description boxes from the restored row. The grid table is
        // then restored to its state at the last FillGrid or save, including selections and
        // sequences.
        gdbControl1.BindingSource.ResetCurrentItem();
        gdbControl1.Changed = false;
        (dataGridView1.DataSource as DataTable).RejectChanges();
    }

    /// <summary>
    /// Checks run in this order: at least one field, at most maxFormatFields fields, a code, a
    /// description, then a unique code. Each failure shows its own message followed by
    /// RECORD_NOT_SAVED. For example, 256 selected fields give checkedItems 257, and 256 &gt; 255
    /// fails.
    /// </summary>
    private bool ValidateFields()
    {
        if (checkedItems > 1)
        {
            if (checkedItems - 1 <= maxFormatFields)
            {
                if (!string.IsNullOrEmpty(gEditBoxFormatCode.Text))
                {
                    // The description is trimmed in the box itself, so the stored value has no
                    // outer spaces and an all-blank description fails.
                    gEditBoxFormatDescription.Text = gEditBoxFormatDescription.Text.Trim();
                    if (!string.IsNullOrEmpty(gEditBoxFormatDescription.Text))
                    {
                        // In add mode any row holding this code refuses the save. When editing,
                        // the save is refused only when more than one row holds the code and the
                        // check below on the first match's current and original CODE passes.
                        DataRow[] userLayouts = data.Tables["tbl_A_UserLayout"].Select(string.Format("code = '{0}'", gEditBoxFormatCode.Text.Replace("'", "''")));

                        if (gdbControl1.AddMode && userLayouts.Length != 0)
                        {
                            ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE", MessageBoxButtons.OK, MessageBoxIcon.None);
                            ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_SAVED", MessageBoxButtons.OK, MessageBoxIcon.None);
                            gEditBoxFormatCode.Focus();
                            return false;
                        }
                        else if (!gdbControl1.AddMode && (userLayouts.Length > 1) && userLayouts[0]["code"] != userLayouts[0]["code", DataRowVersion.Original])
                        {
                            ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE", MessageBoxButtons.OK, MessageBoxIcon.None);
                            ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_SAVED", MessageBoxButtons.OK, MessageBoxIcon.None);
                            gEditBoxFormatDescription.Focus();
                            return false;
                        }
                    }
                    else
                    {
                        ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE", MessageBoxButtons.OK, MessageBoxIcon.None);
                        ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_SAVED", MessageBoxButtons.OK, MessageBoxIcon.None);
                        gEditBoxFormatDescription.Focus();
                        return false;
                    }
                }
                else
                {
                    ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_VALUE", MessageBoxButtons.OK, MessageBoxIcon.None);
                    ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_SAVED", MessageBoxButtons.OK, MessageBoxIcon.None);
                    gEditBoxFormatCode.Focus();
                    return false;
                }
            }
            else
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.CannotSelectMoreThanNumbersFields", new object[] { maxFormatFields }, MessageBoxButtons.OK, MessageBoxIcon.None);
                ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_SAVED", MessageBoxButtons.OK, MessageBoxIcon.None);
                return false;
            }
        }
        else
        {
            ApplicationObjects.DataDictionary.MessageBox("*.M.MustSelectAtLeastOneField", MessageBoxButtons.OK, MessageBoxIcon.None);
            ApplicationObjects.DataDictionary.MessageBox("*.M.RECORD_NOT_SAVED", MessageBoxButtons.OK, MessageBoxIcon.None);
            return false;
        }

        return true;
    }

    /// <summary>Some changes were made on the screen indicate this</summary>
    private void ChangeMade()
    {
        // Edits made while moving come from rebinding, not from the user, so they are not
        // recorded.
        if (moving == false)
        {
            gdbControl1.Changed = true;
            gdbControl1.ButtonEnableSave = true;
        }
    }

    /// <summary>
    /// Saves the changes.
    /// </summary>
    /// <returns>True if the save succeeded</returns>
    private bool SaveChanges()
    {
        // Returns early when neither the layout table nor the grid table has changes. Otherwise it
        // writes the layout table first and then the field rows, following one path for a new
        // layout and another for an existing one. Exceptions are logged, and true is returned on
        // every path.
        try
        {
            if (((data.Tables["tbl_A_UserLayout"].HasChanges() == false) && (dataGridView1.DataSource as DataTable).HasChanges() == false))
            {
                return true;
            }

            using (IDbConnection dbConn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                int id = -1;

                dbConn.Open();

                // Captured before the layout table is written. It later decides whether this
                // layout's cached field table is dropped or stored.
                bool deleted = (data.Tables["tbl_A_UserLayout"].GetChanges(DataRowState.Deleted) != null) && data.Tables["tbl_A_UserLayout"].GetChanges(DataRowState.Deleted).Rows.Count > 0;
                bool updatedFields = false;

                //Save the tbl_A_UserLayout
                IDbDataAdapter dbAdapter = ApplicationObjects.SchoolDatabase.CreateDataAdapter();
                data.Tables["Tbl_A_UserLayout"].InitializeDataAdapter(dbConn, dbAdapter);
                ApplicationObjects.SchoolDatabase.DataTableUpdate(dbAdapter, data.Tables["Tbl_A_UserLayout"], false);

                // For a new layout, the identity generated on the same connection becomes the ID
                // of the layout row and of every field row. Rows whose Sequence went from null to
                // a value are recorded as "Insert". For example, a template row with null that is
                // now 2 is recorded.
                if (gdbControl1.AddMode)
                {
                    //An insert operation was made on the tbl_A_UserLayout, save the tbl_A_UserLayoutFields
                    Dictionary<string, string> fieldsChangedByColumns = new Dictionary<string, string>();
                    using (IDbCommand dbCommand = dbConn.CreateCommand())
                    {
                        dbCommand.CommandText = "Select @@Identity";
                        id = (int)dbCommand.ExecuteScalar();

                        //Update the ID for each of the "Select" fields from tbl_A_UlserLayoutFields
                        foreach (DataRow nextULFRow in data.Tables["tbl_A_UserLayout"].Select("id is null"))
                        {
                            nextULFRow["ID"] = id;
                        }

                        if (data.Tables["tbl_A_UserLayout"].HasChanges())
                        {
                            (gdbControl1.BindingSource.DataSource as DataTable).AcceptChanges();
                        }

                        foreach (DataRow userLayoutFieldRow in (dataGridView1.DataSource as DataTable).Rows)
                        {
                            if (userLayoutFieldRow["ID"] == DBNull.Value && id != -1)
                            {
                                userLayoutFieldRow["ID"] = id;
                            }

                            if (userLayoutFieldRow["sequence", DataRowVersion.Original] == DBNull.Value && userLayoutFieldRow["sequence"] != DBNull.Value)
                            {
                                fieldsChangedByColumns.Add(userLayoutFieldRow["FieldId"].ToString(), "Insert");
                            }
                        }
                    }

                    (dataGridView1.DataSource as DataTable).AcceptChanges();
                    foreach (string user in fieldsChangedByColumns.Keys)
                    {
                        foreach (DataRow userLayoutRow in (dataGridView1.DataSource as DataTable).Rows)
                        {
                            if (user == userLayoutRow["FieldId"].ToString())
                            {
                                string lastAction = fieldsChangedByColumns[user];
                                switch (lastAction)
                                {
                                    case "Insert":
                                        userLayoutRow.SetAdded();
                                        break;
                                }

                                break;
                            }
                        }
                    }

                    // The layout adapter is reused. The ? placeholders are positional, so the
                    // parameters must be added in the same order as the column list.
                    dbAdapter.InsertCommand.CommandText = "INSERT INTO tbl_A_UserLayoutFields (Sequence, FieldId, ID, RecordType) Values (?,?,?,?)";
                    dbAdapter.InsertCommand.Parameters.Clear();
                    dbAdapter.InsertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", null, null, -1, "Sequence"));
                    dbAdapter.InsertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2", null, null, -1, "FieldId"));
                    dbAdapter.InsertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("3", null, null, -1, "ID"));
                    dbAdapter.InsertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("4", null, null, -1, "RecordType"));
                    ApplicationObjects.SchoolDatabase.DataTableUpdate(dbAdapter, (dataGridView1.DataSource as DataTable), false);
                }
                else if ((dataGridView1.DataSource as DataTable).GetChanges() != null)
                {
                    //An update operation was made on the tbl_A_UserLayout, save the tbl_A_UserLayoutFields
                    Dictionary<string, string> fieldsChangedByColumns = new Dictionary<string, string>();
                    foreach (DataRow nextRow in (dataGridView1.DataSource as DataTable).GetChanges().Rows)
                    {
                        if (id == -1 && nextRow["id"] != DBNull.Value)
                        {
                            id = Convert.ToInt32(nextRow["id"]);
                        }

                        if (nextRow.RowState == DataRowState.Modified)
                        {
                            if (nextRow["sequence", DataRowVersion.Original] != System.DBNull.Value)
                            {
                                if (nextRow["sequence"] != DBNull.Value)
                                {
                                    fieldsChangedByColumns.Add(nextRow["FieldId"].ToString(), "Update");
                                }
                                else
                                {
                                    fieldsChangedByColumns.Add(nextRow["FieldId"].ToString(), "Delete");
                                }
                            }
                            else if (nextRow["sequence", DataRowVersion.Original] == System.DBNull.Value && nextRow["sequence"] != System.DBNull.Value)
                            {
                                fieldsChangedByColumns.Add(nextRow["FieldId"].ToString(), "Insert");
                            }
                        }
                    }

                    (dataGridView1.DataSource as DataTable).AcceptChanges();

                    dbAdapter.InsertCommand.Parameters.Clear();
                    dbAdapter.UpdateCommand.Parameters.Clear();
                    dbAdapter.DeleteCommand.Parameters.Clear();

                    // Fresh commands are created on the open connection. The delete parameters
                    // read Original values because a deleted row exposes only its original
                    // version.
                    dbAdapter.InsertCommand = dbConn.CreateCommand();
                    dbAdapter.InsertCommand.CommandText = "INSERT INTO tbl_A_UserLayoutFields (FieldId, Sequence, ID, RecordType) Values (?,?,?,?)";
                    dbAdapter.InsertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", null, null, -1, "FieldId"));
                    dbAdapter.InsertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2", null, null, -1, "Sequence"));
                    dbAdapter.InsertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("3", null, null, -1, "ID"));
                    dbAdapter.InsertCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("4", null, null, -1, "RecordType"));

                    dbAdapter.UpdateCommand = dbConn.CreateCommand();
                    dbAdapter.UpdateCommand.CommandText = "UPDATE tbl_A_UserLayoutFields set Sequence = ? where FieldId = ? and ID = ?";
                    dbAdapter.UpdateCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", null, null, -1, "Sequence"));
                    dbAdapter.UpdateCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2", null, null, -1, "FieldId"));
                    dbAdapter.UpdateCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("3", null, null, -1, "ID"));

                    dbAdapter.DeleteCommand = dbConn.CreateCommand();
                    dbAdapter.DeleteCommand.CommandText = "DELETE * from tbl_A_UserLayoutFields where FieldId = ? and id = ?";
                    dbAdapter.DeleteCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", null, null, -1, "FieldId"));
                    (dbAdapter.DeleteCommand.Parameters["1"] as IDbDataParameter).SourceVersion = DataRowVersion.Original;
                    dbAdapter.DeleteCommand.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2", null, null, -1, "ID"));
                    (dbAdapter.DeleteCommand.Parameters["2"] as IDbDataParameter).SourceVersion = DataRowVersion.Original;

                    //Do the deletes operations
                    foreach (string nextFieldId in fieldsChangedByColumns.Keys)
                    {
                        // Rows are located by FieldId among the rows not already deleted, and
                        // updatedFields records that rows left the table.
                        foreach (DataRow userLayoutFieldRow in (dataGridView1.DataSource as DataTable).Rows)
                        {
                            if (userLayoutFieldRow.RowState != DataRowState.Deleted && nextFieldId == userLayoutFieldRow["FieldId"].ToString())
                            {
                                string lastAction = fieldsChangedByColumns[nextFieldId];
                                switch (lastAction)
                                {
                                    case "Delete":
                                        userLayoutFieldRow.Delete();
                                        updatedFields = true;
                                        break;
                                }

                                break;
                            }
                        }
                    }

                    ApplicationObjects.SchoolDatabase.DataTableUpdate(dbAdapter, (dataGridView1.DataSource as DataTable), false);

                    //Do the update operations
                    foreach (string nextFieldId in fieldsChangedByColumns.Keys)
                    {
                        // Only rows recorded as "Update" are marked Modified for the second write.
                        foreach (DataRow userLayoutFieldRow in (dataGridView1.DataSource as DataTable).Rows)
                        {
                            if (nextFieldId == userLayoutFieldRow["FieldId"].ToString())
                            {
                                string lastAction = fieldsChangedByColumns[nextFieldId];
                                switch (lastAction)
                                {
                                    case "Update":
                                        userLayoutFieldRow.SetModified();
                                        break;
                                }

                                break;
                            }
                        }
                    }

                    ApplicationObjects.SchoolDatabase.DataTableUpdate(dbAdapter, (dataGridView1.DataSource as DataTable), false);

                    //Then do the insert operations
                    foreach (string nextFieldId in fieldsChangedByColumns.Keys)
                    {
                        // Only rows recorded as "Insert" are marked Added for the final write.
                        foreach (DataRow userLayoutFieldRow in (dataGridView1.DataSource as DataTable).Rows)
                        {
                            if (nextFieldId == userLayoutFieldRow["FieldId"].ToString())
                            {
                                string lastAction = fieldsChangedByColumns[nextFieldId];
                                switch (lastAction)
                                {
                                    case "Insert":
                                        userLayoutFieldRow.SetAdded();
                                        break;
                                }

                                break;
                            }
                        }
                    }

                    ApplicationObjects.SchoolDatabase.DataTableUpdate(dbAdapter, (dataGridView1.DataSource as DataTable), false);
                }

                // Deleted field rows are no longer in the grid table, so the missing fields are
                // added back as unselected rows.
                if (updatedFields)
                {
                    //The userLayoutFields refs. needs to be updated here
                    ResetUserLayoutFields();
                }

                // A deleted layout's cached fields are dropped. Otherwise the grid table is cached
                // under the layout ID so FillGrid can reuse it.
                if (deleted)
                {
                    userLayoutFields.Remove(id);
                }
                else
                {
                    userLayoutFields[id] = (dataGridView1.DataSource as DataTable);
                }

                // Clears the change flag once both tables are written, and redraws the grid.
                gdbControl1.Changed = false;
                dataGridView1.Invalidate();
            }
        }
        catch (Exception ex)
        {
            ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Error, ExceptionLoggingEnum.LoggingVerbosity.Default);
        }

        return true;
    }

    /// <summary>
    /// Adds an unselected row for every template field whose FieldId no longer appears in the grid
    /// table. The ID is copied from the first grid row, or -1 when that ID is null or the table is
    /// empty. The rows are accepted afterwards so a later save does not insert them.
    /// </summary>
    private void ResetUserLayoutFields()
    {
        // A copy of the template is walked, so blankULF itself is never changed.
        foreach (DataRow nextBlankRow in blankULF.Copy().Rows)
        {
            bool fieldFound = false;
            int idToUse = -1;
            foreach (DataRow nextRow in (dataGridView1.DataSource as DataTable).Rows)
            {
                if (idToUse == -1 && (dataGridView1.DataSource as DataTable).Rows[0]["ID"] != DBNull.Value)
                {
                    idToUse = Convert.ToInt32((dataGridView1.DataSource as DataTable).Rows[0]["ID"]);
                }

                if (nextBlankRow["FieldId"].ToString() == nextRow["FieldId"].ToString())
                {
                    //The Field exist, so it will be used for updates
                    fieldFound = true;
                    break;
                }
            }

            if (fieldFound == false)
            {
                //A new field, has been added fill in the data
                DataRow dr = (dataGridView1.DataSource as DataTable).NewRow();
                dr["Field Description"] = nextBlankRow["Field Description"];
                dr["Field Name"] = nextBlankRow["Field Name"];
                dr["Table/System"] = nextBlankRow["Table/System"];
                dr["RecordType"] = nextBlankRow["RecordType"];
                dr["Sequence"] = System.DBNull.Value;
                dr["ID"] = idToUse;
                dr["FIELDID"] = nextBlankRow["FIELDID"];
                dr["NullEmptyCheck"] = 1;
                (dataGridView1.DataSource as DataTable).Rows.Add(dr);
            }
        }

        if ((dataGridView1.DataSource as DataTable).HasChanges())
        {
            (dataGridView1.DataSource as DataTable).AcceptChanges();
        }
    }

    /// <summary>Updates the select button text.</summary>
    private void UpdateSelectButtonText()
    {
        // Shows the deselect caption when the current row is selected and the select caption
        // otherwise, keeping the accessible name the same. Nothing changes when there is no
        // current row.
        if (dataGridView1.CurrentRow != null)
        {
            if (Convert.ToBoolean(dataGridView1.CurrentRow.Cells[0].Value) == true)
            {
                buttonSelect.Text = ApplicationObjects.DataDictionary.GetText("*.L.DESELECTBUTTON");
                buttonSelect.AccessibleName = ApplicationObjects.DataDictionary.GetText("*.L.DESELECTBUTTON");
            }
            else
            {
                buttonSelect.Text = ApplicationObjects.DataDictionary.GetText("*.L.SELECTBUTTON");
                buttonSelect.AccessibleName = ApplicationObjects.DataDictionary.GetText("*.L.SELECTBUTTON");
            }
        }
    }

    /// <summary>
    /// Called after a row's checkbox has flipped, with added true when it is now selected. Under
    /// defaultSort, grid and DataTable row orders match, so rowIndex addresses the table directly.
    /// Under any other sort the same changes go through the grid cells instead. Adding gives the
    /// row the maximum Sequence of its record type plus one, or 1 when none is set.
    /// </summary>
    private void ResequenceData(int rowIndex, bool added)
    {
        if ((dataGridView1.DataSource as DataTable).DefaultView.Sort == defaultSort)
        {
            //Reorder for sort by RecordType, FieldDescription
            if (added)
            {
                checkedItems++;
                var resultQuery = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", string.Format("RecordType = '{0}'", dataGridView1.Rows[rowIndex].Cells["RecordType"].Value.ToString()));
                int temporalsequence = DBNull.Value.Equals(resultQuery) ? 1 : Convert.ToInt32(resultQuery) + 1;
                (dataGridView1.DataSource as DataTable).Rows[rowIndex]["Sequence"] = temporalsequence;
                (dataGridView1.DataSource as DataTable).Rows[rowIndex]["NullEmptyCheck"] = 0;
            }
            else
            {
                // Removing clears the row's number and closes the gap within its record type. For
                // example, with 'P' at 1, 2, 3, 4 and 2 removed, 3 becomes 2 and 4 becomes 3.
                int temporalsequence = Convert.ToInt32((dataGridView1.DataSource as DataTable).Rows[rowIndex]["Sequence"]);
                (dataGridView1.DataSource as DataTable).Rows[rowIndex]["Sequence"] = System.DBNull.Value;
                (dataGridView1.DataSource as DataTable).Rows[rowIndex]["NullEmptyCheck"] = 1;
                checkedItems--;
                // checkedItems has already been decremented. With three fields still selected it
                // is 4, so a removed number of 2 passes this test and the shift runs.
                if (temporalsequence <= checkedItems)
                {
                    foreach (DataRow resequenceRow in (dataGridView1.DataSource as DataTable).Rows)
                    {
                        if (resequenceRow["Sequence"] != DBNull.Value && Convert.ToInt32(resequenceRow["Sequence"]) > temporalsequence && Equals(resequenceRow["RecordType"], (dataGridView1.DataSource as DataTable).Rows[rowIndex]["RecordType"]))
                        {
                            resequenceRow["Sequence"] = Convert.ToInt32(resequenceRow["Sequence"]) - 1;
                        }
                    }
                }
            }
        }
        else
        {
            //Reorder for sort by NullEmptyCheck asc, RecordType asc, Sequence asc, Field Description asc
            if (added)
            {
                checkedItems++;
                // Same numbering as the branch above, computed on the table, but written through
                // the grid cells because grid rows no longer follow the table's row order.
                var resultQuery = (dataGridView1.DataSource as DataTable).Compute("max(sequence)", string.Format("RecordType = '{0}'", dataGridView1.Rows[rowIndex].Cells["RecordType"].Value.ToString()));
                int temporalsequence = DBNull.Value.Equals(resultQuery) ? 1 : Convert.ToInt32(resultQuery) + 1;
                dataGridView1.Rows[rowIndex].Cells["Sequence"].Value = temporalsequence;
                dataGridView1.Rows[rowIndex].Cells["NullEmptyCheck"].Value = 0;
            }
            else
            {
                int temporalsequence = Convert.ToInt32(dataGridView1.Rows[rowIndex].Cells["Sequence"].Value);
                dataGridView1.Rows[rowIndex].Cells["Sequence"].Value = System.DBNull.Value;
                dataGridView1.Rows[rowIndex].Cells["NullEmptyCheck"].Value = 1;
                checkedItems--;
                // The shift test and the rule of closing the gap within the record type are the
                // same as in the branch above.
                if (temporalsequence <= checkedItems)
                {
                    foreach (DataGridViewRow resequenceRow in dataGridView1.Rows)
                    {
                        if (resequenceRow.Cells["Sequence"].Value != null && resequenceRow.Cells["Sequence"].Value != DBNull.Value && Convert.ToInt32(resequenceRow.Cells["Sequence"].Value) > temporalsequence && Equals(resequenceRow.Cells["RecordType"].Value, dataGridView1.Rows[rowIndex].Cells["RecordType"].Value))
                        {
                            resequenceRow.Cells["Sequence"].Value = Convert.ToInt32(resequenceRow.Cells["Sequence"].Value) - 1;
                        }
                    }
                }
            }

            dataGridView1.CurrentCell = null;
            dataGridView1.CurrentCell = dataGridView1.Rows[rowIndex].Cells[0];
        }    // Force the form to reposition

        // Clearing and reassigning the current cell makes the grid move to the toggled row. The
        // refresh calls then redraw the changed sequence values.
        dataGridView1.CurrentCell = null;
        dataGridView1.CurrentCell = dataGridView1.Rows[rowIndex].Cells[0];
        dataGridView1.RefreshEdit();
        dataGridView1.Refresh();
        dataGridView1.Invalidate();
    }

    #endregion Helpers for screen & calculation display.

    /// <summary>Clean up any resources being used.</summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.buttonSelect = new System.Windows.Forms.Button();
        this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        this.label1 = new System.Windows.Forms.Label();
        this.gEditBoxFormatCode = new GEditBox();
        this.label2 = new System.Windows.Forms.Label();
        this.gEditBoxFormatDescription = new GEditBox();
        this.gdbControl1 = new GDBControl();
        this.dataGridView1 = new System.Windows.Forms.DataGridView();
        this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
        this.buttonResequence = new System.Windows.Forms.Button();
        this.buttonSelectAll = new System.Windows.Forms.Button();
        this.buttonDeselectAll = new System.Windows.Forms.Button();
        this.tableLayoutPanel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
        this.tableLayoutPanel2.SuspendLayout();
        this.SuspendLayout();
        // 
        // buttonSelect
        // 
        this.buttonSelect.AutoSize = true;
        this.buttonSelect.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.buttonSelect.Location = new System.Drawing.Point(82, 3);
        this.buttonSelect.MinimumSize = new System.Drawing.Size(100, 28);
        this.buttonSelect.Name = "buttonSelect";
        this.buttonSelect.Size = new System.Drawing.Size(100, 28);
        this.buttonSelect.TabIndex = 0;
        this.buttonSelect.Tag = "*.L.SELECTBUTTON";
        this.buttonSelect.Text = "#Select#";
        this.buttonSelect.UseVisualStyleBackColor = true;
        this.buttonSelect.Click += new System.EventHandler(this.ButtonSelect_Click);
        // 
        // tableLayoutPanel1
        // 
        this.tableLayoutPanel1.ColumnCount = 4;
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
        this.tableLayoutPanel1.Controls.Add(this.gEditBoxFormatCode, 1, 0);
        this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
        this.tableLayoutPanel1.Controls.Add(this.gEditBoxFormatDescription, 1, 1);
        this.tableLayoutPanel1.Controls.Add(this.gdbControl1, 0, 4);
        this.tableLayoutPanel1.Controls.Add(this.dataGridView1, 0, 2);
        this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 3);
        this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
        this.tableLayoutPanel1.Name = "tableLayoutPanel1";
        this.tableLayoutPanel1.RowCount = 3;
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel1.Size = new System.Drawing.Size(589, 370);
        this.tableLayoutPanel1.TabIndex = 2;
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.label1.Location = new System.Drawing.Point(3, 0);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(147, 26);
        this.label1.TabIndex = 0;
        this.label1.Text = "*.F.FORMAT_CODE";
        this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // gEditBoxFormatCode
        // 
        this.gEditBoxFormatCode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
        this.gEditBoxFormatCode.ChangedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
        this.gEditBoxFormatCode.DecimalPlaces = 0;
        this.gEditBoxFormatCode.Dock = System.Windows.Forms.DockStyle.Fill;
        this.gEditBoxFormatCode.EndDate = null;
        this.gEditBoxFormatCode.Location = new System.Drawing.Point(156, 3);
        this.gEditBoxFormatCode.MaximumValue = null;
        this.gEditBoxFormatCode.MinimumValue = null;
        this.gEditBoxFormatCode.Name = "gEditBoxFormatCode";
        this.gEditBoxFormatCode.NegativeColor = System.Drawing.Color.Red;
        this.gEditBoxFormatCode.PositiveColor = System.Drawing.SystemColors.WindowText;
        this.gEditBoxFormatCode.Required = true;
        this.gEditBoxFormatCode.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
        this.gEditBoxFormatCode.Size = new System.Drawing.Size(29, 20);
        this.gEditBoxFormatCode.StartDate = null;
        this.gEditBoxFormatCode.TabIndex = 1;
        this.gEditBoxFormatCode.Tag = "*.F.FORMAT_CODE";
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
        this.label2.Location = new System.Drawing.Point(3, 26);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(147, 26);
        this.label2.TabIndex = 2;
        this.label2.Text = "*.F.FORMAT_DESCRIPTION";
        this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // gEditBoxFormatDescription
        // 
        this.gEditBoxFormatDescription.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
        this.gEditBoxFormatDescription.ChangedColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
        this.tableLayoutPanel1.SetColumnSpan(this.gEditBoxFormatDescription, 3);
        this.gEditBoxFormatDescription.DecimalPlaces = 0;
        this.gEditBoxFormatDescription.EndDate = null;
        this.gEditBoxFormatDescription.Location = new System.Drawing.Point(156, 29);
        this.gEditBoxFormatDescription.MaximumValue = null;
        this.gEditBoxFormatDescription.MinimumValue = null;
        this.gEditBoxFormatDescription.Name = "gEditBoxFormatDescription";
        this.gEditBoxFormatDescription.NegativeColor = System.Drawing.Color.Red;
        this.gEditBoxFormatDescription.PositiveColor = System.Drawing.SystemColors.WindowText;
        this.gEditBoxFormatDescription.Required = true;
        this.gEditBoxFormatDescription.RequiredColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
        this.gEditBoxFormatDescription.Size = new System.Drawing.Size(331, 20);
        this.gEditBoxFormatDescription.StartDate = null;
        this.gEditBoxFormatDescription.TabIndex = 3;
        this.gEditBoxFormatDescription.Tag = "*.F.FORMAT_DESCRIPTION";
        // 
        // gdbControl1
        // 
        this.gdbControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
        this.gdbControl1.ButtonCaptionAdd = "*.L.ADDBUTTON(1)";
        this.gdbControl1.ButtonCaptionDelete = "*.L.DELETEBUTTON(1)";
        this.gdbControl1.ButtonCaptionRetrieve = "*.L.RETRIEVEBUTTON(1)";
        this.gdbControl1.ButtonCaptionSave = "*.L.SAVEBUTTON";
        this.gdbControl1.ButtonUseDefaultAdd = false;
        this.gdbControl1.ButtonUseDefaultDelete = false;
        this.gdbControl1.ButtonUseDefaultRetrieve = false;
        this.gdbControl1.ButtonUseDefaultSave = false;
        this.tableLayoutPanel1.SetColumnSpan(this.gdbControl1, 4);
        this.gdbControl1.Location = new System.Drawing.Point(157, 314);
        this.gdbControl1.MinimumSize = new System.Drawing.Size(274, 52);
        this.gdbControl1.Name = "gdbControl1";
        this.gdbControl1.Size = new System.Drawing.Size(274, 53);
        this.gdbControl1.TabIndex = 6;
        this.gdbControl1.Adding += new System.EventHandler<System.ComponentModel.CancelEventArgs>(this.GDBControl1_Adding);
        this.gdbControl1.Added += new System.EventHandler<System.EventArgs>(this.GDBControl1_Added);
        this.gdbControl1.Deleted += new System.EventHandler<System.EventArgs>(this.GDBControl1_Deleted);
        this.gdbControl1.Saving += new System.EventHandler<System.ComponentModel.CancelEventArgs>(this.GDBControl1_Saving);
        this.gdbControl1.Saved += new System.EventHandler<System.EventArgs>(this.GDBControl1_Saved);
        this.gdbControl1.Retrieve += new System.EventHandler<System.ComponentModel.CancelEventArgs>(this.GDBControl1_Retrieve);
        this.gdbControl1.Moving += new System.EventHandler<DBCtrlMovingEventArgs>(this.GDBControl1_Moving);
        this.gdbControl1.Moved += new System.EventHandler<EventArgs>(this.GDBControl1_Moved);
        // 
        // dataGridView1
        // 
        this.dataGridView1.AllowUserToAddRows = false;
        this.dataGridView1.AllowUserToDeleteRows = false;
        this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
        this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.tableLayoutPanel1.SetColumnSpan(this.dataGridView1, 4);
        this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dataGridView1.Location = new System.Drawing.Point(3, 55);
        this.dataGridView1.Name = "dataGridView1";
        this.dataGridView1.ReadOnly = true;
        this.dataGridView1.Size = new System.Drawing.Size(583, 216);
        this.dataGridView1.TabIndex = 4;
        this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView1_CellContentClick);
        this.dataGridView1.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView1_CellMouseClick);
        this.dataGridView1.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.DataGridView1_RowPostPaint);
        // 
        // tableLayoutPanel2
        // 
        this.tableLayoutPanel2.ColumnCount = 6;
        this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 4);
        this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.tableLayoutPanel2.Controls.Add(this.buttonResequence, 4, 0);
        this.tableLayoutPanel2.Controls.Add(this.buttonSelectAll, 2, 0);
        this.tableLayoutPanel2.Controls.Add(this.buttonDeselectAll, 3, 0);
        this.tableLayoutPanel2.Controls.Add(this.buttonSelect, 1, 0);
        this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 277);
        this.tableLayoutPanel2.Name = "tableLayoutPanel2";
        this.tableLayoutPanel2.RowCount = 1;
        this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tableLayoutPanel2.Size = new System.Drawing.Size(583, 31);
        this.tableLayoutPanel2.TabIndex = 5;
        // 
        // buttonResequence
        // 
        this.buttonResequence.AutoSize = true;
        this.buttonResequence.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.buttonResequence.Location = new System.Drawing.Point(400, 3);
        this.buttonResequence.MinimumSize = new System.Drawing.Size(100, 28);
        this.buttonResequence.Name = "buttonResequence";
        this.buttonResequence.Size = new System.Drawing.Size(100, 28);
        this.buttonResequence.TabIndex = 3;
        this.buttonResequence.Tag = "*.L.RESEQUENCEBUTTON";
        this.buttonResequence.Text = "#Resequence#";
        this.buttonResequence.UseVisualStyleBackColor = true;
        this.buttonResequence.Click += new System.EventHandler(this.ButtonResequence_Click);
        // 
        // buttonSelectAll
        // 
        this.buttonSelectAll.AutoSize = true;
        this.buttonSelectAll.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.buttonSelectAll.Location = new System.Drawing.Point(188, 3);
        this.buttonSelectAll.MinimumSize = new System.Drawing.Size(100, 28);
        this.buttonSelectAll.Name = "buttonSelectAll";
        this.buttonSelectAll.Size = new System.Drawing.Size(100, 28);
        this.buttonSelectAll.TabIndex = 1;
        this.buttonSelectAll.Tag = "*.L.SELECTALLBUTTON";
        this.buttonSelectAll.Text = "#Select All#";
        this.buttonSelectAll.UseVisualStyleBackColor = true;
        this.buttonSelectAll.Click += new System.EventHandler(this.ButtonSelectAll_Click);
        // 
        // buttonDeselectAll
        // 
        this.buttonDeselectAll.AutoSize = true;
        this.buttonDeselectAll.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.buttonDeselectAll.Location = new System.Drawing.Point(294, 3);
        this.buttonDeselectAll.MinimumSize = new System.Drawing.Size(100, 28);
        this.buttonDeselectAll.Name = "buttonDeselectAll";
        this.buttonDeselectAll.Size = new System.Drawing.Size(100, 28);
        this.buttonDeselectAll.TabIndex = 2;
        this.buttonDeselectAll.Tag = "*.L.DESELECTALLBUTTON";
        this.buttonDeselectAll.Text = "#Deselect All#";
        this.buttonDeselectAll.UseVisualStyleBackColor = true;
        this.buttonDeselectAll.Click += new System.EventHandler(this.ButtonDeselectAll_Click);
        // 
        // FileFormats
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.tableLayoutPanel1);
        this.Name = "FileFormats";
        this.Size = new System.Drawing.Size(589, 370);
        this.Load += new System.EventHandler(this.FileFormats_Load);
        this.tableLayoutPanel1.ResumeLayout(false);
        this.tableLayoutPanel1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
        this.tableLayoutPanel2.ResumeLayout(false);
        this.tableLayoutPanel2.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion Component Designer generated code
}
}
