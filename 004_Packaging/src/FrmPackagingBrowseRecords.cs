using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
	/// <summary>
	/// Read-only list of one packaging record's rows of a table, opened from the Student page of the packaging browse.
	/// </summary>
	public abstract class FrmPackagingBrowseRecords : Form
	{
		private GDBGrid gdbGridRecords;
		private Button buttonClose;
		private Button buttonHelp;

		/// <summary>
		/// This method is the constructor.
		/// </summary>
		protected FrmPackagingBrowseRecords()
			: base()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets the student's original SSN.
		/// </summary>
		public string SSNOrig { get; set; }

		/// <summary>
		/// Gets or sets the name ID of the packaging record.
		/// </summary>
		public string NameID { get; set; }

		/// <summary>
		/// Gets or sets the transaction number of the packaging record.
		/// </summary>
		public string TransNumber { get; set; }

		/// <summary>
		/// Gets the data dictionary ID of the window's caption.
		/// </summary>
		protected abstract string CaptionID { get; }

		/// <summary>
		/// Gets the SQL reading the rows; its ? parameters take <see cref="Parameters"/>.
		/// </summary>
		protected abstract string Sql { get; }

		/// <summary>
		/// Gets the values of the SQL's parameters: the key of the packaging record.
		/// </summary>
		protected virtual object[] Parameters
		{
			// The order must match the ? markers of Sql. Subclasses whose query filters on fewer
			// keys override this with a shorter array.
			get { return new object[] { SSNOrig, NameID, TransNumber }; }
		}

		/// <summary>
		/// Gets the module of the data dictionary fields of the columns.
		/// </summary>
		protected virtual string FieldModule
		{
			get { return "P"; }
		}

		/// <summary>
		/// Gets the tables whose data dictionary fields caption the columns.
		/// </summary>
		protected abstract string[] Tables { get; }

		/// <summary>
		///  This event called when the form loads: reads the rows into the grid.
		/// </summary>
		/// <param name="e">(IGNORED)</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
			// The title is the caption text, then the formatted SSN, the name ID and the
			// transaction number, separated by spaces.
			Text = string.Format("{0} - {1} {2} {3}", ApplicationObjects.DataDictionary.GetText(CaptionID), Genlib.FormatSSN(SSNOrig), NameID, TransNumber);

			try
			{
				using (IDbConnection connectionSchool = ApplicationObjects.SchoolDatabase.CreateConnection())
				{
					connectionSchool.Open();

					using (IDbCommand commandSchool = connectionSchool.CreateCommand())
					{
						commandSchool.CommandText = Sql;
						// Parameters are named by position (1, 2, 3) because the SQL uses
						// positional ? markers. A null key is bound as an empty string rather than
						// as null.
						for (int i = 0; i < Parameters.Length; i++)
						{
							commandSchool.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter((i + 1).ToString(), Parameters[i] ?? string.Empty));
						}

						DataTable records = new DataTable();
						records.Load(commandSchool.ExecuteReader());
						// The columns are captioned from the FieldModule data dictionary fields of
						// Tables, so the column names in Sql must match those fields.
						ApplicationObjects.DataDictionary.PrepDataTable(records, FieldModule, Tables);

						gdbGridRecords.Data = records;
						gdbGridRecords.AllowUserToResizeColumns = true;
						gdbGridRecords.Select();
					}
				}
			}
			catch (DbException exc)
			{
				// Database failures are only logged, and the window still opens with an empty
				// grid. When no logger is set, nothing is logged. Other exception types are not
				// caught here.
				ApplicationObjects.Logger?.LogException(exc, false, ExceptionLoggingEnum.ExceptionType.DatabaseException);
			}
		}

		private void ButtonHelp_Click(object sender, EventArgs e)
		{
			// Every subclass shares this help topic.
			Genlib.ShowHelp(this, "P", 21001);
		}

		/// <summary>
		/// Close is both the accept and the cancel button, so Enter and Escape both close the
		/// window with DialogResult.Cancel. F1 goes to the same help as the Help button.
		/// </summary>
		private void InitializeComponent()
		{
			this.gdbGridRecords = new GDBGrid();
			this.buttonClose = new Button();
			this.buttonHelp = new Button();
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.gdbGridRecords)).BeginInit();
			this.SuspendLayout();
			// 
			// gdbGridRecords
			// 
			this.gdbGridRecords.AllowUserToAddRows = false;
			this.gdbGridRecords.AllowUserToDeleteRows = false;
			this.gdbGridRecords.AutoGenerateColumns = false;
			this.gdbGridRecords.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
			this.gdbGridRecords.Dock = DockStyle.Fill;
			this.gdbGridRecords.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.gdbGridRecords.Name = "gdbGridRecords";
			this.gdbGridRecords.ReadOnly = true;
			// 
			// buttons
			// 
			buttons.AutoSize = true;
			buttons.Dock = DockStyle.Bottom;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Controls.AddRange(new Control[] { this.buttonHelp, this.buttonClose });
			this.buttonClose.DialogResult = DialogResult.Cancel;
			this.buttonClose.MinimumSize = new Size(100, 28);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Text = "*.L.CloseButton";
			this.buttonHelp.MinimumSize = new Size(100, 28);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Text = "*.L.HELPBUTTON";
			this.buttonHelp.Click += new EventHandler(this.ButtonHelp_Click);
			// 
			// FrmPackagingBrowseRecords
			// 
			this.AcceptButton = this.buttonClose;
			this.CancelButton = this.buttonClose;
			this.ClientSize = new Size(560, 320);
			this.Controls.Add(this.gdbGridRecords);
			this.Controls.Add(buttons);
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.HelpRequested += (s, e) => this.ButtonHelp_Click(s, e);
			((System.ComponentModel.ISupportInitialize)(this.gdbGridRecords)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
