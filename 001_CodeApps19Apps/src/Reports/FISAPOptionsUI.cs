/*
 * Edits the upper income limits of the FISAP categories for dependent and independent students,
 * with one grid for each. FillGrid builds a row per category and keeps each limit in its row's
 * Tag, then adds a final read-only "and over" row with no limit. LimitsOf reads the limits back
 * from those Tags, not from the cell text. Grid_CellValidating keeps an edited limit a
 * non-negative whole number strictly between its neighbours. Grid_CellEndEdit stores the accepted
 * value and rebuilds the grid so the category texts follow it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing.Reports
{
	/// <summary>
	/// Options of the FISAP reports: the income categories of dependent and independent students. They start from
	/// the data dictionary's lists; the upper limit of each category but the last can be changed for a report.
	/// </summary>
	public class FISAPOptionsUI : UserControl
	{
		#region Fields
		private TableLayoutPanel tableLayoutPanel1;
		private Label labelDependent;
		private Label labelIndependent;
		private DataGridView gridDependent;
		private DataGridView gridIndependent;
		#endregion

		/// <summary>
		/// Creates the options, showing the income categories of the data dictionary
		/// </summary>
		public FISAPOptionsUI()
		{
			InitializeComponent();
			ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
			FillGrid(gridDependent, FISAPReportCtrl.IncomeLimits(true));
			FillGrid(gridIndependent, FISAPReportCtrl.IncomeLimits(false));
		}

		#region Properties
		/// <summary>
		/// Gets the upper limits of the income categories of dependent students
		/// </summary>
		public int[] DependentLimits
		{
			get { return LimitsOf(gridDependent); }
		}

		/// <summary>
		/// Gets the upper limits of the income categories of independent students
		/// </summary>
		public int[] IndependentLimits
		{
			get { return LimitsOf(gridIndependent); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Sets the upper limits of the categories of dependent or independent students
		/// </summary>
		/// <param name="dependent">True for dependent students</param>
		/// <param name="limits">The upper limits, lowest first</param>
		public void SetLimits(bool dependent, int[] limits)
		{
			// Replaces every row, so the texts and Tags match the given limits in the order given.
			FillGrid(dependent ? gridDependent : gridIndependent, limits);
		}

		private static int[] LimitsOf(DataGridView grid)
		{
			// Only rows with an int Tag are read, so the read-only last row is skipped and the
			// result has one entry fewer than the grid has rows.
			return grid.Rows.Cast<DataGridViewRow>().Where(r => r.Tag is int).Select(r => (int)r.Tag).ToArray();
		}

		private static void FillGrid(DataGridView grid, int[] limits)
		{
			grid.Rows.Clear();
			// The loop runs one past the last limit to add the open-ended top category. For
			// example, limits {5999, 11999} give "$0 - $5,999", "$6,000 - $11,999" and a read-only
			// "$12,000 and over" row with an empty limit.
			for (int i = 0; i <= limits.Length; i++)
			{
				int row = grid.Rows.Add(FISAPReportCtrl.IncomeCategoryText(limits, i), i < limits.Length ? limits[i].ToString(CultureInfo.InvariantCulture) : string.Empty);
				if (i < limits.Length)
				{
					grid.Rows[row].Tag = limits[i];
				}
				else
				{
					grid.Rows[row].ReadOnly = true;
				}
			}
		}

		/// <summary>
		/// A limit must be a whole amount above the limit before it and below the limit after it
		/// </summary>
		private void Grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			DataGridView grid = (DataGridView)sender;
			if (e.ColumnIndex != 1 || grid.Rows[e.RowIndex].ReadOnly)
			{
				return;
			}

			int[] limits = LimitsOf(grid);
			int value;
			// With limits {5999, 11999, 23999}, row 1 accepts 6000 through 23998. The first row
			// has no lower neighbour, only the zero floor, and the last editable row has no upper
			// neighbour.
			if (!int.TryParse(Convert.ToString(e.FormattedValue), NumberStyles.Integer, CultureInfo.CurrentCulture, out value) ||
				value < 0 ||
				(e.RowIndex > 0 && value <= limits[e.RowIndex - 1]) ||
				(e.RowIndex < limits.Length - 1 && value >= limits[e.RowIndex + 1]))
			{
				e.Cancel = true;
				grid.Rows[e.RowIndex].ErrorText = ApplicationObjects.DataDictionary.GetText("A.M.FISAPInvalidLimit");
			}
		}

		private void Grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			DataGridView grid = (DataGridView)sender;
			grid.Rows[e.RowIndex].ErrorText = string.Empty;

			int value;
			if (e.ColumnIndex == 1 && int.TryParse(Convert.ToString(grid.Rows[e.RowIndex].Cells[1].Value), NumberStyles.Integer, CultureInfo.CurrentCulture, out value))
			{
				int[] limits = LimitsOf(grid);
				limits[e.RowIndex] = value;
				// The rows are changed only after the grid has finished handling the end of the
				// edit. Rebuilding refreshes the category texts, so changing 5999 to 6999 makes
				// the next row read "$7,000 - $11,999".
				grid.BeginInvoke(new Action(() => FillGrid(grid, limits)));
			}
		}
		#endregion

		#region Component Designer generated code
		private static DataGridView CreateGrid(string name)
		{
			DataGridView grid = new DataGridView();
			DataGridViewTextBoxColumn category = new DataGridViewTextBoxColumn();
			DataGridViewTextBoxColumn limit = new DataGridViewTextBoxColumn();
			category.HeaderText = "A.L.FISAPIncomeCategory";
			category.Name = "CategoryColumn";
			category.ReadOnly = true;
			category.FillWeight = 60F;
			limit.HeaderText = "A.L.FISAPUpperLimit";
			limit.Name = "LimitColumn";
			limit.FillWeight = 40F;
			limit.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			// Users cannot add or delete rows, so the row count changes only through FillGrid, and
			// row indexes stay aligned with the limits array.
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.AllowUserToResizeRows = false;
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			grid.Columns.AddRange(new DataGridViewColumn[] { category, limit });
			grid.Dock = DockStyle.Fill;
			grid.Name = name;
			grid.RowHeadersVisible = false;
			return grid;
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.labelDependent = new Label();
			this.labelIndependent = new Label();
			this.gridDependent = CreateGrid("gridDependent");
			this.gridIndependent = CreateGrid("gridIndependent");
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.Controls.Add(this.labelDependent, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.labelIndependent, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.gridDependent, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.gridIndependent, 1, 1);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			// 
			// labelDependent
			// 
			this.labelDependent.AutoSize = true;
			this.labelDependent.Name = "labelDependent";
			this.labelDependent.Text = "A.L.FISAPDependentIncome";
			// 
			// labelIndependent
			// 
			this.labelIndependent.AutoSize = true;
			this.labelIndependent.Name = "labelIndependent";
			this.labelIndependent.Text = "A.L.FISAPIndependentIncome";
			// 
			// grids
			// 
			this.gridDependent.CellValidating += new DataGridViewCellValidatingEventHandler(this.Grid_CellValidating);
			this.gridDependent.CellEndEdit += new DataGridViewCellEventHandler(this.Grid_CellEndEdit);
			this.gridIndependent.CellValidating += new DataGridViewCellValidatingEventHandler(this.Grid_CellValidating);
			this.gridIndependent.CellEndEdit += new DataGridViewCellEventHandler(this.Grid_CellEndEdit);
			// 
			// FISAPOptionsUI
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "FISAPOptionsUI";
			this.Size = new Size(560, 300);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
