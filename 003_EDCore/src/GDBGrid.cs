using DradaVia.ED.Gov;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>Data-bound grid control of the GToolkit19.</summary>
    /// <description>
    ///     <para>The GDBGrid extends DataGridView and includes functionality specific to the GToolkit19 framework.</para>
    /// </description>
    public class GDBGrid : DataGridView
    {
        private DataTable data;      // The DataTable associated with this grid.
        private DataView view;       // The DataView associated with this grid.
        private string sql;          // The filter for the grid.
        /// <summary>
        /// When true, every generated column is hidden and recorded as Exclude, and right-click
        /// menus are turned off.
        /// </summary>
        private bool hideall;   // Used to determine if all the columns of the underlying table should or should not be visible.
        private bool processrightclick;
        private DataGridCell hoverCell; // Keeps track of the cell that is in focus.
        /// <summary>
        /// Set by each non-null Data load. The next completed binding resets it and does the
        /// one-time resize.
        /// </summary>
        private bool resizeColumns;
        /// <summary>
        /// Once double buffering is on, it is never turned off again.
        /// </summary>
        private bool doubleBufferOn;
        /// <summary>
        /// True when any column carries an AutoSizeMode. The later resize then fits all cells
        /// instead of headers only.
        /// </summary>
        private bool hasCustomSizes;
        /// <summary>
        /// Columns whose SSN or PhoneNumber format is applied in CellFormatting, keyed by column
        /// name. Entries are not removed when Data changes.
        /// </summary>
        private Dictionary<string, GridEnum.StandardFormat> columnFormat = new Dictionary<string, GridEnum.StandardFormat>();
        protected Dictionary<string, GridEnum.StandardFormat> ColumnFormat { get => columnFormat; set => columnFormat = value; }

        // Sets or gets the visibility option of specific columns.
        private Dictionary<string, GridEnum.VisibilityOptions> columnVisibility = new Dictionary<string, GridEnum.VisibilityOptions>();
        /// <summary>
        /// Exclude keeps a column hidden through Show All Columns. Invisible marks a column the
        /// user hid, which Show All Columns brings back.
        /// </summary>
        protected Dictionary<string, GridEnum.VisibilityOptions> ColumnVisibility { get => columnVisibility; set => columnVisibility = value; }

        /// <summary>
        ///     <para>
        ///         <note type="caution">
        ///             It is important to note that no design time properties as well as events are available for 
        ///             the GDBGrid.  This is due to a possible bug in Visual Studio 2005 whereby the quickest
        ///             way to pop open the GDBGrid inside the IDE will crash the IDE.
        ///         </note>
        ///     </para>
        /// </summary>
        public GDBGrid()
        {
            // Initialize the component to be the very best it can be!
            InitializeComponent();

            // Initialize the member data...
            view = new DataView();
            // view must exist before this, since the SQL setter binds the grid to it. With Data
            // still null the grid starts empty.
            this.SQL = string.Empty;
            hideall = false;
            processrightclick = true;

            // Finish updating the properties for this GControl...
            SetupDataGridView();

            // Setup the context menus...
            this.SetupContextMenuStrips();

            // Add our processing for the PreviewKeyDown event...
            this.PreviewKeyDown += HotKey_PreviewKeyDown;
            this.KeyDown += GDBGrid_KeyDown;
            this.EnableResizeHotKeys(true);
        }

        /// <summary>
        ///     Creates an instance of the GDBGrid.  For simple data sets...
        ///     <para>
        ///         <note type="caution">
        ///             It is important to note that no design time properties as well as events are available for 
        ///             the GDBGrid.  This is due to a possible bug in Visual Studio 2005 whereby the quickest
        ///             way to pop open the GDBGrid inside the IDE will crash the IDE.
        ///         </note>
        ///     </para>
        /// </summary>
        /// <param name="dataTable">The DataTable on which to build the grid.</param>
        public GDBGrid(DataTable dataTable, string sqlQuery, bool hideAll, bool processRightClick)
        {
            InitializeComponent();

            // init
            view = new DataView(Data);

            // Set our properties...
            Data = dataTable;
            // Set after Data, because the filter is applied to a view of the new table.
            SQL = sqlQuery;
            // Keep hideall assigned after Data. Set earlier, AddDataGridViewColumn would already
            // record each column, and the Add in SetupDataGridView would throw on the duplicate
            // key.
            hideall = hideAll;
            processrightclick = processRightClick;

            // Finish updating the properties for this GControl...
            SetupDataGridView();

            // Setup the context menus...
            SetupContextMenuStrips();

            // Add our processing for the PreviewKeyDown event...
            this.PreviewKeyDown += HotKey_PreviewKeyDown;
            this.KeyDown += GDBGrid_KeyDown;
            this.EnableResizeHotKeys(true);
        }

        /// <summary>
        ///     A custom event for notification when row columns that were programatically created
        ///     are checked.
        /// </summary>
        public event EventHandler Grid_CheckBox;

        /// <summary>Gets or sets the DataTable for data".</summary> 
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataTable Data
        {
            get
            {
                return data;
            }
            set
            {
                // We generate the columns - not the great framework
                AutoGenerateColumns = false;
                Columns.Clear();

                // Set our member data table...
                data = value;

                // init the grid's associated dataview...
                view = new DataView(data);

                // Copy over the view from the datatable sort...
                if (data != null) view.Sort = data.DefaultView.Sort;

                // Each load returns to cell selection, so callers that want row selection must set
                // it after Data.
                SelectionMode = DataGridViewSelectionMode.CellSelect;
                this.SuspendLayout();
                // Resizing stays off while loading. DataBindingComplete turns it back on after the
                // first reset.
                RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

                hasCustomSizes = false;
                MethodInfo mi = null;
                // AddDataGridViewColumn<T> is closed for each column type by reflection, once per
                // load, and cached here.
                Dictionary<Type, MethodInfo> miDict = new Dictionary<Type, MethodInfo>();
                // With null data no columns are built and the grid is emptied.
                foreach (DataColumn col in data?.Columns ?? new DataTable().Columns)
                {
                    DataGridViewColumn gridcol = null;
                    // CustomColumnType wins over DictionaryControlType. Either must be a Type
                    // deriving from DataGridViewColumn with a public parameterless constructor, or
                    // MakeGenericMethod throws.
                    if (col.ExtendedProperties.ContainsKey("CustomColumnType"))
                    {
                        if (!miDict.ContainsKey((Type)col.ExtendedProperties["CustomColumnType"]))
                        {
                            mi = mi ?? GetType().GetMethod("AddDataGridViewColumn", BindingFlags.Instance | BindingFlags.NonPublic);
                            miDict[(Type)col.ExtendedProperties["CustomColumnType"]] = mi.MakeGenericMethod(new Type[] { (Type)col.ExtendedProperties["CustomColumnType"] });
                        }
                        gridcol = (DataGridViewColumn)miDict[(Type)col.ExtendedProperties["CustomColumnType"]].Invoke(this, new object[] { col });
                    }
                    else if (col.ExtendedProperties.ContainsKey("DictionaryControlType"))
                    {
                        // The four known types are called directly. Any other type goes through
                        // the reflection cache.
                        if ((Type)col.ExtendedProperties["DictionaryControlType"] == typeof(DataGridViewTextBoxColumn))
                        {
                            gridcol = AddDataGridViewColumn<DataGridViewTextBoxColumn>(col);
                        }
                        else if ((Type)col.ExtendedProperties["DictionaryControlType"] == typeof(DataGridViewGComboBoxColumn))
                        {
                            gridcol = AddDataGridViewColumn<DataGridViewGComboBoxColumn>(col);
                        }
                        else if ((Type)col.ExtendedProperties["DictionaryControlType"] == typeof(DataGridViewGEditBoxColumn))
                        {
                            gridcol = AddDataGridViewColumn<DataGridViewGEditBoxColumn>(col);
                        }
                        else if ((Type)col.ExtendedProperties["DictionaryControlType"] == typeof(DataGridViewCheckBoxColumn))
                        {
                            gridcol = AddDataGridViewColumn<DataGridViewCheckBoxColumn>(col);
                        }
                        else
                        {
                            if (!miDict.ContainsKey((Type)col.ExtendedProperties["DictionaryControlType"]))
                            {
                                mi = mi ?? GetType().GetMethod("AddDataGridViewColumn", BindingFlags.Instance | BindingFlags.NonPublic);
                                miDict[(Type)col.ExtendedProperties["DictionaryControlType"]] = mi.MakeGenericMethod(new Type[] { (Type)col.ExtendedProperties["DictionaryControlType"] });
                            }
                            gridcol = (DataGridViewColumn)miDict[(Type)col.ExtendedProperties["DictionaryControlType"]].Invoke(this, new object[] { col });
                        }
                    }
                    else
                    {
                        // Without hints, a bool column becomes a check box and every other column
                        // becomes text.
                        if (col.DataType == typeof(bool))
                        {
                            gridcol = AddDataGridViewColumn<DataGridViewCheckBoxColumn>(col);
                        }
                        else
                        {
                            gridcol = AddDataGridViewColumn<DataGridViewTextBoxColumn>(col);
                        }
                    }

                    // CustomFormatType wins over StandardFormatType and is used as a .NET format
                    // string.
                    if (col.ExtendedProperties.ContainsKey("CustomFormatType"))
                    {
                        gridcol.DefaultCellStyle.Format = col.ExtendedProperties["CustomFormatType"].ToString();
                    }
                    else if (col.ExtendedProperties.ContainsKey("StandardFormatType"))
                    {
                        switch ((GridEnum.StandardFormat)col.ExtendedProperties["StandardFormatType"])
                        {
                            // SSN and phone numbers can't be shown with a format string, so they
                            // are recorded here and formatted in CellFormatting.
                            case GridEnum.StandardFormat.SSN:
                            case GridEnum.StandardFormat.PhoneNumber:
                                if (ColumnFormat.ContainsKey(col.ColumnName))
                                    ColumnFormat[col.ColumnName] = (GridEnum.StandardFormat)col.ExtendedProperties["StandardFormatType"];
                                else
                                    ColumnFormat.Add(col.ColumnName, (GridEnum.StandardFormat)col.ExtendedProperties["StandardFormatType"]);
                                break;
                            case GridEnum.StandardFormat.ShortDate:
                                // "d" is the short date pattern of the current culture.
                                gridcol.DefaultCellStyle.Format = "d";
                                break;
                            case GridEnum.StandardFormat.Time:
                                gridcol.DefaultCellStyle.Format = "T";
                                break;
                            case GridEnum.StandardFormat.MonthYear:
                                // In a custom format the slash becomes the current culture's date
                                // separator.
                                gridcol.DefaultCellStyle.Format = "MM/yyyy";
                                break;
                            case GridEnum.StandardFormat.DateTime:
                                gridcol.DefaultCellStyle.Format = "G";
                                break;
                            case GridEnum.StandardFormat.CurrencyNoPennies:
                                // No decimals: 1234.56 shows as $1,235 under en-US.
                                gridcol.DefaultCellStyle.Format = "C0";
                                break;
                            case GridEnum.StandardFormat.CurrencyPennies:
                                gridcol.DefaultCellStyle.Format = "C2";
                                break;
                            case GridEnum.StandardFormat.Decimal:
                                // "N" uses the culture's number decimals and group separators:
                                // 1234.5 shows as 1,234.50 under en-US.
                                gridcol.DefaultCellStyle.Format = "N";
                                break;
                        }
                    }

                    // Any column with its own AutoSizeMode switches the later resize to fit all
                    // cells.
                    if (col.ExtendedProperties.ContainsKey("AutoSizeMode"))
                    {
                        hasCustomSizes = true;
                        gridcol.AutoSizeMode = (DataGridViewAutoSizeColumnMode)col.ExtendedProperties["AutoSizeMode"];
                    }
                    else
                    {
                        // None keeps the width the one-time resize gives and lets the user resize
                        // the column.
                        gridcol.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    }
                }

                // if this is the data load - initailize the behaviors...
                if (value != null)
                {
                    resizeColumns = true;
                    RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                    // Row headers stay hidden until DataBindingComplete shows them.
                    RowHeadersVisible = false;

                    // To get around the "Sorting is not supported" bug we convert back to datatable and then set the datasource
                    DataTable table = view.ToTable();
                    // Keeps the order on the copy's own view, which is what the grid binds to.
                    table.DefaultView.Sort = view.Sort;
                    DataSource = table;
                }
                // Update the context menus...
                this.ResumeLayout();
                // Every load builds new strips, so an override runs again on each load.
                SetupContextMenuStrips();
            }
        }

        /// <summary>Gets or sets the grid filter.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SQL
        {
            get
            {
                // Return our privately held filter...
                return sql;
            }
            set
            {
                // Hold onto our SQL...
                sql = value;

                // Check to see if we must apply this filter...
                if (value == string.Empty)
                {
                    if (view.Table != Data) view.Table = Data;
                    view.RowFilter = string.Empty;
                    view.Sort = string.Empty;
                    // Binds the view of Data in place of the copy bound by the Data setter.
                    DataSource = view;

                    foreach (DataGridViewColumn col in this.Columns)
                    {
                        // Programmatic sort lets columns be selected in ColumnHeaderSelect mode.
                        // Sorting then happens only through Sort calls.
                        col.SortMode = DataGridViewColumnSortMode.Programmatic;
                    }
                }
                else
                {
                    try
                    {
                        string selectedSql = SQL;
                        string selectedorderBy = string.Empty;
                        // Check for our additional "Order By" clause...
                        if (SQL.ToUpper().Contains("ORDER BY "))
                        {
                            selectedSql = SQL.Substring(0, SQL.ToUpper().IndexOf("ORDER BY "));
                            selectedorderBy = SQL.Substring(SQL.ToUpper().IndexOf("ORDER BY ") + "ORDER BY ".Length);
                        }

                        if (view.Table != Data) view.Table = Data;

                        // RowFilter takes a DataColumn expression, not SQL. Bad text throws here;
                        // the exception is logged and DataSource stays as it was.
                        view.RowFilter = selectedSql;
                        view.Sort = selectedorderBy;

                        DataSource = view;

                        foreach (DataGridViewColumn col in this.Columns)
                        {
                            col.SortMode = DataGridViewColumnSortMode.Programmatic;
                        }
                    }
                    catch (Exception e)
                    {
                        ApplicationObjects.Logger?.LogException(e,
                                                                          true,
                                                                          ExceptionLoggingEnum.ExceptionType.Error,
                                                                          ExceptionLoggingEnum.LoggingVerbosity.Default);
                    }
                }
            }
        }

        /// <summary>Returns the first visible column on the physical grid.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int FirstVisibleColumn
        {
            get
            {
                // Needs a visible column, because GetFirstColumn returns null when there is none.
                return this.Columns.GetFirstColumn(DataGridViewElementStates.Visible).Index;
            }
        }

        /// <summary>Returns the last visible column on the physical grid.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int LastVisibleColumn
        {
            get
            {
                // Needs a visible column, because GetLastColumn returns null when there is none.
                return this.Columns.GetLastColumn(DataGridViewElementStates.Visible, DataGridViewElementStates.None).Index;
            }
        }

        /// <summary>Gets or sets the ContextMenuStrip that will be used for a single column radio selection.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ContextMenuStrip ContextMenuSingleSelect { set; get; }

        /// <summary>Gets or sets the ContextMenuStrip that will be used for a multiple column selection.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ContextMenuStrip ContextMenuMultiSelect { set; get; }

        /// <summary>Gets or sets the ContextMenuStrip that will be used for a full selection.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ContextMenuStrip ContextMenuSelect { set; get; }

        /// <summary>
        ///     Gets or sets the ContextMenuStrip that will be used when we only selected a single
        ///     single row for processing.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ContextMenuStrip ContextMenuSingleRow { set; get; }

        /// <summary>
        ///     Gets or sets the ContextMenuStrip to be used when multiple rows have been selected
        ///     for processing.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ContextMenuStrip ContextMenuMultiRow { set; get; }

        /// <summary>Gets the DataGridCell instance for the current mouse focus cell.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected DataGridCell HoverCell { get { return hoverCell; } }

        /// <summary>
        /// The Data setter finds this method by its name through reflection, so renaming it breaks
        /// column creation.
        /// </summary>
        protected T AddDataGridViewColumn<T>(DataColumn col) where T : DataGridViewColumn, new()
        {
            T gridcol = new T();
            gridcol.Name = col.ColumnName;
            if (col.ExtendedProperties.ContainsKey("DictionaryItem"))
            {
                gridcol.HeaderText = (string)col.ExtendedProperties["DictionaryItem"];
                ApplicationObjects.DataDictionary.InitField(gridcol, false);
            }
            // Caption falls back to ColumnName when the DataColumn has no caption of its own.
            gridcol.HeaderText = col.Caption;
            gridcol.DataPropertyName = col.ColumnName;
            // Needed for the column selection modes, which DataGridView refuses while any column
            // sorts automatically.
            gridcol.SortMode = DataGridViewColumnSortMode.Programmatic;

            if (hideall)
            {
                // Exclude keeps the column hidden through Show All Columns.
                gridcol.Visible = false;
                ColumnVisibility[gridcol.Name] = GridEnum.VisibilityOptions.Exclude;
            }
            Columns.Add(gridcol);
            return gridcol;
        }

        /// <summary>
        ///     Sets the header label to the new label...
        ///     <para>Returns a true value if the column was changed, false otherwise.</para>
        /// </summary>
        /// <param name="dataFieldName">Field in Data DataTable.</param>
        /// <param name="newFieldName">The new field name.</param>
        /// <returns>True if the column was changed, false otherwise.</returns> 
        public bool SetColLabel(string dataFieldName, string newFieldName)
        {
            // Uses the DataTable ordinal as the grid column index. This matches because the Data
            // setter adds one grid column per DataColumn, in order.
            return this.SetColLabel(this.GetColumnIndex(dataFieldName), newFieldName);
        }

        /// <summary>
        ///     Sets the header label at index to the new label...
        ///     <para>Returns a true value if the column was changed, false otherwise.</para>
        /// </summary>
        /// <param name="index">Index of column.</param>
        /// <param name="newFieldName">The new field name.</param>
        /// <returns>True if the column was changed, false otherwise.</returns> 
        public bool SetColLabel(int index, string newFieldName)
        {
            var retVal = false;
            try
            {
                // -1, an unknown field, leaves the headers unchanged and returns false.
                if (index != -1)
                {
                    // An index past the last column throws ArgumentOutOfRangeException, which the
                    // ArgumentException handler logs. The method then returns false.
                    this.Columns[index].HeaderText = newFieldName;
                    retVal = true;
                }
            }
            catch (ArgumentException e)
            {
                ApplicationObjects.Logger?.LogException(e,
                                                                  true,
                                                                  ExceptionLoggingEnum.ExceptionType.Error,
                                                                  ExceptionLoggingEnum.LoggingVerbosity.Default);
            }
            catch (DuplicateNameException e)
            {
                ApplicationObjects.Logger?.LogException(e,
                                                                  true,
                                                                  ExceptionLoggingEnum.ExceptionType.Error,
                                                                  ExceptionLoggingEnum.LoggingVerbosity.Default);
            }
            return retVal;
        }

        /// <summary>
        ///     <para>Determines the index of the column for which the specified field is
        ///     in the underlying table.</para>
        /// </summary>
        /// <param name="fieldname">The name of the field for which to return the index number.</param>
        /// <returns>Returns the index fo the field within the table being displayed.</returns>
        public int GetColumnIndex(string fieldname)
        {
            int columnIndex = -1;

            // Column names match without regard to case. A null table or an unknown name gives -1.
            if (this.Data != null && this.Data.Columns.Contains(fieldname))
                columnIndex = this.Data.Columns[fieldname].Ordinal;

            return columnIndex;
        }

        /// <summary>Shows the specified field.</summary>
        /// <param name="fieldName">The name of the DataTable field.</param>
        /// <returns>Returns true if the specified column was shown, false otherwise.</returns> 
        public bool ShowColumn(string fieldName)
        {
            int columnIndex = -1;
            bool returnVal = false;

            columnIndex = this.GetColumnIndex(fieldName);
            if (columnIndex != -1)
            {
                this.Columns[columnIndex].Visible = true;
                // Recorded as Visible, so the column is no longer treated as excluded.
                this.ColumnVisibility[this.Columns[columnIndex].Name] = GridEnum.VisibilityOptions.Visible;
                returnVal = true;
            }
            return returnVal;
        }

        /// <summary>
        ///     Shows the specified dataview columns.
        ///     <para>If only the start value is provided, a singgle column is shown.</para>
        /// </summary>
        /// <param name="start">Start column.</param> 
        /// <param name="end">End column.</param> 
        /// <returns>Returns true on success, false otherwise.</returns>
        public bool ShowColumn(int start, int end = -1)
        {
            bool returnVal = false;

            // -1 shows just the start column. A reversed range is logged, and the loop then shows
            // nothing.
            if (end == -1) end = start;
            else if (end < start) ApplicationObjects.Logger.LogCustomException("System Error: Invalid range in GDaoGrid::ShowColumn module.", true, ExceptionLoggingEnum.ExceptionType.Error);

            for (int i = start; i <= end; i++)
            {
                this.Columns[i].Visible = true;
                this.ColumnVisibility[this.Columns[i].Name] = GridEnum.VisibilityOptions.Visible;
            }

            return returnVal;
        }

        /// <summary>Hides the column with the specified fieldname...</summary>
        /// <param name="fieldName">Field to hide.</param>
        /// <returns>Returns true if the specified column was hidden, false otherwise.</returns> 
        public bool HideColumn(string fieldName)
        {
            int columnIndex = -1;
            bool returnVal = false;

            columnIndex = this.GetColumnIndex(fieldName);
            if (columnIndex != -1)
            {
                this.Columns[columnIndex].Visible = false;
                // Exclude means Show All Columns leaves this column hidden.
                this.ColumnVisibility[this.Columns[columnIndex].Name] = GridEnum.VisibilityOptions.Exclude;
                returnVal = true;
            }
            return returnVal;
        }

        /// <summary>
        ///     Hides the specified dataview columns.
        ///     <para>If only the start value is provided, a singgle column is hidden.</para>
        /// </summary> 
        /// <returns>Returns true on success, false otherwise.</returns> 
        /// <param name="start">Start column.</param> 
        /// <param name="end">End column.</param> 
        public bool HideColumn(int start, int end = -1)
        {
            bool returnVal = false;

            if (end == -1) end = start;
            else if (end < start) ApplicationObjects.Logger.LogCustomException("System Error: Invalid range in GDaoGrid::ShowColumn module.", true, ExceptionLoggingEnum.ExceptionType.Error);

            // end is clamped to the last column, but start is not checked.
            for (int i = start; i <= Math.Min(end, this.Columns.Count - 1); i++)
            {
                this.Columns[i].Visible = false;
                this.ColumnVisibility[this.Columns[i].Name] = GridEnum.VisibilityOptions.Exclude;
            }
            return returnVal;
        }

        /// <summary>
        ///     Freezes the specified list of DataGridViewColumns.
        /// </summary>
        /// <param name="collection">
        ///     A List of DataGridViewColumn objects that hold the columns that you want to freeze.
        /// </param>
        public void FreezeColumns(List<DataGridViewColumn> collection)
        {
            // Unfreeze all the columns first.
            foreach (DataGridViewColumn col in this.Columns)
            {
                col.Frozen = false;
                // Every column's back color returns to white, whatever it was before.
                col.DefaultCellStyle.BackColor = Color.White;
            }

            // Then, shuffle the columns over.
            int i = 0;	// current position
            // DataGridView freezes a column together with every column to its left, so the listed
            // columns are moved to the left edge before they are frozen.
            foreach (DataGridViewColumn col in collection)
            {
                int j = col.DisplayIndex;	// what position we need to move to

                foreach (DataGridViewColumn other in this.Columns)
                {
                    if (other.DisplayIndex >= i && other.DisplayIndex < j)
                    {
                        other.DisplayIndex++;
                    }
                }

                col.DisplayIndex = 0;
                i++;
            }

            // After sorting, any column following a frozen column (it will really be
            // to the left of the col that you called Sort with) is also frozen.  So,
            // I loop through the DataGridViewColumns in the collection and set its 
            // Frozen and DefaultCellStyle.BackColor properties to show that.
            foreach (DataGridViewColumn col in collection)
            {
                col.Frozen = true;
                // The gray back color marks frozen columns. The unfreeze above resets it.
                col.DefaultCellStyle.BackColor = Color.WhiteSmoke;
            }
        }

        /// <summary>Handles the KeyDown event when the right-click key is pressed...</summary>
        /// <param name="sender">The DataGridView that is sending the event.</param>
        /// <param name="e">The arguments for the KeyDown event.</param>
        protected virtual void GDBGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // Check the key...
            if (e.KeyCode == Keys.Apps && CurrentCell != null)
            {
                // The Apps key opens the menu a right-click on a header would. In full row
                // selection it opens at the center of the current row's header, otherwise at the
                // current column's header. More than one selected gives the multiple menu.
                if ((sender as DataGridView).SelectionMode == DataGridViewSelectionMode.FullRowSelect)
                {
                    Rectangle rect = (sender as DataGridView).GetCellDisplayRectangle((sender as DataGridView).CurrentCell.OwningRow.HeaderCell.ColumnIndex, (sender as DataGridView).CurrentCell.OwningRow.HeaderCell.RowIndex, false);
                    Point pt = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                    this.ShowRowMenu(pt, SelectedRows.Count > 1);
                }
                else
                {
                    Rectangle rect = (sender as DataGridView).GetCellDisplayRectangle((sender as DataGridView).CurrentCell.OwningColumn.HeaderCell.ColumnIndex, (sender as DataGridView).CurrentCell.OwningColumn.HeaderCell.RowIndex, false);
                    Point pt = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                    this.ShowColumnMenu(pt, SelectedColumns.Count > 1);
                }
            }
        }

        /// <summary>Handles the PreviewKeyDown event to process "hot keys"...</summary>
        /// <param name="sender">The DataGridView that is sending the event.</param> 
        /// <param name="e">The arguments for the PreviewKeyDown event.</param> 
        protected virtual void HotKey_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.Control)
            {
                if ((sender as DataGridView).CurrentCell != null)
                {
                    // Ctrl+L toggles full row selection of the current row, Ctrl+Y does the same
                    // for the current column, and Ctrl+M opens the menu as the Apps key does. The
                    // new mode is chosen from the selection before the switch, and changing
                    // SelectionMode clears the selection.
                    if (e.Control && e.KeyCode == Keys.L)
                    {
                        (sender as DataGridView).SelectionMode = ((sender as DataGridView).CurrentCell.OwningRow.Selected ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect);
                        (sender as DataGridView).CurrentCell.OwningRow.Selected = !(sender as DataGridView).CurrentCell.OwningRow.Selected;
                        // Back in cell selection, the current cell stays selected.
                        if ((sender as DataGridView).SelectionMode == DataGridViewSelectionMode.CellSelect) (sender as DataGridView).CurrentCell.Selected = true;
                    }
                    else if (e.Control && e.KeyCode == Keys.Y)
                    {
                        (sender as DataGridView).SelectionMode = ((sender as DataGridView).CurrentCell.OwningColumn.Selected ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullColumnSelect);
                        (sender as DataGridView).CurrentCell.OwningColumn.Selected = !(sender as DataGridView).CurrentCell.OwningColumn.Selected;
                        if ((sender as DataGridView).SelectionMode == DataGridViewSelectionMode.CellSelect) (sender as DataGridView).CurrentCell.Selected = true;
                    }
                    else if (e.Control && e.KeyCode == Keys.M)
                    {
                        if ((sender as DataGridView).SelectionMode == DataGridViewSelectionMode.FullRowSelect)
                        {
                            Rectangle rect = (sender as DataGridView).GetCellDisplayRectangle((sender as DataGridView).CurrentCell.OwningRow.HeaderCell.ColumnIndex, (sender as DataGridView).CurrentCell.OwningRow.HeaderCell.RowIndex, false);
                            Point pt = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                            this.ShowRowMenu(pt, SelectedRows.Count > 1);
                        }
                        else
                        {
                            Rectangle rect = (sender as DataGridView).GetCellDisplayRectangle((sender as DataGridView).CurrentCell.OwningColumn.HeaderCell.ColumnIndex, (sender as DataGridView).CurrentCell.OwningColumn.HeaderCell.RowIndex, false);
                            Point pt = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                            this.ShowColumnMenu(pt, SelectedColumns.Count > 1);
                        }
                    }
                }
                else if (e.KeyCode == Keys.Apps && (sender as DataGridView).CurrentCell != null)
                {
                    if ((sender as DataGridView).SelectionMode == DataGridViewSelectionMode.FullRowSelect)
                    {
                        Rectangle rect = (sender as DataGridView).GetCellDisplayRectangle((sender as DataGridView).CurrentCell.OwningRow.HeaderCell.ColumnIndex, (sender as DataGridView).CurrentCell.OwningRow.HeaderCell.RowIndex, false);
                        Point pt = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                        this.ShowRowMenu(pt, SelectedRows.Count > 1);
                    }
                    else
                    {
                        Rectangle rect = (sender as DataGridView).GetCellDisplayRectangle((sender as DataGridView).CurrentCell.OwningColumn.HeaderCell.ColumnIndex, (sender as DataGridView).CurrentCell.OwningColumn.HeaderCell.RowIndex, false);
                        Point pt = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                        this.ShowColumnMenu(pt, SelectedColumns.Count > 1);
                    }
                }
            }
        }

        /// <summary>
        ///     Handles the Click event whenever any item on the ContextMenu is selected that is flagged
        ///     with a single selection.
        /// </summary>
        /// <param name="sender">The ContextMenu sending the event.</param>
        /// <param name="e">The arguments for the ItemClicked event.</param>
        protected virtual void Singleselect_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Check the items...
            ToolStripItem item = e.ClickedItem;

            // If the user selects the Find... option...
            if (string.Compare(ApplicationObjects.DataDictionary.GetText("*.L.FindMenu[...]"), item.Text, true) == 0)
            {
                this.Find();
            }
            // If the user selects Quick Sort Ascending...
            else if (string.Compare(ApplicationObjects.DataDictionary.GetText("*.L.QuickSort"), item.Text, true) == 0)
            {
                // hoverCell changes only on mouse clicks. Opened from the keyboard, the menu acts
                // on the cell of the last click, or on row 0, column 0 before any click.
                this.SortColumn(this.hoverCell.ColumnNumber, ListSortDirection.Ascending);
            }
            // If the user selects Quick Sort Descending...
            else if (string.Compare(ApplicationObjects.DataDictionary.GetText("*.L.QuickSort(1)"), item.Text, true) == 0)
            {
                this.SortColumn(this.hoverCell.ColumnNumber, ListSortDirection.Descending);
            }
            // If the user selects Freeze This Column...
            else if (string.Compare(ApplicationObjects.DataDictionary.GetText("*.L.FreezeColumn"), item.Text, true) == 0)
            {
                List<DataGridViewColumn> columns = new List<DataGridViewColumn>();
                columns.Add(this.Columns[this.hoverCell.ColumnNumber]);
                this.FreezeColumns(columns);
            }
            // If the user selects Hide This Column...
            else if (string.Compare(ApplicationObjects.DataDictionary.GetText("*.L.HideColumn"), item.Text, true) == 0)
            {
                // This resolves to the private HideColumn(int), which marks the column Invisible,
                // not Exclude, so Show All Columns brings it back.
                this.HideColumn(this.hoverCell.ColumnNumber);
            }
            // If the user selects Show All Columns...
            else if (string.Compare(ApplicationObjects.DataDictionary.GetText("*.L.ShowAllColumns"), item.Text, true) == 0)
            {
                this.ShowAllColumns();
            }
            // If the user selects Show/Print Grid View...
            else if (string.Compare(ApplicationObjects.DataDictionary.GetText("*.L.PrintGrid"), item.Text, true) == 0)
            {
                // Deferred so the report starts after the menu has closed and ClearSelection below
                // has run.
                this.BeginInvoke(new Action(() =>
                {
                    var gridReportEngine = ReportFactory.Create(ReportFactory.EngineType.Grid) as IGridReportEngine;
                    gridReportEngine.NewReport(1);
                    gridReportEngine.WriteGrid(this);
                    gridReportEngine.Print(null);
                }));
            }
            // If the user selects Export Grid...
            else if (string.Compare(ApplicationObjects.DataDictionary.GetText("*.L.ExportGrid"), item.Text, true) == 0)
            {
                this.ExportGrid();
            }
            // Remove our selection...
            this.ClearSelection();
        }

        /// <summary>Handles the Click event whenever any item on the ContextMenu is selected.</summary>
        /// <param name="sender">The ContextMenu sending the event.</param>
        /// <param name="e">The arguments for the ItemClicked event.</param>
        protected virtual void ContextMenuMultiSelect_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Check the items...
            ToolStripItem item = e.ClickedItem;

            // If the user selects Freeze These Columns...
            if (string.Compare(ApplicationObjects.DataDictionary.GetText("*.L.FreezeColumn[s]"), item.Text, true) == 0)
            {
                // Collect the selected columns...
                List<DataGridViewColumn> columns = new List<DataGridViewColumn>();
                // Columns come in selection order, and FreezeColumns moves each one left in turn.
                foreach (DataGridViewColumn column in this.SelectedColumns)
                {
                    columns.Add(column);
                }

                this.FreezeColumns(columns);
            }
            // If the user selects Hide These Columns...
            else if (string.Compare(ApplicationObjects.DataDictionary.GetText("*.L.HideColumn[s]"), item.Text, true) == 0)
            {
                // Hidden columns are marked Invisible, so Show All Columns brings them back.
                this.HideSelectedColumns();
            }
            // If the user selects Show All Columns...
            else if (string.Compare(ApplicationObjects.DataDictionary.GetText("*.L.ShowAllColumns(1)"), item.Text, true) == 0)
            {
                this.ShowAllColumns();
            }
            // If the user selects Show/Print Grid View...
            else if (string.Compare(ApplicationObjects.DataDictionary.GetText("*.L.PrintGrid"), item.Text, true) == 0)
            {
                this.BeginInvoke(new Action(() =>
               {
                   var gridReportEngine = ReportFactory.Create(ReportFactory.EngineType.Grid) as IGridReportEngine;
                   gridReportEngine.NewReport(1);
                   gridReportEngine.WriteGrid(this);
                   gridReportEngine.Print(null);
               }));
            }
            // If the user selects Export Grid...
            else if (string.Compare(ApplicationObjects.DataDictionary.GetText("*.L.ExportGrid"), item.Text, true) == 0)
            {
                this.ExportGrid();
            }
            // Remove our selection...
            this.ClearSelection();
        }

        /// <summary>
        ///     Handles the MouseClick event for the DataGridView process right clicks.
        /// </summary>
        /// <param name="sender">The DataGridView sending the event.</param>
        /// <param name="e">The arguments for the MouseClick event.</param>
        protected virtual void GDBGrid_MouseClick(object sender, MouseEventArgs e)
        {
            // Figure out if we are processing a right click...
            if (processrightclick && !this.hideall && e.Button == MouseButtons.Right)
            {
                // Determine the table row and column...
                int rowNumber = this.HitTest(e.X, e.Y).RowIndex;
                // The cell is stored for the menu handlers, which act on its row or column after
                // the menu closes. Right-clicks are ignored when processrightclick is off or all
                // columns are hidden.
                int columnNumber = this.HitTest(e.X, e.Y).ColumnIndex;
                DataGridViewHitTestType type = this.HitTest(e.X, e.Y).Type;

                // Hold onto our mouse over cell...
                this.hoverCell = new DataGridCell(rowNumber, columnNumber);

                // Check the header...
                if (type == DataGridViewHitTestType.ColumnHeader)
                {
                    // Check whether the column is already selected...
                    bool found = false;
                    // A click on a column already in the selection keeps a multiple selection. Any
                    // other column becomes the only one selected.
                    foreach (DataGridViewColumn col in this.SelectedColumns)
                    {
                        if (col.Index == columnNumber)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // Turn off any selection and setup for our header mode...
                        this.ClearSelection();
                        // ColumnHeaderSelect is needed before a whole column can be selected.
                        this.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;

                        // Once we have done all that - select the column header...
                        this.Columns[columnNumber].Selected = true;
                    }

                    // Show the menu...
                    this.ShowColumnMenu(new Point(e.X, e.Y), this.SelectedColumns.Count > 1);
                }
                else if (type == DataGridViewHitTestType.RowHeader)
                {
                    int selectedCount = 0;
                    // Selected rows are counted by their cells in column 0, one per row.
                    foreach (DataGridViewCell cell in this.SelectedCells)
                    {
                        if (cell.ColumnIndex == 0)
                        {
                            selectedCount++;
                        }
                    }

                    // With no row selected, the clicked row is marked by its first visible cell
                    // and the single-row menu opens.
                    if (selectedCount == 0)
                    {
                        // Turn off any selection and setup for our deal...
                        this.ClearSelection();

                        // Now, select the row head...
                        Rows[rowNumber].Cells[this.FirstVisibleColumn].Selected = true;
                    }

                    // Show the menu...
                    this.ShowRowMenu(new Point(e.X, e.Y), selectedCount > 1);
                }
                else if (type == DataGridViewHitTestType.Cell || type == DataGridViewHitTestType.TopLeftHeader)
                {
                    // Then, show the grid menu...
                    this.ContextMenuSelect.Show(this, new Point(e.X, e.Y));
                }
            }
        }

        /// <summary>
        ///     Handles the MouseDoubleClick event for the DataGridView process left double clicks
        ///     to automatically perform a column sort.
        /// </summary>
        /// <param name="sender">The DataGridView sending the event.</param>
        /// <param name="e">The arguments for the MouseClick event.</param>
        protected virtual void GDBGrid_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Figure out if this is a left double click...
            if (e.Button == MouseButtons.Left)
            {
                DataGridViewHitTestType type = this.HitTest(e.X, e.Y).Type;

                // Determine the table row and column...
                int rowNumber = this.HitTest(e.X, e.Y).RowIndex;
                int columnNumber = this.HitTest(e.X, e.Y).ColumnIndex;

                // Hold onto our mouse over cell...
                this.hoverCell = new DataGridCell(rowNumber, columnNumber);

                // Only process double clicks on column headers...
                if (type == DataGridViewHitTestType.ColumnHeader)
                {
                    DataGridViewColumn newColumn = this.Columns[columnNumber];
                    ListSortDirection direction = ListSortDirection.Ascending;
                    // Alternates: a column shown ascending sorts descending, and any other sorts
                    // ascending.
                    if (newColumn.HeaderCell.SortGlyphDirection == SortOrder.Ascending)
                        direction = ListSortDirection.Descending;

                    // Hey, just sort...
                    this.Sort(newColumn, direction);
                    // Sets the glyph the next double click reads to choose the direction.
                    newColumn.HeaderCell.SortGlyphDirection = (direction == ListSortDirection.Ascending) ? SortOrder.Ascending : SortOrder.Descending;
                }
            }
        }

        /// <summary>
        ///     Sets up the context menu strips and their menu items.  This method can be overridden to
        ///     provide the descendent specific context menus and items that the user may select.
        /// </summary>
        protected virtual void SetupContextMenuStrips()
        {
            // Get our menu strips setup...
            // In this case we are for the basic...
            ContextMenuSingleSelect = new ContextMenuStrip();
            // Menu items carry only their dictionary text, and the handlers tell them apart by
            // comparing that text case-insensitively. Keys used here and in the handlers must
            // match, and two keys with the same text would take the first matching branch. Without
            // a dictionary every menu stays empty.
            ContextMenuSingleSelect.ItemClicked += new ToolStripItemClickedEventHandler(this.Singleselect_ItemClicked);
            ContextMenuMultiSelect = new ContextMenuStrip();
            ContextMenuMultiSelect.ItemClicked += new ToolStripItemClickedEventHandler(this.ContextMenuMultiSelect_ItemClicked);

            // Properly also setup for our default conditions...
            ContextMenuSelect = new ContextMenuStrip();
            ContextMenuSelect.ItemClicked += new ToolStripItemClickedEventHandler(this.ContextMenuSelect_ItemClicked);
            ContextMenuSingleRow = new ContextMenuStrip();
            ContextMenuSingleRow.ItemClicked += new ToolStripItemClickedEventHandler(this.ContextMenuSingleRow_ItemClicked);
            ContextMenuMultiRow = new ContextMenuStrip();
            ContextMenuMultiRow.ItemClicked += new ToolStripItemClickedEventHandler(this.ContextMenuMultiRow_ItemClicked);

            // Setup our menu options...
            if (ApplicationObjects.DataDictionary != null)
            {
                // for the single selection menu...
                ContextMenuSingleSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.FindMenu[...]"));
                ContextMenuSingleSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.QuickSort"));
                // QuickSort(1) is a separate key, so the descending item has its own text.
                ContextMenuSingleSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.QuickSort(1)"));
                ContextMenuSingleSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.FreezeColumn"));
                ContextMenuSingleSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.HideColumn"));
                ContextMenuSingleSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.ShowAllColumns"));
                ContextMenuSingleSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.PrintGrid"));
                ContextMenuSingleSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.ExportGrid"));

                // for the multiple selection menu...
                ContextMenuMultiSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.FreezeColumn[s]"));
                ContextMenuMultiSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.HideColumn[s]"));
                ContextMenuMultiSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.ShowAllColumns(1)"));
                ContextMenuMultiSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.PrintGrid"));
                ContextMenuMultiSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.ExportGrid"));

                // Single select of complete table with no hidden columns...
                ContextMenuSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.ShowAllColumns"));
                ContextMenuSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.ShowAllRows"));
                ContextMenuSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.PrintGrid"));
                ContextMenuSelect.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.ExportGrid"));

                // Single select of row...
                ContextMenuSingleRow.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.HideRow"));
                ContextMenuSingleRow.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.ShowAllRows"));
                ContextMenuSingleRow.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.PrintGrid"));
                ContextMenuSingleRow.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.ExportGrid"));

                // Two or more rows selected...
                ContextMenuMultiRow.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.HideMultipleRows"));
                ContextMenuMultiRow.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.ShowAllRows(1)"));
                ContextMenuMultiRow.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.PrintGrid"));
                ContextMenuMultiRow.Items.Add(ApplicationObjects.DataDictionary.GetText("*.L.ExportGrid"));
            }
        }

        /// <summary>
        ///     Handles the item click for the ContextMenuSingleRow context menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ContextMenuSingleRow_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Check the items...
            ToolStripItem item = e.ClickedItem;

            // The work at hand...
            ClearSelection();
            // The selection is cleared first, because HideRow works on hoverCell, not on the
            // selection.
            if (string.Compare(item.Text, ApplicationObjects.DataDictionary.GetText("*.L.HideRow"), true) == 0)
            {
                HideRow(hoverCell.RowNumber);
            }
            else if (string.Compare(item.Text, ApplicationObjects.DataDictionary.GetText("*.L.ShowAllRows"), true) == 0)
            {
                ShowAllRows();
            }
            else if (string.Compare(item.Text, ApplicationObjects.DataDictionary.GetText("*.L.PrintGrid"), true) == 0)
            {
                this.BeginInvoke(new Action(() =>
                {
                    var gridReportEngine = ReportFactory.Create(ReportFactory.EngineType.Grid) as IGridReportEngine;
                    gridReportEngine.NewReport(1);
                    gridReportEngine.WriteGrid(this);
                    gridReportEngine.Print(null);
                }));
            }
            else if (string.Compare(item.Text, ApplicationObjects.DataDictionary.GetText("*.L.ExportGrid"), true) == 0)
            {
                ExportGrid();
            }
        }

        /// <summary>
        ///     Handles the item click for the ContextMenuSelect context menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ContextMenuSelect_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Check the items...
            ToolStripItem item = e.ClickedItem;

            if (string.Compare(item.Text, ApplicationObjects.DataDictionary.GetText("*.L.ShowAllColumns"), true) == 0)
            {
                ShowAllColumns();
            }
            else if (string.Compare(item.Text, ApplicationObjects.DataDictionary.GetText("*.L.ShowAllRows"), true) == 0)
            {
                ShowAllRows();
            }
            else if (string.Compare(item.Text, ApplicationObjects.DataDictionary.GetText("*.L.PrintGrid"), true) == 0)
            {
                this.BeginInvoke(new Action(() =>
                {
                    var gridReportEngine = ReportFactory.Create(ReportFactory.EngineType.Grid) as IGridReportEngine;
                    gridReportEngine.NewReport(1);
                    gridReportEngine.WriteGrid(this);
                    gridReportEngine.Print(null);
                }));
            }
            else if (string.Compare(item.Text, ApplicationObjects.DataDictionary.GetText("*.L.ExportGrid"), true) == 0)
            {
                ExportGrid();
            }

            ClearSelection();
        }

        /// <summary>
        ///     Handles the item click for the ContextMenuMultiRow context menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ContextMenuMultiRow_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Check the items...
            ToolStripItem item = e.ClickedItem;

            if (string.Compare(item.Text, ApplicationObjects.DataDictionary.GetText("*.L.HideMultipleRows"), true) == 0)
            {
                HideSelectedRows();
            }
            else if (string.Compare(item.Text, ApplicationObjects.DataDictionary.GetText("*.L.ShowAllRows(1)"), true) == 0)
            {
                ShowAllRows();
            }
            else if (string.Compare(item.Text, ApplicationObjects.DataDictionary.GetText("*.L.PrintGrid"), true) == 0)
            {
                this.BeginInvoke(new Action(() =>
                {
                    var gridReportEngine = ReportFactory.Create(ReportFactory.EngineType.Grid) as IGridReportEngine;
                    gridReportEngine.NewReport(1);
                    gridReportEngine.WriteGrid(this);
                    gridReportEngine.Print(null);
                }));
            }
            else if (string.Compare(item.Text, ApplicationObjects.DataDictionary.GetText("*.L.ExportGrid"), true) == 0)
            {
                ExportGrid();
            }
        }

        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize) (this)).BeginInit();
            SuspendLayout();
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            RowTemplate.Height = 24;
            CellPainting += GDBGrid_CellPainting;
            DataBindingComplete += GDBGrid_DataBindingComplete;
            MouseClick += GDBGrid_MouseClick;
            MouseDoubleClick += GDBGrid_MouseDoubleClick;
            ((System.ComponentModel.ISupportInitialize) (this)).EndInit();
            ResumeLayout(false);
        }

        private void SetupDataGridView()
        {
            this.Dock = DockStyle.Fill;
            AutoGenerateColumns = true;
            AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            BorderStyle = BorderStyle.Fixed3D;
            // With EditProgrammatically and ReadOnly, cells change only through code. Check boxes
            // toggle on click only where ReadOnly is turned off, since CellMouseDown checks the
            // cell's ReadOnly.
            EditMode = DataGridViewEditMode.EditProgrammatically;
            SelectionMode = DataGridViewSelectionMode.CellSelect;
            ReadOnly = true;
            MultiSelect = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            // Users may reorder columns, so DisplayIndex and Index can differ.
            AllowUserToOrderColumns = true;

            // Setup handlers to make the control user-friendly...
            ColumnHeaderMouseClick += GDBGrid_ColumnHeaderMouseClick;
            RowHeaderMouseClick += GDBGrid_RowHeaderMouseClick;
            CellMouseDown += GDBGrid_CellMouseDown;

            // Don't show the user anything...
            if (hideall)
            {
                foreach (DataGridViewColumn col in Columns)
                {
                    // Add throws on a duplicate name, so this must run before anything records
                    // these columns.
                    ColumnVisibility.Add(col.Name, GridEnum.VisibilityOptions.Exclude);
                    col.Visible = false;
                }
            }

            CellFormatting += GDBGrid_CellFormatting;
        }

        private void GDBGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex > -1 && e.ColumnIndex > -1 && Columns[e.ColumnIndex].CellType == typeof(DataGridViewCheckBoxCell))
            {
                // A null or DBNull check box is drawn without a box and made read-only, so
                // CellMouseDown never toggles it or casts DBNull to bool.
                if (e.Value == null || DBNull.Value.Equals(e.Value))
                {
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);
                    Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                    e.Handled = true;
                }
            }
        }

        private void GDBGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.Value != null && !DBNull.Value.Equals(e.Value))
            {
                // Only for display text. The lookup is keyed by DataPropertyName, which the Data
                // setter sets to the column name.
                if (e.DesiredType == typeof(string) && ColumnFormat.ContainsKey(Columns[e.ColumnIndex].DataPropertyName))
                {
                    switch(ColumnFormat[Columns[e.ColumnIndex].DataPropertyName])
                    {
                        case GridEnum.StandardFormat.SSN:
                            e.Value = Genlib.FormatSSN(e.Value.ToString());
                            break;
                        case GridEnum.StandardFormat.PhoneNumber:
                            e.Value = Genlib.FormatPhone(e.Value.ToString());
                            break;
                    }
                }
            }
        }

        private void GDBGrid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A plain single left click selects only that column. With Shift or Ctrl held, the
            // grid's own handling is left alone.
            if (ModifierKeys != Keys.Shift && ModifierKeys != Keys.Control && e.Button == MouseButtons.Left && e.Clicks == 1)
            {
                // Turn off any selection and setup for our header mode...
                ClearSelection();
                SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;

                // Once we have done all that - select the column header...
                Columns[e.ColumnIndex].Selected = true;
                Refresh();
            }
        }

        private void GDBGrid_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // If the user presses the shift key while clicking a row header, we want multiple row selection to occur.
            // That is, select the rows that exist between the cell we're on already and the row header that was
            // clicked.
            if (ModifierKeys == Keys.Shift)
            {
                // Shift selects every row between the current cell's row and the clicked one, in
                // either direction.
                SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
                int startRow = CurrentCell.RowIndex;
                int endRow = e.RowIndex;

                if (startRow > endRow)
                {
                    endRow = CurrentCell.RowIndex;
                    startRow = e.RowIndex;
                }

                for (int i = startRow; i <= endRow; i++)
                {
                    Rows[i].Selected = true;
                }
            }
            // If the user presses the Ctrl key while clicking a row header, we want multiple row selection to occur.
            // That is, toggle the current selected row.
            else if (ModifierKeys == Keys.Control)
            {
                // Ctrl toggles the row's first visible cell, the cell that marks a row as
                // selected.
                if (Rows[e.RowIndex].Cells[this.FirstVisibleColumn].Selected)
                    Rows[e.RowIndex].Cells[this.FirstVisibleColumn].Selected = false;
                else
                    Rows[e.RowIndex].Cells[this.FirstVisibleColumn].Selected = true;
            }
            else if (e.Button == MouseButtons.Left && e.Clicks == 1)
            {
                // Turn off any selection and setup for our header mode...
                SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;

                // Once we have done all that - select the column header...
                Rows[e.RowIndex].Selected = true;

                // Make sure that we do not start up with a header selection after a full side selection...
                SelectionMode = DataGridViewSelectionMode.CellSelect;
                // Switching back to CellSelect clears the row selection above, so the row is
                // marked by its first visible cell, which also becomes current.
                Rows[e.RowIndex].Cells[this.FirstVisibleColumn].Selected = true;
                CurrentCell = Rows[e.RowIndex].Cells[this.FirstVisibleColumn];
            }
        }

        private void GDBGrid_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (ModifierKeys != Keys.Shift && ModifierKeys != Keys.Control && e.Button == MouseButtons.Left && e.Clicks == 1)
            {
                int rowNumber = HitTest(e.X, e.Y).RowIndex;
                int columnNumber = HitTest(e.X, e.Y).ColumnIndex;
                DataGridViewHitTestType type = HitTest(e.X, e.Y).Type;

                // A click on an already selected column header returns to cell selection...
                if (type == DataGridViewHitTestType.ColumnHeader)
                {
                    // A click on an already selected header returns to cell selection, which
                    // clears the selection.
                    if (Columns[e.ColumnIndex].Selected)
                    {
                        SelectionMode = DataGridViewSelectionMode.CellSelect;
                    }
                }

                // Process a check box...
                if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && Columns[e.ColumnIndex].CellType == typeof(DataGridViewCheckBoxCell) && !Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly)
                {
                    (Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewCheckBoxCell).Value = !(bool)(Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewCheckBoxCell).Value;
                    // The value is set directly because EditMode allows no editing by the user.
                    // The event follows the change.
                    this.FireGridCheckBoxCheck(e);
                }
            }
        }

        private void GDBGrid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Only the first reset after a Data load resizes, so later rebinds keep the user's
            // widths.
            if (e.ListChangedType == ListChangedType.Reset && resizeColumns)
            {
                resizeColumns = false;
                // Deferred so the resize runs after binding and layout have finished.
                this.BeginInvoke(new Action(() =>
                {
                    RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToFirstHeader;
                    RowHeadersVisible = true;
                    ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;

                    if (hasCustomSizes)
                    {
                        this.AutoResizeColumns();
                    }
                    else
                    {
                        // Fits columns to their header text only.
                        this.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.ColumnHeader, true);
                    }

                    AllowUserToResizeColumns = true;
                }));
                if (!doubleBufferOn)
                {
                    doubleBufferOn = true;
                    // DoubleBuffered is protected, so it is reached through reflection.
                    var doubleBuffered = this.GetType().GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
                    var value = doubleBuffered.GetValue(this);

                    // This is done after initial load of the grid so that if the grid has no columns when shown it will still allow them to be added later on.
                    doubleBuffered.SetValue(this, true, null);
                }
            }
        }

        /// <summary>
        ///     Fires our custom event when a grid CheckBox is checked...
        /// </summary>
        /// <param name="e">The arguments for the event.</param>
        private void FireGridCheckBoxCheck(DataGridViewCellMouseEventArgs e)
        {
            if (this.Grid_CheckBox != null)
            {
                this.Grid_CheckBox(this, e);
            }
        }

        /// <summary>Performs a simple column sort.</summary>
        /// <param name="columnIndex">The index of the column to sort.</param>
        /// <param name="direction">The sort direction.</param>
        private void SortColumn(int columnIndex, ListSortDirection direction)
        {
            // Figure out which column...
            DataGridViewColumn newColumn = this.Columns[columnIndex];

            // Now just sort it...
            this.Sort(newColumn, direction);
            newColumn.HeaderCell.SortGlyphDirection = (direction == ListSortDirection.Ascending) ? SortOrder.Ascending : SortOrder.Descending;
        }

        /// <summary>For internal use only...</summary>
        /// <returns>The number of visible rows in the grid.</returns>
        private int HowManyRowsVisible()
        {
            int hideCount = 0;
            foreach (DataGridViewRow row in this.Rows)
            {
                if (row.Visible) ++hideCount;
            }
            return hideCount;
        }

        /// <summary>For internal use only...</summary>
        /// <param name="columnIndex">The column index of this instance in the bound DataTable.</param>
        private void HideColumn(int columnIndex)
        {
            Columns[columnIndex].Visible = false;
            // Invisible, unlike the public HideColumn's Exclude, so Show All Columns brings the
            // column back.
            this.ColumnVisibility[this.Columns[columnIndex].Name] = GridEnum.VisibilityOptions.Invisible;
        }

        /// <summary>For internal use only...</summary>
        private void HideSelectedColumns()
        {
            if (this.SelectedColumns.Count > 0)
            {
                foreach (DataGridViewColumn gg in this.SelectedColumns)
                {
                    gg.Visible = false;
                    // Invisible, so Show All Columns brings these back.
                    this.ColumnVisibility[gg.Name] = GridEnum.VisibilityOptions.Invisible;
                }
            }
        }

        /// <summary>For internal use only...</summary>
        private void ShowAllColumns()
        {
            foreach (DataGridViewColumn col in this.Columns)
            {
                // Excluded columns stay hidden...
                if (!this.ColumnVisibility.ContainsKey(col.Name) || this.ColumnVisibility[col.Name] != GridEnum.VisibilityOptions.Exclude)
                {
                    col.Visible = true;
                }
            }
        }

        /// <summary>For internal use only...</summary>
        /// <param name="index">The index of the row to hide.</param>
        private void HideRow(int index)
        {
            // Move the current cell off the row being hidden...
            this.CurrentCell = null;
            // The next row takes the current cell, or the previous one when the hidden row is
            // last. With one visible row left, no row does.
            if (this.HowManyRowsVisible() > 1)
            {
                if (this.hoverCell.RowNumber < this.Rows.Count - 1)
                    this.CurrentCell = this.Rows[this.hoverCell.RowNumber + 1].Cells[this.FirstVisibleColumn];
                else
                    this.CurrentCell = this.Rows[this.hoverCell.RowNumber - 1].Cells[this.FirstVisibleColumn];
            }
            this.Rows[this.hoverCell.RowNumber].Visible = false;
        }

        /// <summary>For internal use only...</summary>
        private void HideSelectedRows()
        {
            if (this.SelectedRows.Count > 0)
            {
                // Held in a local before hiding, and the current cell is cleared so no hidden row
                // keeps it.
                DataGridViewSelectedRowCollection selectedRows = this.SelectedRows;
                this.CurrentCell = null;
                foreach (DataGridViewRow row in selectedRows)
                {
                    this.Rows[row.Index].Visible = false;
                }
            }
        }

        /// <summary>For internal use only...</summary>
        private void ShowAllRows()
        {
            foreach (DataGridViewRow row in this.Rows)
            {
                // Shows every row, including rows hidden by code other than the menus.
                row.Visible = true;
            }
        }

        /// <summary>For internal use only...</summary>
        /// <param name="pt">The screen coordinates at which to show the menu in which the item may be selected.</param>
        /// <param name="multi">True indicates the multi-column menu, false the single.</param>
        private void ShowColumnMenu(Point pt, bool multi)
        {
            if (multi)
                this.ContextMenuMultiSelect.Show(this, pt);
            else
                this.ContextMenuSingleSelect.Show(this, pt);
        }

        /// <summary>For internal use only...</summary>
        /// <param name="pt">The screen coordinates at which to show the menu in which the item may be selected.</param>
        /// <param name="multi">True indicates the multi-row menu, false the single.</param>
        private void ShowRowMenu(Point pt, bool multi)
        {
            if (multi)
                this.ContextMenuMultiRow.Show(this, pt);
            else
                this.ContextMenuSingleRow.Show(this, pt);
        }

        /// <summary>Displays the custom find dialog focused on the column at the mouse hover.</summary>
        private void Find()
        {
            FrmFindInField findForm = new FrmFindInField(this, this.Data, this.hoverCell.ColumnNumber);
            findForm.ShowDialog();
        }

        /// <summary>Exports the visible grid contents to a text file.</summary>
        private void ExportGrid()
        {
            FrmExportGridToFile exportForm = new FrmExportGridToFile();

            // Check for a result...
            if (exportForm.ShowDialog() == DialogResult.OK)
            {
                SaveFileDialog saveFile = new SaveFileDialog();
                saveFile.OverwritePrompt = true;
                saveFile.Filter = ApplicationObjects.DataDictionary.GetText("*.L.TextFileFilter");

                if (saveFile.ShowDialog() == DialogResult.OK)
                {
                    // Loop on all the rows...
                    int i = 0;
                    // One line per row, plus one for the field names.
                    string[] outputData = new string[RowCount + 1];
                    if (exportForm.IncludeFieldNamesAsFirstRow)
                    {
                        string s = string.Empty;
                        foreach (DataGridViewColumn col in this.Columns)
                        {
                            if (col.Visible)
                            {
                                if (exportForm.ExportType == FrmExportGridToFile.ExportTypeEnum.FixedWidth)
                                {
                                    string temp = string.Format("{0}", col.HeaderText.ToString());
                                    // Pads to the column's width in pixels, taken as characters: a
                                    // column 100 pixels wide gives a 100-character field. Longer
                                    // values are not cut.
                                    s += temp.PadRight(col.Width);
                                }
                                else
                                {
                                    // The delimiter follows every value, the last one too: with a
                                    // comma, Name and Grade give "Name,Grade,".
                                    s += col.HeaderText.ToString() + exportForm.Delimiter;
                                }
                            }
                        }
                        outputData[i++] = s;
                    }
                    foreach (DataGridViewRow gridrow in this.Rows)
                    {
                        string s = string.Empty;
                        // Cells go in Index order, not the display order the user may have set.
                        foreach (DataGridViewCell c in gridrow.Cells)
                        {
                            if (c.Visible)
                            {
                                if (exportForm.ExportType == FrmExportGridToFile.ExportTypeEnum.FixedWidth)
                                {
                                    // Value is the raw bound value, so the formats and the SSN and
                                    // phone formatting shown on screen are not applied.
                                    string temp = string.Format("{0}", c.Value.ToString());
                                    s += temp.PadRight(this.Columns[c.ColumnIndex].Width);
                                }
                                else
                                {
                                    s += c.Value.ToString() + exportForm.Delimiter;
                                }
                            }
                        }
                        outputData[i++] = s;
                    }

                    // We are done, write it out and push it out...
                    if (System.IO.File.Exists(saveFile.FileName))
                    {
                        // Deleting first makes AppendAllLines write a new file. The save dialog
                        // has already asked before overwriting.
                        System.IO.File.Delete(saveFile.FileName);
                    }
                    System.IO.File.AppendAllLines(saveFile.FileName, outputData, Encoding.UTF8);
                }
            }
        }
    }
}
