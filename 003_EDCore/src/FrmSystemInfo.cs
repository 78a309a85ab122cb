/*
 * Gathers a fixed list of caption and value pairs about the operating system, runtime, program,
 * release, databases, paths, user and machine, and shows them in a two-column list with a button
 * that copies them as text. GetSystemInformation is static and needs no window, and the
 * constructor only adds its items to the list. Each lookup copes with a missing data dictionary,
 * constants or overrides object, giving the id as caption or an empty value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Shows the system the program runs on: operating system, runtime, the program's and the databases' versions,
    /// and the paths of the program, its settings, its databases and its temporary files.
    /// </summary>
    public class FrmSystemInfo : Form
    {
        private ListView listViewInfo;
        private ColumnHeader columnItem;
        private ColumnHeader columnValue;
        private Button buttonCopy;
        private Button buttonClose;

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmSystemInfo"/> class.
        /// </summary>
        public FrmSystemInfo()
        {
            InitializeComponent();
            // Without a data dictionary the caption set in InitializeComponent stays.
            Text = ApplicationObjects.DataDictionary?.GetText("*.L.HELPSYSTEMINFORMATIONMENU") ?? Text;
            foreach (Tuple<string, string> item in GetSystemInformation())
            {
                listViewInfo.Items.Add(new ListViewItem(new[] { item.Item1, item.Item2 }));
            }
        }

        /// <summary>
        /// Gathers the information shown: a caption and a value for each item
        /// </summary>
        /// <returns>The items</returns>
        public static List<Tuple<string, string>> GetSystemInformation()
        {
            List<Tuple<string, string>> items = new List<Tuple<string, string>>();
            // GetEntryAssembly can return null when there is no managed entry assembly, so this
            // library's assembly stands in.
            Assembly program = Assembly.GetEntryAssembly() ?? typeof(FrmSystemInfo).Assembly;

            // The bitness is that of the operating system, not of this process.
            items.Add(Item("*.L.SysInfoOS", Environment.OSVersion.VersionString + (Environment.Is64BitOperatingSystem ? " (64-bit)" : " (32-bit)")));
            items.Add(Item("*.L.SysInfoRuntime", RuntimeVersion()));
            items.Add(Item("*.L.SysInfoProgram", string.Format("{0} {1}", program.GetName().Name, program.GetName().Version)));
            items.Add(Item("*.L.SysInfoRelease", ApplicationObjects.Constants?.SoftwareRelease));
            items.Add(Item("*.L.SysInfoAwardYear", ApplicationObjects.Constants?.AwardYear));
            // Opens a database connection while the list is built; a failure gives a message text
            // rather than an exception.
            items.Add(Item("*.L.SysInfoSchoolVersion", DatabaseVersion(ApplicationObjects.SchoolDatabase)));
            // The configured path wins; otherwise the folder of the assembly file is shown.
            items.Add(Item("*.L.SysInfoProgramPath", ApplicationObjects.Constants?.ExecutablePath ?? Path.GetDirectoryName(program.Location)));
            items.Add(Item("*.L.SysInfoSettings", ApplicationObjects.Overrides?.Filename));
            // Relative paths are resolved against the current directory.
            items.Add(Item("*.L.SysInfoSchoolDatabase", FullPath(ApplicationObjects.Overrides?.SchoolDatabase)));
            items.Add(Item("*.L.SysInfoApplicationDatabase", FullPath(ApplicationObjects.Overrides?.ApplicationDatabase)));
            items.Add(Item("*.L.SysInfoTempPath", Path.GetTempPath()));
            items.Add(Item("*.L.SysInfoUser", Environment.UserName));
            items.Add(Item("*.L.SysInfoMachine", Environment.MachineName));
            return items;
        }

        private static Tuple<string, string> Item(string id, string value)
        {
            // The id itself is the caption when no dictionary exists, and a null value becomes
            // empty text.
            return new Tuple<string, string>(ApplicationObjects.DataDictionary?.GetText(id) ?? id, value ?? string.Empty);
        }

        /// <summary>
        /// The runtime: Mono's own version when the program runs on Mono, the CLR version otherwise
        /// </summary>
        private static string RuntimeVersion()
        {
            // Mono.Runtime resolves only on Mono; its non-public static GetDisplayName is invoked
            // by reflection, and any null along the chain falls back to the CLR text.
            Type mono = Type.GetType("Mono.Runtime");
            MethodInfo displayName = mono?.GetMethod("GetDisplayName", BindingFlags.NonPublic | BindingFlags.Static);
            string version = displayName?.Invoke(null, null) as string;
            return string.IsNullOrEmpty(version) ? string.Format(".NET Framework CLR {0}", Environment.Version) : string.Format("Mono {0} (CLR {1})", version, Environment.Version);
        }

        /// <summary>
        /// The versions recorded in a database's tbl_A_Version
        /// </summary>
        private static string DatabaseVersion(IDatabase database)
        {
            if (database == null)
            {
                return string.Empty;
            }

            try
            {
                using (IDbConnection connection = database.CreateConnection())
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT [Version] FROM tbl_A_Version";
                        DataTable versions = new DataTable();
                        versions.Load(command.ExecuteReader());
                        // Every row is listed: rows "1" and "2" give "1, 2", and no rows give
                        // empty text.
                        return string.Join(", ", versions.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])));
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger?.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Database);
                return ApplicationObjects.DataDictionary?.GetText("*.M.NoDatabaseVersion") ?? string.Empty;
            }
        }

        private static string FullPath(string path)
        {
            // Empty or null gives empty text, since GetFullPath throws on an empty path.
            return string.IsNullOrEmpty(path) ? string.Empty : Path.GetFullPath(path);
        }

        private void ButtonCopy_Click(object sender, EventArgs e)
        {
            // One line per item, as "caption: value".
            Clipboard.SetText(string.Join(Environment.NewLine, listViewInfo.Items.Cast<ListViewItem>().Select(i => string.Format("{0}: {1}", i.SubItems[0].Text, i.SubItems[1].Text))));
        }

        /// <summary>
        /// Close is both accept and cancel button, so Enter and Escape both close the window.
        /// </summary>
        private void InitializeComponent()
        {
            listViewInfo = new ListView();
            columnItem = new ColumnHeader();
            columnValue = new ColumnHeader();
            buttonCopy = new Button();
            buttonClose = new Button();
            var buttons = new FlowLayoutPanel();
            SuspendLayout();
            // 
            // listViewInfo
            // 
            listViewInfo.Columns.AddRange(new[] { columnItem, columnValue });
            listViewInfo.Dock = DockStyle.Fill;
            listViewInfo.FullRowSelect = true;
            listViewInfo.HeaderStyle = ColumnHeaderStyle.None;
            listViewInfo.View = View.Details;
            columnItem.Width = 200;
            columnValue.Width = 480;
            // 
            // buttons
            // 
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Controls.AddRange(new Control[] { buttonClose, buttonCopy });
            buttonClose.DialogResult = DialogResult.Cancel;
            buttonClose.MinimumSize = new Size(100, 28);
            buttonClose.Text = "*.L.CloseButton";
            buttonCopy.MinimumSize = new Size(100, 28);
            buttonCopy.Text = "*.L.SysInfoCopy";
            buttonCopy.Click += ButtonCopy_Click;
            // 
            // FrmSystemInfo
            // 
            AcceptButton = buttonClose;
            CancelButton = buttonClose;
            ClientSize = new Size(700, 360);
            Controls.Add(listViewInfo);
            Controls.Add(buttons);
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "System Information";
            ResumeLayout(false);
            PerformLayout();
            ApplicationObjects.DataDictionary?.InitAllFields(buttons, false, false);
        }
    }
}
