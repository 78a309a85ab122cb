/*
 * Lets the user pick another school database, collects from three modules the prior-year settings
 * each can import from it, and imports the chosen ones with a progress bar and a printed or
 * on-screen report. LoadDatabase opens the file, releases any earlier database and settings, then
 * LoadSettings asks each module through the coordination request and fills the grid, one row per
 * setting with its record count and dependencies. Grid rows keep their setting in Tag, and the
 * refreshing flag stops grid edits made by code from being written back to the settings.
 * ImportSettings puts the chosen settings after the ones they depend on and runs them in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
	/// <summary>
	/// Imports the settings of the modules from the prior year's school database: the user chooses the database,
	/// sees the settings every module offers (grouped, with their record counts and the settings they depend on),
	/// chooses the ones to import, and gets a report of the records added and the errors.
	/// </summary>
	public class FrmPriorYearSettingsImport : Form
	{
		#region Fields
		/// <summary>
		/// Identity codes of the modules asked for their settings
		/// </summary>
		private static readonly string[] ModuleCodes = { "B", "A", "P" };

		/// <summary>
		/// The settings shown, in grid order. Each row's Tag refers to one of them, so the list and
		/// the rows must be rebuilt together.
		/// </summary>
		private readonly List<IPriorYearSettingImport> settings = new List<IPriorYearSettingImport>();
		private IDatabase priorYearDatabase;
		private string priorYearFile;
		/// <summary>
		/// True while code writes the grid, so that CellValueChanged does not copy those values
		/// back into the settings.
		/// </summary>
		private bool refreshing;

		private TableLayoutPanel tableLayoutPanel1;
		private Label labelDatabase;
		private TextBox textBoxDatabase;
		private Button buttonBrowse;
		private DataGridView dataGridViewSettings;
		private DataGridViewCheckBoxColumn ImportColumn;
		private DataGridViewTextBoxColumn GroupColumn;
		private DataGridViewTextBoxColumn SettingColumn;
		private DataGridViewTextBoxColumn CountColumn;
		private DataGridViewTextBoxColumn DependsOnColumn;
		private FlowLayoutPanel flowLayoutPanelButtons;
		private Button buttonSelectRecords;
		private Button buttonSelectAll;
		private Button buttonDeselectAll;
		private GroupBox groupBoxReportTo;
		private FlowLayoutPanel flowLayoutPanelReportTo;
		private RadioButton radioButtonScreen;
		private RadioButton radioButtonPrinter;
		private Button buttonImport;
		private Button buttonClose;
		#endregion

		/// <summary>
		/// Creates the window
		/// </summary>
		public FrmPriorYearSettingsImport()
		{
			InitializeComponent();
			ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
			Text = ApplicationObjects.DataDictionary.GetText("A.L.PriorYearSettingsImport");
			// No database is loaded yet, so this disables every button but Browse and Close.
			EnableButtons();
		}

		#region Properties
		/// <summary>
		/// Gets the settings offered by the modules, in the order shown
		/// </summary>
		public IReadOnlyList<IPriorYearSettingImport> Settings
		{
			get { return settings; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Opens a prior year's school database through the kind of database the program uses
		/// </summary>
		/// <param name="filename">The database file</param>
		/// <returns>The database, or null when the file can't be opened here</returns>
		public static IDatabase OpenDatabase(string filename)
		{
			// The extension is compared in lower case, so ".MDB" opens the same way as ".mdb",
			// with the matching Access file version.
			string extension = Path.GetExtension(filename).ToLowerInvariant();
			if (extension == ".accdb" || extension == ".mdb")
			{
				return new AccessDatabase(filename, null, extension == ".mdb" ? AccessDatabase.DatabaseVersion.MDB : AccessDatabase.DatabaseVersion.ACCDB);
			}

			//any other file opens as the school database in use does
			Type kind = ApplicationObjects.SchoolDatabase.GetType();
			// Other files open with the same type as the current school database, passing the file
			// name to its string constructor. If that type is Access or has no such constructor,
			// the file can't be opened and null is returned.
			if (kind == typeof(AccessDatabase) || kind.GetConstructor(new[] { typeof(string) }) == null)
			{
				return null;
			}
			return (IDatabase)Activator.CreateInstance(kind, filename);
		}

		/// <summary>
		/// Uses a prior year's school database: lists the settings the modules can import from it
		/// </summary>
		/// <param name="filename">The database file</param>
		/// <returns>True if the database was opened</returns>
		public bool LoadDatabase(string filename)
		{
			// Paths are compared in full and without case, so the database of the year in use
			// can't be loaded as its own prior year.
			string fullname = Path.GetFullPath(filename);
			if (!string.IsNullOrEmpty(ApplicationObjects.Overrides?.SchoolDatabase) &&
				string.Equals(Path.GetFullPath(ApplicationObjects.Overrides.SchoolDatabase), fullname, StringComparison.OrdinalIgnoreCase))
			{
				ApplicationObjects.DataDictionary.MessageBox("A.M.PriorYearSameDatabase", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}

			IDatabase database = null;
			// An exception while opening is logged and then handled like a null result: one
			// message, and false is returned.
			try
			{
				database = OpenDatabase(fullname);
			}
			catch (Exception ex)
			{
				ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Database);
			}
			if (database == null)
			{
				ApplicationObjects.DataDictionary.MessageBox("*.M.CANNOTLOADDATABASE", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}

			// The old database and settings are released only after the new file has opened, so a
			// failed open leaves the current list in place. priorYearDatabase must be set before
			// LoadSettings, because counting reads it.
			ReleaseSettings();
			priorYearDatabase = database;
			priorYearFile = fullname;
			textBoxDatabase.Text = fullname;
			LoadSettings();
			EnableButtons();
			return true;
		}

		/// <summary>
		/// Imports the settings chosen and reports what was added and the errors
		/// </summary>
		/// <returns>The report of the import, or null when nothing was chosen</returns>
		public PriorYearSettingsImportReport ImportSettings()
		{
			List<IPriorYearSettingImport> chosen = OrderByDependencies(settings.Where(s => s.Import).ToList());
			if (priorYearDatabase == null || chosen.Count == 0)
			{
				ApplicationObjects.DataDictionary.MessageBox("*.M.NONE_SELECTED");
				return null;
			}

			PriorYearSettingsImportReport report = new PriorYearSettingsImportReport
			{
				ReportName = ApplicationObjects.DataDictionary.GetText("A.L.PriorYearSettingsImportReport"),
				PriorYearDatabase = priorYearFile,
				OutputTo = radioButtonPrinter.Checked ? PrintingEnum.PrinterOutputOptions.Printer : PrintingEnum.PrinterOutputOptions.Screen
			};

			// The progress bar's maximum is the sum of the record counts of the chosen settings.
			int steps = 0;
			foreach (IPriorYearSettingImport setting in chosen)
			{
				steps += CountOf(setting);
			}

			Cursor = Cursors.WaitCursor;
			FrmProgressBar progressBar = new FrmProgressBar(false, Text);
			try
			{
				WaitController<FrmProgressBar>.ShowWaitScreen(progressBar);
				Progress<ProgressEventArgs> progress = (Progress<ProgressEventArgs>)WaitController<FrmProgressBar>.Progress;
				// Progress<T> implements IProgress<T>.Report explicitly, so the call goes through
				// the interface.
				progressBar.HookProgress(progress);
				((IProgress<ProgressEventArgs>)progress).Report(new ProgressEventArgs(0, steps, true));

				foreach (IPriorYearSettingImport setting in chosen)
				{
					// A setting that throws is logged and written to the report as an error, and
					// the remaining settings still run.
					try
					{
						setting.PerformImport(priorYearDatabase, report, progress);
					}
					catch (Exception ex)
					{
						ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Error);
						report.PrintError(setting, string.Empty, ex.Message, false);
					}
				}
			}
			finally
			{
				// Runs even if an import throws, so the wait screen always closes and the cursor
				// is restored.
				WaitController<FrmProgressBar>.CloseForm();
				progressBar.Dispose();
				Cursor = Cursors.Default;
			}

			// Subscribed before Output, so errors raised while the report is produced appear as
			// message boxes over this window.
			report.ReportError += (s, e) => MessageBox.Show(this, e.Data, Application.ProductName);
			report.Output();
			ApplicationObjects.DataDictionary.MessageBox("A.M.PriorYearImportDone", new object[] { report.RecordsAdded, report.RecordsInError }, MessageBoxButtons.OK, MessageBoxIcon.Information);
			return report;
		}

		/// <summary>
		/// Puts the settings after the settings they depend on
		/// </summary>
		private static List<IPriorYearSettingImport> OrderByDependencies(List<IPriorYearSettingImport> chosen)
		{
			// Repeatedly takes the first waiting setting that no other waiting setting must
			// precede. For example, with A depending on B and waiting [A, B], B goes first, then
			// A. Dependencies on settings that were not chosen are ignored, because only the
			// waiting list is searched.
			List<IPriorYearSettingImport> ordered = new List<IPriorYearSettingImport>();
			List<IPriorYearSettingImport> waiting = new List<IPriorYearSettingImport>(chosen);
			while (waiting.Count > 0)
			{
				IPriorYearSettingImport next = waiting.FirstOrDefault(s => DependenciesOf(s).All(d => !waiting.Any(w => w != s && Matches(w, d))));

				//settings that depend on each other keep their order
				next = next ?? waiting[0];
				ordered.Add(next);
				waiting.Remove(next);
			}
			return ordered;
		}

		/// <summary>
		/// A null list, or a getter that throws (which is logged), counts as no dependencies.
		/// </summary>
		private static List<Tuple<string, string>> DependenciesOf(IPriorYearSettingImport setting)
		{
			try
			{
				return setting.GetDependecies() ?? new List<Tuple<string, string>>();
			}
			catch (Exception ex)
			{
				ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Error);
				return new List<Tuple<string, string>>();
			}
		}

		/// <summary>
		/// Item1 is matched against the group name and Item2 against the setting name, both without
		/// case.
		/// </summary>
		private static bool Matches(IPriorYearSettingImport setting, Tuple<string, string> dependency)
		{
			return string.Equals(setting.GroupName, dependency.Item1, StringComparison.OrdinalIgnoreCase) && string.Equals(setting.SettingName, dependency.Item2, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Asks every module for the settings it can import and lists them by group
		/// </summary>
		private void LoadSettings()
		{
			// A module counts only when it accepts the request and its Data is a sequence of
			// settings; null entries are dropped.
			foreach (string code in ModuleCodes)
			{
				CoordinateEventArgs request = new CoordinateEventArgs();
				request.DestinationIdentifierCode = code;
				request.Hint = CoordinateOptions.GetPriorYearSettingsOptions.ToString();
				if (ApplicationProcessingModule.Instance.OnRequestCoordination(ref request) && request.Data is IEnumerable<IPriorYearSettingImport> offered)
				{
					settings.AddRange(offered.Where(s => s != null));
				}
			}

			//grouped: the settings of a group together, in the order the modules gave them
			List<string> groups = settings.Select(s => s.GroupName).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
			// Groups keep the order in which they first appear, and OrderBy is stable, so with
			// X1(G1), Y1(G2), X2(G1) the result is X1, X2, Y1.
			List<IPriorYearSettingImport> grouped = settings.OrderBy(s => groups.FindIndex(g => string.Equals(g, s.GroupName, StringComparison.OrdinalIgnoreCase))).ToList();
			// The field is readonly, so the list is refilled in place instead of being replaced.
			settings.Clear();
			settings.AddRange(grouped);

			foreach (IPriorYearSettingImport setting in settings)
			{
				// Subscribed here and unsubscribed in ReleaseSettings, so a setting chosen or
				// dropped can notify the others.
				INotifyPropertyChanged notifying = setting as INotifyPropertyChanged;
				if (notifying != null)
				{
					notifying.PropertyChanged += Setting_PropertyChanged;
				}
			}

			RefreshRows();
		}

		/// <summary>
		/// Number of records of a setting in the prior year's database; a setting that can't count is left out of the import
		/// </summary>
		private int CountOf(IPriorYearSettingImport setting)
		{
			try
			{
				// Returns -1 when counting throws, and RefreshRows shows that case as the
				// cannot-load text.
				return setting.GetCount(priorYearDatabase);
			}
			catch (Exception ex)
			{
				ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Database);
				return -1;
			}
		}

		/// <summary>
		/// Shows the settings, their counts and dependencies
		/// </summary>
		private void RefreshRows()
		{
			//a setting dropped while counting refreshes the flags in between: the rows are still being added
			bool wasRefreshing = refreshing;
			refreshing = true;
			try
			{
				dataGridViewSettings.Rows.Clear();
				string lastGroup = null;
				foreach (IPriorYearSettingImport setting in settings)
				{
					int count = CountOf(setting);
					// A setting that can't count is unchecked, and its row is made read-only so it
					// can't be checked from the grid or by Select All.
					if (count < 0 && setting.Import)
					{
						setting.Import = false;
					}

					// A dependency whose group and setting names are equal shows once:
					// ("Rooms","Rooms") gives "Rooms", and ("Staff","Rooms") gives "Staff -
					// Rooms".
					string dependsOn = string.Join(", ", DependenciesOf(setting).Select(d => string.Equals(d.Item1, d.Item2, StringComparison.OrdinalIgnoreCase) ? d.Item2 : string.Format("{0} - {1}", d.Item1, d.Item2)));
					// The group cell is left blank when the group repeats the previous row's,
					// which relies on the list being grouped.
					int row = dataGridViewSettings.Rows.Add(setting.Import,
						string.Equals(lastGroup, setting.GroupName, StringComparison.OrdinalIgnoreCase) ? string.Empty : setting.GroupName,
						setting.SettingName,
						count < 0 ? ApplicationObjects.DataDictionary.GetText("*.M.CANNOTLOADDATABASE") : count.ToString(),
						dependsOn);
					// Handlers find the setting through this Tag, so every row added must get one.
					dataGridViewSettings.Rows[row].Tag = setting;
					dataGridViewSettings.Rows[row].ReadOnly = count < 0;
					lastGroup = setting.GroupName;
				}
			}
			finally
			{
				refreshing = wasRefreshing;
			}
			EnableButtons();
		}

		/// <summary>
		/// Shows the import flags of the settings again
		/// </summary>
		private void RefreshImportFlags()
		{
			// Writes each setting's Import into its check cell, with refreshing set so the writes
			// are not handled as user edits.
			bool wasRefreshing = refreshing;
			refreshing = true;
			try
			{
				foreach (DataGridViewRow row in dataGridViewSettings.Rows)
				{
					if (row.Tag != null)
					{
						row.Cells[ImportColumn.Index].Value = ((IPriorYearSettingImport)row.Tag).Import;
					}
				}
			}
			finally
			{
				refreshing = wasRefreshing;
			}
		}

		private void EnableButtons()
		{
			// The buttons need both an open database and at least one offered setting.
			bool loaded = priorYearDatabase != null && settings.Count > 0;
			buttonSelectRecords.Enabled = loaded && dataGridViewSettings.CurrentRow != null;
			buttonSelectAll.Enabled = loaded;
			buttonDeselectAll.Enabled = loaded;
			buttonImport.Enabled = loaded && settings.Any(s => s.Import);
		}

		/// <summary>
		/// Disposes every disposable setting and the database, and clears the list and the rows. It
		/// runs before another database is loaded and when the form is disposed.
		/// </summary>
		private void ReleaseSettings()
		{
			foreach (IPriorYearSettingImport setting in settings)
			{
				INotifyPropertyChanged notifying = setting as INotifyPropertyChanged;
				if (notifying != null)
				{
					notifying.PropertyChanged -= Setting_PropertyChanged;
				}
				(setting as IDisposable)?.Dispose();
			}
			settings.Clear();
			dataGridViewSettings.Rows.Clear();
			(priorYearDatabase as IDisposable)?.Dispose();
			priorYearDatabase = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseSettings();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Events
		/// <summary>
		/// A setting chosen or dropped tells the others, which may follow it
		/// </summary>
		private void Setting_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			IPriorYearSettingImport changed = sender as IPriorYearSettingImport;
			// Only changes to Import are passed on to the other settings.
			if (changed == null || e.PropertyName != "Import")
			{
				return;
			}

			// The loop runs over a copy of the list, leaving out the setting that changed.
			foreach (IPriorYearSettingImport other in settings.Where(s => s != changed).ToList())
			{
				other.OtherSettingImportChanged(changed.GroupName, changed.SettingName, changed.Import);
			}
			// The other settings may have changed their own Import in response, so every check
			// cell is shown again.
			RefreshImportFlags();
			EnableButtons();
		}

		private void ButtonBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = ApplicationObjects.DataDictionary.GetText("A.L.PriorYearDatabaseFilter");
				dialog.CheckFileExists = true;
				dialog.Title = ApplicationObjects.DataDictionary.GetText("A.L.PriorYearDatabase");
				if (!string.IsNullOrEmpty(priorYearFile))
				{
					// The dialog opens in the folder of the database loaded last, if there is one.
					dialog.InitialDirectory = Path.GetDirectoryName(priorYearFile);
				}
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					LoadDatabase(dialog.FileName);
				}
			}
		}

		private void DataGridViewSettings_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			// A check box edit is committed at once, so CellValueChanged runs on the click and not
			// only when the cell loses focus.
			if (dataGridViewSettings.IsCurrentCellDirty && dataGridViewSettings.CurrentCell is DataGridViewCheckBoxCell)
			{
				dataGridViewSettings.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		private void DataGridViewSettings_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// Changes made by code, header cells and columns other than Import are ignored.
			if (refreshing || e.RowIndex < 0 || e.ColumnIndex != ImportColumn.Index)
			{
				return;
			}

			IPriorYearSettingImport setting = (IPriorYearSettingImport)dataGridViewSettings.Rows[e.RowIndex].Tag;
			// Setting Import can raise PropertyChanged, which updates the other settings and their
			// check cells.
			setting.Import = Convert.ToBoolean(dataGridViewSettings.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
			EnableButtons();
		}

		private void ButtonSelectRecords_Click(object sender, EventArgs e)
		{
			IPriorYearSettingImport setting = dataGridViewSettings.CurrentRow?.Tag as IPriorYearSettingImport;
			if (setting != null && priorYearDatabase != null)
			{
				// When the user picks records, the setting is also chosen for import; the rows are
				// rebuilt because its count can change.
				if (setting.SelectRecords(priorYearDatabase))
				{
					setting.Import = true;
				}
				RefreshRows();
			}
		}

		private void ButtonSelectAll_Click(object sender, EventArgs e)
		{
			foreach (DataGridViewRow row in dataGridViewSettings.Rows)
			{
				// Read-only rows are settings that couldn't be counted, so they stay unchosen.
				if (!row.ReadOnly)
				{
					((IPriorYearSettingImport)row.Tag).Import = true;
				}
			}
			RefreshImportFlags();
			EnableButtons();
		}

		private void ButtonDeselectAll_Click(object sender, EventArgs e)
		{
			foreach (DataGridViewRow row in dataGridViewSettings.Rows)
			{
				((IPriorYearSettingImport)row.Tag).Import = false;
			}
			RefreshImportFlags();
			EnableButtons();
		}

		private void ButtonImport_Click(object sender, EventArgs e)
		{
			// The returned report is not used here; ImportSettings already shows it and the
			// totals.
			ImportSettings();
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// A three-column table: the database row, the grid across all columns, then the buttons.
		/// Close is the CancelButton, so Esc closes the form.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.labelDatabase = new Label();
			this.textBoxDatabase = new TextBox();
			this.buttonBrowse = new Button();
			this.dataGridViewSettings = new DataGridView();
			this.ImportColumn = new DataGridViewCheckBoxColumn();
			this.GroupColumn = new DataGridViewTextBoxColumn();
			this.SettingColumn = new DataGridViewTextBoxColumn();
			this.CountColumn = new DataGridViewTextBoxColumn();
			this.DependsOnColumn = new DataGridViewTextBoxColumn();
			this.flowLayoutPanelButtons = new FlowLayoutPanel();
			this.buttonSelectRecords = new Button();
			this.buttonSelectAll = new Button();
			this.buttonDeselectAll = new Button();
			this.groupBoxReportTo = new GroupBox();
			this.flowLayoutPanelReportTo = new FlowLayoutPanel();
			this.radioButtonScreen = new RadioButton();
			this.radioButtonPrinter = new RadioButton();
			this.buttonImport = new Button();
			this.buttonClose = new Button();
			this.tableLayoutPanel1.SuspendLayout();
			((ISupportInitialize)(this.dataGridViewSettings)).BeginInit();
			this.flowLayoutPanelButtons.SuspendLayout();
			this.groupBoxReportTo.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.labelDatabase, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.textBoxDatabase, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.buttonBrowse, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.dataGridViewSettings, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanelButtons, 0, 2);
			this.tableLayoutPanel1.SetColumnSpan(this.dataGridViewSettings, 3);
			this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanelButtons, 3);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.Padding = new Padding(6);
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			// 
			// labelDatabase
			// 
			this.labelDatabase.Anchor = AnchorStyles.Left;
			this.labelDatabase.AutoSize = true;
			this.labelDatabase.Name = "labelDatabase";
			this.labelDatabase.Text = "A.L.PriorYearDatabase";
			// 
			// textBoxDatabase
			// 
			this.textBoxDatabase.Dock = DockStyle.Fill;
			this.textBoxDatabase.Name = "textBoxDatabase";
			this.textBoxDatabase.ReadOnly = true;
			this.textBoxDatabase.TabStop = false;
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.MinimumSize = new Size(100, 28);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Text = "*.L.ActionBrowse";
			this.buttonBrowse.Click += new EventHandler(this.ButtonBrowse_Click);
			// 
			// dataGridViewSettings
			// 
			this.dataGridViewSettings.AllowUserToAddRows = false;
			this.dataGridViewSettings.AllowUserToDeleteRows = false;
			this.dataGridViewSettings.AllowUserToResizeRows = false;
			this.dataGridViewSettings.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridViewSettings.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewSettings.Columns.AddRange(new DataGridViewColumn[] {
			this.ImportColumn,
			this.GroupColumn,
			this.SettingColumn,
			this.CountColumn,
			this.DependsOnColumn});
			this.dataGridViewSettings.Dock = DockStyle.Fill;
			this.dataGridViewSettings.MultiSelect = false;
			this.dataGridViewSettings.Name = "dataGridViewSettings";
			this.dataGridViewSettings.RowHeadersVisible = false;
			this.dataGridViewSettings.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewSettings.CurrentCellDirtyStateChanged += new EventHandler(this.DataGridViewSettings_CurrentCellDirtyStateChanged);
			this.dataGridViewSettings.CellValueChanged += new DataGridViewCellEventHandler(this.DataGridViewSettings_CellValueChanged);
			this.dataGridViewSettings.SelectionChanged += (s, e) => this.EnableButtons();
			// 
			// ImportColumn
			// 
			this.ImportColumn.FillWeight = 12F;
			this.ImportColumn.HeaderText = "*.L.IMPORT";
			this.ImportColumn.Name = "ImportColumn";
			// 
			// GroupColumn
			// 
			this.GroupColumn.FillWeight = 30F;
			this.GroupColumn.HeaderText = "A.L.PriorYearGroup";
			this.GroupColumn.Name = "GroupColumn";
			this.GroupColumn.ReadOnly = true;
			// 
			// SettingColumn
			// 
			this.SettingColumn.FillWeight = 30F;
			this.SettingColumn.HeaderText = "A.L.PriorYearSetting";
			this.SettingColumn.Name = "SettingColumn";
			this.SettingColumn.ReadOnly = true;
			// 
			// CountColumn
			// 
			this.CountColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			this.CountColumn.FillWeight = 12F;
			this.CountColumn.HeaderText = "A.L.PriorYearCount";
			this.CountColumn.Name = "CountColumn";
			this.CountColumn.ReadOnly = true;
			// 
			// DependsOnColumn
			// 
			this.DependsOnColumn.FillWeight = 40F;
			this.DependsOnColumn.HeaderText = "A.L.PriorYearDependsOn";
			this.DependsOnColumn.Name = "DependsOnColumn";
			this.DependsOnColumn.ReadOnly = true;
			// 
			// flowLayoutPanelButtons
			// 
			this.flowLayoutPanelButtons.AutoSize = true;
			this.flowLayoutPanelButtons.Controls.Add(this.buttonSelectRecords);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonSelectAll);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonDeselectAll);
			this.flowLayoutPanelButtons.Controls.Add(this.groupBoxReportTo);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonImport);
			this.flowLayoutPanelButtons.Controls.Add(this.buttonClose);
			this.flowLayoutPanelButtons.Dock = DockStyle.Fill;
			this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
			// 
			// buttonSelectRecords
			// 
			this.buttonSelectRecords.Anchor = AnchorStyles.Bottom;
			this.buttonSelectRecords.MinimumSize = new Size(110, 28);
			this.buttonSelectRecords.Name = "buttonSelectRecords";
			this.buttonSelectRecords.Text = "*.L.SELECTRECORDSBUTTON";
			this.buttonSelectRecords.Click += new EventHandler(this.ButtonSelectRecords_Click);
			// 
			// buttonSelectAll
			// 
			this.buttonSelectAll.Anchor = AnchorStyles.Bottom;
			this.buttonSelectAll.MinimumSize = new Size(100, 28);
			this.buttonSelectAll.Name = "buttonSelectAll";
			this.buttonSelectAll.Text = "*.L.SELECTALLBUTTON";
			this.buttonSelectAll.Click += new EventHandler(this.ButtonSelectAll_Click);
			// 
			// buttonDeselectAll
			// 
			this.buttonDeselectAll.Anchor = AnchorStyles.Bottom;
			this.buttonDeselectAll.MinimumSize = new Size(100, 28);
			this.buttonDeselectAll.Name = "buttonDeselectAll";
			this.buttonDeselectAll.Text = "*.L.DESELECTALLBUTTON";
			this.buttonDeselectAll.Click += new EventHandler(this.ButtonDeselectAll_Click);
			// 
			// groupBoxReportTo
			// 
			this.groupBoxReportTo.Controls.Add(this.flowLayoutPanelReportTo);
			this.groupBoxReportTo.Name = "groupBoxReportTo";
			this.groupBoxReportTo.Size = new Size(220, 50);
			this.groupBoxReportTo.Text = "A.L.PriorYearReportTo";
			// 
			// flowLayoutPanelReportTo
			// 
			this.flowLayoutPanelReportTo.Controls.Add(this.radioButtonScreen);
			this.flowLayoutPanelReportTo.Controls.Add(this.radioButtonPrinter);
			this.flowLayoutPanelReportTo.Dock = DockStyle.Fill;
			this.flowLayoutPanelReportTo.Name = "flowLayoutPanelReportTo";
			// 
			// radioButtonScreen
			// 
			this.radioButtonScreen.AutoSize = true;
			this.radioButtonScreen.Checked = true;
			this.radioButtonScreen.Name = "radioButtonScreen";
			this.radioButtonScreen.Text = "*.L.PRINTTOSCREEN";
			// 
			// radioButtonPrinter
			// 
			this.radioButtonPrinter.AutoSize = true;
			this.radioButtonPrinter.Name = "radioButtonPrinter";
			this.radioButtonPrinter.Text = "*.L.PRINTTOPRINTER";
			// 
			// buttonImport
			// 
			this.buttonImport.Anchor = AnchorStyles.Bottom;
			this.buttonImport.MinimumSize = new Size(100, 28);
			this.buttonImport.Name = "buttonImport";
			this.buttonImport.Text = "*.L.IMPORT";
			this.buttonImport.Click += new EventHandler(this.ButtonImport_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = AnchorStyles.Bottom;
			this.buttonClose.DialogResult = DialogResult.Cancel;
			this.buttonClose.MinimumSize = new Size(100, 28);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Text = "*.L.CloseButton";
			// 
			// FrmPriorYearSettingsImport
			// 
			this.CancelButton = this.buttonClose;
			this.ClientSize = new Size(820, 460);
			this.Controls.Add(this.tableLayoutPanel1);
			this.MinimizeBox = false;
			this.Name = "FrmPriorYearSettingsImport";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((ISupportInitialize)(this.dataGridViewSettings)).EndInit();
			this.flowLayoutPanelButtons.ResumeLayout(false);
			this.groupBoxReportTo.ResumeLayout(false);
			this.groupBoxReportTo.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
