/*
 * Shows one student's NSLDS summary, loans, Pell grants and TEACH grants, read-only, one
 * transaction at a time, keyed by the original SSN given to the constructor. The constructor
 * builds the controls and forces a handle, then LoadTransactions reads the name and active
 * transaction from tbl_A_Demographic and the transaction list from tbl_E_NSLDS, and shows the
 * active transaction or else the first in the list. ShowTransaction opens its own connection and
 * fills four tables through Load, all filtered by the same SSN, name ID and transaction, then
 * binds them to the grids. The combo box handler calls ShowTransaction again when the user picks
 * another transaction.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing.Entry
{
	/// <summary>
	/// Shows the NSLDS data of a student that came with an ISIR transaction: the summary (tbl_E_NSLDS), the loans,
	/// the Pell grants and the TEACH grants; the transaction can be chosen, the active one is shown first.
	/// </summary>
	public class FrmNSLDSView : Form
	{
		#region Fields
		private readonly string originalSSN;
		private readonly DataTable transactions = new DataTable("Transactions");

		private TableLayoutPanel tableLayoutPanel1;
		private Label labelStudent;
		private Label labelTransaction;
		private ComboBox comboBoxTransaction;
		private GDBGrid gridSummary;
		private TabControl tabControlNSLDS;
		private TabPage tabPageLoans;
		private TabPage tabPagePell;
		private TabPage tabPageTEACH;
		private GDBGrid gridLoans;
		private GDBGrid gridPell;
		private GDBGrid gridTEACH;
		private Button buttonClose;
		#endregion

		/// <summary>
		/// Creates the view of a student's NSLDS data
		/// </summary>
		/// <param name="ssn">The original SSN of the student</param>
		public FrmNSLDSView(string ssn)
		{
			originalSSN = ssn;
			InitializeComponent();
			// Runs after InitializeComponent so that the controls it goes over already exist.
			ApplicationObjects.DataDictionary.InitAllFields(this, false, false);

			// The grids bind at once; they need a window handle for that.
			CreateHandle();
			// Comes last because it needs both originalSSN and the controls built above.
			LoadTransactions();
		}

		#region Properties
		/// <summary>
		/// Gets the NSLDS transactions of the student (NAMEID, TRANS), latest first
		/// </summary>
		public DataTable Transactions
		{
			get { return transactions; }
		}

		/// <summary>
		/// Gets the summary record of the transaction shown
		/// </summary>
		public DataTable Summary { get; private set; }

		/// <summary>
		/// Gets the loans of the transaction shown
		/// </summary>
		public DataTable Loans { get; private set; }

		/// <summary>
		/// Gets the Pell grants of the transaction shown
		/// </summary>
		public DataTable Pell { get; private set; }

		/// <summary>
		/// Gets the TEACH grants of the transaction shown
		/// </summary>
		public DataTable TEACH { get; private set; }
		#endregion

		#region Methods
		/// <summary>
		/// Shows the NSLDS data of one transaction
		/// </summary>
		/// <param name="nameid">Name ID of the transaction</param>
		/// <param name="trans">Transaction number</param>
		public void ShowTransaction(string nameid, string trans)
		{
			// Each call uses a connection of its own, closed before binding; the tables are filled
			// completely, so the grids do not need it afterwards.
			using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				connection.Open();
				Summary = Load(connection, "SELECT RESULTSFLAG, PROCDATE, AGGSUBTOT, AGGUNSUBTOT, PERKCUMAMT FROM tbl_E_NSLDS WHERE SSNORIG = ? AND NAMEID = ? AND TRANS = ?", "tbl_E_NSLDS", nameid, trans);
				Loans = Load(connection, "SELECT [SEQUENCE], TYPECODE, CHANGEFLAG, PROGCODE, NETAMT, STATUSCODE, STATUSDATE, BALANCE, OBALDATE, BEGINDATE, ENDDATE, GACODE, REGIONCODE, INSTITUTION, CONTACTCODE, GRADELVL, XUNSUB, CAPINTEREST, DISBAMT, DISBDATE, SUBSTAT, SUBSTATDISBDATE FROM tbl_E_NSLDSLoan WHERE SSNORIG = ? AND NAMEID = ? AND TRANS = ? ORDER BY [SEQUENCE]", "tbl_E_NSLDSLoan", nameid, trans);
				Pell = Load(connection, "SELECT PELLSEQUENCE, PELLVERIFFLAG, NSLDSEFC, PELLSCHOOL, PELLTRANS, PELLUPDT, PELLSCHAMT, PELLAMTPAID, PELLSCHEDAWD, PELLAWARDAMT, PELLAEI, PELLSEQ FROM tbl_E_NSLDSPell WHERE SSNORIG = ? AND NAMEID = ? AND TRANS = ? ORDER BY PELLSEQUENCE", "tbl_E_NSLDSPell", nameid, trans);
				TEACH = Load(connection, "SELECT TEACHSEQUENCE, TEACHSCHOOL, TEACHTRANS, TEACHUPDT, TEACHSCHAWARD, TEACHAMTPAID, TEACHAWARDAMT, TEACHYRSCH, TEACHSEQ, TEACHAWARDYR, TEACHLOANCON FROM tbl_E_NSLDSTEACH WHERE SSNORIG = ? AND NAMEID = ? AND TRANS = ? ORDER BY TEACHSEQUENCE", "tbl_E_NSLDSTEACH", nameid, trans);
			}

			// The same tables stay reachable through the properties, so callers see exactly what
			// the grids show.
			gridSummary.Data = Summary;
			gridLoans.Data = Loans;
			gridPell.Data = Pell;
			gridTEACH.Data = TEACH;
		}

		/// <summary>
		/// Reads the student's name and NSLDS transactions and shows the active transaction, or the latest
		/// </summary>
		private void LoadTransactions()
		{
			string activeNameID = null;
			string activeTrans = null;
			string name = string.Empty;
			using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
			{
				connection.Open();
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = "SELECT NAMEF, NAMEM, NAMEL, NAMEID, ACTIVETRANS FROM tbl_A_Demographic WHERE SSNORIG = ?";
					command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", originalSSN));
					using (IDataReader reader = command.ExecuteReader())
					{
						if (reader.Read())
						{
							// Columns 0 to 2 are the first, middle and last name; Convert.ToString
							// turns DBNull into an empty string.
							name = Genlib.FormatName(Convert.ToString(reader[0]), Convert.ToString(reader[1]), Convert.ToString(reader[2]), true);
							activeNameID = Convert.ToString(reader[3]);
							activeTrans = Convert.ToString(reader[4]);
						}
					}

					// The command is reused, so without this the second query would carry two
					// SSNORIG parameters for its single ? mark.
					command.Parameters.Clear();
					// TRANS DESC puts the highest transaction first, so row 0 is the fallback when
					// no row matches the active transaction.
					command.CommandText = "SELECT NAMEID, TRANS FROM tbl_E_NSLDS WHERE SSNORIG = ? ORDER BY TRANS DESC, NAMEID";
					command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", originalSSN));
					transactions.Load(command.ExecuteReader());
				}
			}

			labelStudent.Text = string.Format("({0}) {1}", Genlib.FormatSSN(originalSSN), name);
			Text = string.Format("{0} [({1}) {2}]", ApplicationObjects.DataDictionary.GetText("*.L.ViewNSLDS"), Genlib.FormatSSN(originalSSN), name);

			// A computed column for the combo box text; for example, NAMEID "01" and TRANS "03"
			// display as "01 03".
			transactions.Columns.Add("DISPLAY", typeof(string), "NAMEID + ' ' + TRANS");
			int selected = 0;
			// There is no break, so the last matching row wins; with no match, or no demographic
			// row, selected stays 0.
			for (int i = 0; i < transactions.Rows.Count; i++)
			{
				if (string.Equals(Convert.ToString(transactions.Rows[i]["NAMEID"]), activeNameID) && string.Equals(Convert.ToString(transactions.Rows[i]["TRANS"]), activeTrans))
				{
					selected = i;
				}
			}

			comboBoxTransaction.DisplayMember = "DISPLAY";
			comboBoxTransaction.DataSource = transactions;
			if (transactions.Rows.Count > 0)
			{
				comboBoxTransaction.SelectedIndex = selected;
				ShowTransaction(Convert.ToString(transactions.Rows[selected]["NAMEID"]), Convert.ToString(transactions.Rows[selected]["TRANS"]));
			}
			else
			{
				// With no transactions the queries run with empty keys, so the grids still get
				// tables with their columns and no rows, unless rows are stored under empty NAMEID
				// and TRANS.
				ShowTransaction(string.Empty, string.Empty);
			}
			// Attached only after the first selection, so binding the DataSource and setting
			// SelectedIndex do not trigger a second load of the same transaction.
			comboBoxTransaction.SelectedIndexChanged += ComboBoxTransaction_SelectedIndexChanged;
		}

		/// <summary>
		/// Reads the rows of a table for the student's transaction, captioned from the data dictionary
		/// </summary>
		private DataTable Load(IDbConnection connection, string sql, string tablename, string nameid, string trans)
		{
			DataTable table = new DataTable(tablename);
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				// The parameters are added in the order of the ? marks (SSNORIG, NAMEID, TRANS);
				// every query passed in must use its marks in that order.
				command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", originalSSN));
				command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NAMEID", nameid));
				command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("TRANS", trans));
				table.Load(command.ExecuteReader());
			}
			ApplicationObjects.DataDictionary.PrepDataTable(table, "A", tablename);
			return table;
		}

		private void ComboBoxTransaction_SelectedIndexChanged(object sender, EventArgs e)
		{
			DataRowView row = comboBoxTransaction.SelectedItem as DataRowView;
			if (row != null)
			{
				// SelectedItem is a DataRowView of the transactions table, so the keys are read by
				// column name rather than from the display text.
				ShowTransaction(Convert.ToString(row["NAMEID"]), Convert.ToString(row["TRANS"]));
			}
		}
		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.labelStudent = new Label();
			this.labelTransaction = new Label();
			this.comboBoxTransaction = new ComboBox();
			this.gridSummary = new GDBGrid();
			this.tabControlNSLDS = new TabControl();
			this.tabPageLoans = new TabPage();
			this.tabPagePell = new TabPage();
			this.tabPageTEACH = new TabPage();
			this.gridLoans = new GDBGrid();
			this.gridPell = new GDBGrid();
			this.gridTEACH = new GDBGrid();
			this.buttonClose = new Button();
			this.tableLayoutPanel1.SuspendLayout();
			this.tabControlNSLDS.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.labelStudent, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.labelTransaction, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.comboBoxTransaction, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.gridSummary, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.tabControlNSLDS, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.buttonClose, 2, 3);
			this.tableLayoutPanel1.SetColumnSpan(this.gridSummary, 3);
			this.tableLayoutPanel1.SetColumnSpan(this.tabControlNSLDS, 3);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.Padding = new Padding(6);
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 70F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			// 
			// labelStudent
			// 
			this.labelStudent.Anchor = AnchorStyles.Left;
			this.labelStudent.AutoSize = true;
			this.labelStudent.Name = "labelStudent";
			// 
			// labelTransaction
			// 
			this.labelTransaction.Anchor = AnchorStyles.Right;
			this.labelTransaction.AutoSize = true;
			this.labelTransaction.Name = "labelTransaction";
			this.labelTransaction.Text = "A.F.NSLDS_TRANS";
			// 
			// comboBoxTransaction
			// 
			this.comboBoxTransaction.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxTransaction.Name = "comboBoxTransaction";
			this.comboBoxTransaction.Width = 90;
			// 
			// gridSummary
			// 
			this.gridSummary.AllowUserToAddRows = false;
			this.gridSummary.AllowUserToDeleteRows = false;
			this.gridSummary.Dock = DockStyle.Fill;
			this.gridSummary.Name = "gridSummary";
			this.gridSummary.ReadOnly = true;
			// 
			// tabControlNSLDS
			// 
			this.tabControlNSLDS.Controls.Add(this.tabPageLoans);
			this.tabControlNSLDS.Controls.Add(this.tabPagePell);
			this.tabControlNSLDS.Controls.Add(this.tabPageTEACH);
			this.tabControlNSLDS.Dock = DockStyle.Fill;
			this.tabControlNSLDS.Name = "tabControlNSLDS";
			// 
			// tabPageLoans
			// 
			this.tabPageLoans.Controls.Add(this.gridLoans);
			this.tabPageLoans.Name = "tabPageLoans";
			this.tabPageLoans.Text = "A.L.NSLDSLoans";
			// 
			// tabPagePell
			// 
			this.tabPagePell.Controls.Add(this.gridPell);
			this.tabPagePell.Name = "tabPagePell";
			this.tabPagePell.Text = "A.L.NSLDSPell";
			// 
			// tabPageTEACH
			// 
			this.tabPageTEACH.Controls.Add(this.gridTEACH);
			this.tabPageTEACH.Name = "tabPageTEACH";
			this.tabPageTEACH.Text = "A.L.NSLDSTEACH";
			// 
			// gridLoans
			// 
			this.gridLoans.AllowUserToAddRows = false;
			this.gridLoans.AllowUserToDeleteRows = false;
			this.gridLoans.Dock = DockStyle.Fill;
			this.gridLoans.Name = "gridLoans";
			this.gridLoans.ReadOnly = true;
			// 
			// gridPell
			// 
			this.gridPell.AllowUserToAddRows = false;
			this.gridPell.AllowUserToDeleteRows = false;
			this.gridPell.Dock = DockStyle.Fill;
			this.gridPell.Name = "gridPell";
			this.gridPell.ReadOnly = true;
			// 
			// gridTEACH
			// 
			this.gridTEACH.AllowUserToAddRows = false;
			this.gridTEACH.AllowUserToDeleteRows = false;
			this.gridTEACH.Dock = DockStyle.Fill;
			this.gridTEACH.Name = "gridTEACH";
			this.gridTEACH.ReadOnly = true;
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = DialogResult.Cancel;
			this.buttonClose.MinimumSize = new Size(100, 28);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Text = "*.L.CloseButton";
			// 
			// FrmNSLDSView
			// 
			this.CancelButton = this.buttonClose;
			this.ClientSize = new Size(900, 520);
			this.Controls.Add(this.tableLayoutPanel1);
			this.MinimizeBox = false;
			this.Name = "FrmNSLDSView";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tabControlNSLDS.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
