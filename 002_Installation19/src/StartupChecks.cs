/*
 * Runs desktop startup checks against the local machine and the school database, and turns each
 * problem found into a StartupMessage. RunSoftwareValidationChecks only compares the database
 * schema version with the software release, and returns false on a mismatch, a missing version or
 * an error. LoadStartupMessages resets Messages, then runs the disk, vendor, directory, memory and
 * version checks in that order, each appending to the shared list, and returns how many were
 * found. Messages that offer actions are wired to StartupTask_PerformAction, which opens a setup
 * or file-management form, opens a download page, or suppresses the message, then refreshes the
 * desktop.
 */
using System.Collections.Generic;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Management;


namespace DradaVia.ED.Gov.Global
{
    public class StartupChecks 
    {
        //This class does the startup checks which are used in the desktop.
        public System.Collections.Generic.List<DradaVia.ED.Gov.StartupMessage> Messages { get; private set; }

        public bool RunSoftwareValidationChecks()
        {
            return VerifyDatabaseVersion();
        }

        public int LoadStartupMessages()
        {
            // Clearing rather than replacing keeps the existing list object, so anything already
            // holding Messages sees the new results.
            if (Messages != null)
                Messages.Clear();
            else
                Messages = new List<StartupMessage>();

            DiskspaceCheck();
            AssumedVendorCheck();
            DirectoriesCheck();
            MemoryCheck();
            VerifyCurrentVersion();

            return Messages.Count;
        }


        /// <summary>
        /// Both action branches match e.Data against the same dictionary texts that the checks put
        /// into Item1 of task.Actions. The chosen action label therefore selects the branch. The
        /// desktop refresh at the end runs whatever happened, even when the sender is not a
        /// StartupMessage or no branch matched.
        /// </summary>
        private void StartupTask_PerformAction(object sender, SingleTypeCancelEventArgs<string> e)
        {
            StartupMessage task = sender as StartupMessage;
            if (task != null)
            {
                if (string.Equals(e.Data, ApplicationObjects.DataDictionary.GetText("*.L.ActionUpdate"), StringComparison.OrdinalIgnoreCase))
                {
                    // Message IDs are set by the checks below. "MissingVendor" comes from
                    // AssumedVendorCheck, "SoftwareUpgrade" from VerifyCurrentVersion, and the
                    // Missing…Path and Invalid…Path IDs from DirectoriesCheck.
                    if (task.ID.Equals("MissingVendor"))
                    {
                        List<IVisualComponent> controls = new List<IVisualComponent>();
                        controls.Add(new SchoolSetup());
                        using (Frm3ButtonGeneric frm = new Frm3ButtonGeneric(controls, "*.L.SETUP", false))
                            frm.ShowDialog();
                    }
                    else if (task.ID.Equals("SoftwareUpgrade"))
                    {
                        Genlib.OpenInShell("https://downloads.example/software.htm");
                    }
                    else if (task.ID.StartsWith("Missing") && task.ID.EndsWith("Path") || task.ID.StartsWith("Invalid") && task.ID.EndsWith("Path"))
                    {
                        using (FrmFileManagement frm = new FrmFileManagement())
                            frm.ShowDialog();
                    }
                }
                else if (string.Equals(e.Data, ApplicationObjects.DataDictionary.GetText("*.L.ActionSuppress"), StringComparison.OrdinalIgnoreCase))
                {
                    // Suppress records the message in the current principal's desktop settings,
                    // and Save then persists those settings. The later refresh picks up the
                    // change.
                    SecurityAccess login = (Thread.CurrentPrincipal as SecurityAccess);
                    login.Preferences.DesktopSettings.Suppress(task);
                    ApplicationObjects.DataDictionary.MessageBox("*.M.SuppressWarning", MessageBoxButtons.OK);
                    //We can use our desktop settings backup to save suppressed items to the database.
                    login.Preferences.DesktopSettings.Save();
                }
            }
            (Thread.CurrentPrincipal as SecurityAccess).Preferences.DesktopSettings.OnRefreshData(DesktopEnum.Section.All);
        }
        
        /// <summary>
        /// Only runs when the root of the application folder is a three-character drive root such
        /// as "C:\". Other roots, such as UNC shares, skip the check without adding a message.
        /// </summary>
        private void DiskspaceCheck()
        {
            string driveName = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
            if (driveName.Length == 3)
            {
                DriveInfo driveInfo = new DriveInfo(driveName.Substring(0, 1));
                // Shifting by 30 gives whole GiB, rounded down. For example, 3.5 GiB free becomes
                // 3, which gives a Warning with ID "DiskspaceCheck1". 0.6 GiB free becomes 0,
                // which gives a Critical with ID "DiskspaceCheck2". The message detail shows the
                // exact figure to one decimal through ConvertByteToGB.
                long gigabytes = driveInfo.AvailableFreeSpace >> 30;
                if (gigabytes < 1)
                {
                    Messages.Add(new StartupMessage(StartupMessage.MessageSeverity.Critical, ApplicationObjects.DataDictionary.GetText("*.M.LowDiskSpace"),
                        string.Format("{0} GB", ConvertByteToGB(driveInfo.AvailableFreeSpace).ToString("N1")), "DiskspaceCheck2",
                        GlobalModule.Instance.IdentityCode));
                }
                else if (gigabytes < 5)
                {
                    Messages.Add(new StartupMessage(StartupMessage.MessageSeverity.Warning, ApplicationObjects.DataDictionary.GetText("*.M.LowDiskSpace"),
                        string.Format("{0} GB", ConvertByteToGB(driveInfo.AvailableFreeSpace).ToString("N1")), "DiskspaceCheck1",
                        GlobalModule.Instance.IdentityCode));
                }
            }
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row. It yields null when the table
        /// has no rows and DBNull when the value is NULL, and either case raises the
        /// "MissingVendor" warning.
        /// </summary>
        private void AssumedVendorCheck()
        {
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = @"SELECT ASSUMEDVENDOR FROM tbl_E_ParmGeneral";
                    object o = cmd.ExecuteScalar();
                    if (o == null || o == DBNull.Value)
                    {
                        StartupMessage task = new StartupMessage(StartupMessage.MessageSeverity.Warning,
                            ApplicationObjects.DataDictionary.GetText("*.M.MISSING_GBL_VENDOR"),
                            string.Empty, "MissingVendor",
                            GlobalModule.Instance.IdentityCode);

                        // The Update action is offered only to principals in the school setup
                        // role. Without that role the warning appears with no action.
                        if (Thread.CurrentPrincipal.IsInRole("Global_SETUP_School"))
                            task.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionUpdate"),
                                string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionUpdate(1)"), task.Name)));
                        Messages.Add(task);
                        // The handler is attached after the task is added; it only fires when an
                        // action is chosen later.
                        task.PerformAction += StartupTask_PerformAction;
                    }
                }
            }
        }

        /// <summary>
        /// Every 'DEFAULT' row in tbl_A_Filenames is checked. An empty or NULL FILEDIR gives a
        /// Critical message, and a FILEDIR that does not exist on disk gives a Warning that carries
        /// the path as its detail.
        /// </summary>
        private void DirectoriesCheck()
        {
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = @"SELECT FILEDIR, FILEGROUP from tbl_A_Filenames where FileTitle = 'DEFAULT'";
                    IDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        if (rdr.IsDBNull(0) || string.IsNullOrEmpty(rdr.GetString(0)))
                        {
                            StartupMessage task = new StartupMessage(StartupMessage.MessageSeverity.Critical,
                                ApplicationObjects.DataDictionary.GetText(string.Format("*.M.Missing{0}Dir", rdr.GetString(1))),
                                string.Empty, string.Format("Missing{0}Path", rdr.GetString(1)),
                                GlobalModule.Instance.IdentityCode);

                            // Suppress is always offered. Update, which opens file management, is
                            // added only for the file-management setup role.
                            task.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionSuppress"),
                                string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionSuppress(1)"), task.Name)));
                            if (Thread.CurrentPrincipal.IsInRole("Global_SETUP_File Management"))
                                task.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionUpdate"),
                                    string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionUpdate(1)"), task.Name)));
                            Messages.Add(task);
                            task.PerformAction += StartupTask_PerformAction;    
                        }
                        else if (!Directory.Exists(rdr.GetString(0)))
                        {
                            StartupMessage task = new StartupMessage(StartupMessage.MessageSeverity.Warning,
                                ApplicationObjects.DataDictionary.GetText(string.Format("*.M.Missing{0}Dir(2)", rdr.GetString(1))),
                                rdr.GetString(0), string.Format("Invalid{0}Path", rdr.GetString(1)),
                                GlobalModule.Instance.IdentityCode);

                            task.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionSuppress"),
                                string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionSuppress(1)"), task.Name)));
                            if (Thread.CurrentPrincipal.IsInRole("Global_SETUP_File Management"))
                                task.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionUpdate"),
                                    string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionUpdate(1)"), task.Name)));
                            Messages.Add(task);
                            task.PerformAction += StartupTask_PerformAction;    
                        }
                    }
                }
            }
        }
    
        /// <summary>
        /// TotalVisibleMemorySize is reported in kilobytes. Because of the break below, only the
        /// first result is looked at.
        /// </summary>
        private void MemoryCheck()
        {
            try
            {
                ManagementObjectSearcher search = new ManagementObjectSearcher("select TotalVisibleMemorySize from Win32_OperatingSystem");
                foreach (ManagementObject result in search.Get())
                {
                    // 4 GiB is 4194304 KB, so this threshold sits a little under it, at about 3.9
                    // GiB, which gives the tolerance mentioned below.
                    if ((ulong)result["TotalVisibleMemorySize"] < 4089589)
                    {
                        //we need the minimum value of 4GB however, there's reported mismatches so we have some tolerance built in.
                        Messages.Add(new StartupMessage(
                            StartupMessage.MessageSeverity.Warning,
                            ApplicationObjects.DataDictionary.GetText("*.M.LowMemory"),
                            string.Format("{0} GB", ConvertKBToGB((ulong)result["TotalVisibleMemorySize"]).ToString("N1")),
                            "MemoryCheck", GlobalModule.Instance.IdentityCode));
                    }
                    break;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with silent verbosity, so a WMI error adds no message and
                // does not stop the other checks.
                ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Application, ExceptionLoggingEnum.LoggingVerbosity.Silence);
            }
        }

        /// <summary>
        /// Returns true only when the highest Tbl_A_Version.Version equals the running
        /// SoftwareRelease. A missing version, a mismatch or any exception returns false, and the
        /// first two also show a message box.
        /// </summary>
        private bool VerifyDatabaseVersion()
        {
            bool validated = true;
            try
            {
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = @"SELECT MAX([Version]) from Tbl_A_Version";
                        object result = cmd.ExecuteScalar();
                        Version schoolVersion = new Version(0, 0);
                        if (result != null)
                        {
                            // If the text does not parse, TryParse sets schoolVersion to null. The
                            // comparison below then reports a mismatch.
                            Version.TryParse(result.ToString(), out schoolVersion);
                            if (Version.Parse(ApplicationObjects.Constants.SoftwareRelease) != schoolVersion)
                            {
                                //Version Mismatch - The {0} is currently at Version {1}.
                                validated = false;
                                ApplicationObjects.DataDictionary.MessageBox("*.M.SoftwareDBVersionMismatch(2)", MessageBoxButtons.OK);
                            }
                        }
                        else
                        {
                            //"No database version was found: Run UTLPSS-E Plus or Apply PSS-E DB Schema.";
                            ApplicationObjects.DataDictionary.MessageBox("*.M.NoDatabaseVersion(2)", System.Windows.Forms.MessageBoxButtons.OK);
                            //The Desktop Main Form will close on startup if this function returns false.
                            validated = false;
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                // Logged with the second argument true, unlike the silent memory check. The result
                // is forced to false so a database failure counts as failed validation.
                ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Application);
                validated = false;
            }
            return validated;
        }

        /// <summary>
        /// Gathers the current versions of the application, the database and each DLL in the
        /// application folder. It merges them into a ClientVersion XML document kept in
        /// Tbl_A_Version.SoftwareVersion for the running release. If any recorded version is newer
        /// than the local one, it adds a "SoftwareUpgrade" message. Any exception is logged and
        /// ends the check with no message added.
        /// </summary>
        private void VerifyCurrentVersion()
        {
            try
            {
                //This will be key-based.   Application=4.0.0.11, ApplicationDatabase=19.0.0.5, Global.dll=4.0.0.3, etc.
                //Check for differing versions
                //Obtains versions of all files sitting in the bin
                List<Tuple<string, Version>> tupleList = new List<Tuple<string, Version>>();
                // Assembly.GetExecutingAssembly is the assembly containing this class, and its
                // file version is recorded as "Application". The constructor throws if the version
                // text does not parse.
                tupleList.Add(new Tuple<string, Version>("Application", new Version(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion)));
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = @"SELECT max([Version]) from Tbl_A_Version";
                        object result = cmd.ExecuteScalar();
                        // A null result is recorded as version 0.0. Any other value goes through
                        // new Version(text), which throws on unparseable text and sends control to
                        // the outer catch.
                        if (result == null)  //failure, we'll record 0 anyway.
                            tupleList.Add(new Tuple<string, Version>("ApplicationDatabase", new Version()));
                        else
                            tupleList.Add(new Tuple<string, Version>("ApplicationDatabase", new Version(result.ToString())));
                    }
                }

                DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // DLLs with no FileVersion or an unparseable one are left out of the comparison.
                foreach (FileInfo file in di.GetFiles("*.dll"))
                {
                    FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(file.FullName);
                    Version dllVersion;
                    if (Version.TryParse(fvi.FileVersion, out dllVersion))
                        tupleList.Add(new Tuple<string, Version>(file.Name, dllVersion));
                }
                //Version data is stored in the dataset using the Tbl_A_Version table.   
                string xmlver = string.Empty;
                using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
                {
                    conn.Open();
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        // The ? placeholders are positional, so the parameter name does not
                        // matter; parameters must be added in placeholder order.
                        cmd.CommandText = @"SELECT SoftwareVersion from Tbl_A_Version where Version = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", ApplicationObjects.Constants.SoftwareRelease));
                        object result = cmd.ExecuteScalar();
                        if (result != null && result != DBNull.Value)
                            //XML is stored as Binary/Blob
                            xmlver = Encoding.ASCII.GetString((byte[])result);
                        bool saveVersion = false;
                        bool versionExpired = false;
                        XDocument xdoc = null;
                        if (!string.IsNullOrEmpty(xmlver))
                        {
                            xdoc = XDocument.Parse(xmlver);
                            // For each collected version, a missing element is added and the loop
                            // stops at once. Any remaining entries are compared on a later run.
                            foreach (var tuple in tupleList)
                            {
                                if (xdoc.Root.Element(tuple.Item1) == null)
                                {
                                    xdoc.Root.Add(new XElement(tuple.Item1, tuple.Item2.ToString()));
                                    saveVersion = true;
                                    break;
                                }
                                else
                                {
                                    var docVer = new Version(xdoc.Root.Element(tuple.Item1).Value);
                                    if (tuple.Item2 < docVer)
                                        versionExpired = true;
                                    else if (docVer < tuple.Item2)
                                    {
                                        saveVersion = true;
                                        xdoc.Root.Element(tuple.Item1).Value = tuple.Item2.ToString();
                                    }
                                }
                            }
                        }
                        else  //no versions ever recorded (first installation or upgrade)
                        {
                            // With nothing stored, every collected version is written under a new
                            // ClientVersion root and saved unconditionally.
                            xdoc = new XDocument(new XElement("ClientVersion"));
                            foreach (var tuple in tupleList)
                                xdoc.Root.Add(new XElement(tuple.Item1, tuple.Item2.ToString()));
                            saveVersion = true;
                        }

                        if (versionExpired)
                        {
                            //Flag Version mismatch
                            //Request upgrade link
                            StartupMessage task = new StartupMessage(StartupMessage.MessageSeverity.Warning,
                                ApplicationObjects.DataDictionary.GetText("*.M.SoftwareUpgradeAvailable(2)"),
                                string.Empty, "SoftwareUpgrade", GlobalModule.Instance.IdentityCode);
                            // The Update action on this message makes the handler open the
                            // download page.
                            task.Actions.Add(new Tuple<string, string>(ApplicationObjects.DataDictionary.GetText("*.L.ActionUpdate"),
                                string.Format(ApplicationObjects.DataDictionary.GetText("*.L.ActionUpdate(1)"), task.Name)));
                            Messages.Add(task);
                            task.PerformAction += StartupTask_PerformAction;
                        }

                        // The XML is written back only to the row for the running release. If no
                        // such row exists, the UPDATE changes nothing.
                        if (saveVersion)
                        {
                            //Save version
                            cmd.CommandText = @"UPDATE tbl_A_Version Set SoftwareVersion = ? where Version = ?";
                            // The parameter from the SELECT is still on the command and must go,
                            // or the positional placeholders would bind the wrong values.
                            cmd.Parameters.Clear();
                            // The SoftwareVersion parameter is added first, to match the first ?.
                            // The release parameter is added second, for the WHERE clause.
                            var param = cmd.CreateParameter();
                            param.DbType = DbType.Binary;
                            param.ParameterName = "SoftwareVersion";
                            cmd.Parameters.Add(param);
                            param.Value = Encoding.ASCII.GetBytes(xdoc.ToString());
                            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("2", ApplicationObjects.Constants.SoftwareRelease));
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Application);
            }
        }

        /// <summary>
        /// Splits the input into whole GiB and a kilobyte remainder. For example, 4089589 KB gives
        /// 3 GiB (3145728 KB) plus 943861 / 1048576 ≈ 0.90, which returns about 3.90.
        /// </summary>
        private double ConvertKBToGB(ulong kb)
        {
            //This is a Global implementation although it may change.....
            ulong gigabytes = (kb >> 20);
            double kilobytes = (kb - (gigabytes << 20));
            return gigabytes + (double)(kilobytes / 1048576) ;
        }
        /// <summary>
        /// Uses the same split with 2^30 bytes per GiB. For example, 3758096384 bytes gives 3 plus
        /// 536870912 / 1073741824, which returns 3.5.
        /// </summary>
        private double ConvertByteToGB(long b)
        {
            //This is a Global implementation although it may change.....
            long gigabytes = b >> 30;
            double bytes = (b - (gigabytes << 30));
            return gigabytes + (double)(bytes / (Math.Pow(2, 30)));
        }
    }
}
