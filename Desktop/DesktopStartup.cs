using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using DradaVia.ED.Gov.Stubs;

namespace DradaVia.ED.Gov.Desktop
{
    /// <summary>
    /// Sets up the application objects, the databases, the signed-in user and the modules.
    /// </summary>
    public class DesktopStartup : IDisposable
    {
        /// <summary>
        /// Release of the software
        /// </summary>
        public const string SoftwareRelease = "19.0.0.0";

        /// <summary>
        /// Award year the software serves
        /// </summary>
        public const string AwardYear = "2018-2019";

        /// <summary>
        /// Parts whose schemas create a new database, in the order they depend on each other;
        /// in each part School.sql (Application.sql) runs first, then School.*.sql (Application.*.sql) by name
        /// </summary>
        private static readonly string[] SchemaParts = { "003_EDCore", "002_Installation19", "001_CodeApps19Apps", "004_Packaging" };

        /// <summary>
        /// Databases created from the schemas in this start
        /// </summary>
        private readonly List<string> created = new List<string>();

        /// <summary>
        /// Creates the start of the desktop for a settings file
        /// </summary>
        private DesktopStartup(string settingsfile)
        {
            SettingsFile = Path.GetFullPath(settingsfile);
            SettingsFolder = Path.GetDirectoryName(SettingsFile);
        }

        /// <summary>
        /// Full path of the settings file
        /// </summary>
        public string SettingsFile { get; private set; }

        /// <summary>
        /// Folder of the settings file: relative paths start there
        /// </summary>
        public string SettingsFolder { get; private set; }

        /// <summary>
        /// The modules, ordered so that each follows the modules it depends on
        /// </summary>
        public List<ModuleBase> Modules { get; } = new List<ModuleBase>();

        /// <summary>
        /// The signed-in user
        /// </summary>
        public SecurityAccess User { get; private set; }

        /// <summary>
        /// The user's desktop settings
        /// </summary>
        public DesktopSettings Desktop { get; private set; }

        /// <summary>
        /// Sets up the application objects and the databases, signs the user in and creates the modules
        /// </summary>
        /// <param name="settingsfile">The settings file</param>
        /// <returns>The started desktop, or null when it can't start</returns>
        public static DesktopStartup Start(string settingsfile)
        {
            DesktopStartup startup = new DesktopStartup(settingsfile);
            ApplicationOverrides overrides = ApplicationOverrides.Load(startup.SettingsFile);
            if (overrides == null)
            {
                return null;
            }

            Environment.CurrentDirectory = startup.SettingsFolder;
            XElement standins = XDocument.Load(startup.SettingsFile).Root.Element("StandIns");
            ExceptionLogger logger = new ExceptionLogger(startup.FullPath(standins?.Element("LogFile")?.Value ?? "FinancialAid.log"), overrides.LoggingLevel ?? ExceptionLoggingEnum.LoggingVerbosity.Normal);

            ApplicationObjects.Overrides = overrides;
            ApplicationObjects.Logger = logger;
            ApplicationObjects.Constants = new ApplicationConstants(SoftwareRelease, AwardYear) { ExecutablePath = AppDomain.CurrentDomain.BaseDirectory };
            ApplicationObjects.TempFiles = new TempFileManager();
            ApplicationObjects.RecordLock = new RecordLockManager();
            ApplicationObjects.ApplicationDatabase = startup.OpenDatabase(overrides.ApplicationDatabase, "Application");
            ApplicationObjects.SchoolDatabase = startup.OpenDatabase(overrides.SchoolDatabase, "School");
            ApplicationObjects.DataDictionary = new DataDictionaryManager();
            if (startup.created.Contains("School"))
            {
                startup.CreateFolders();
            }
            ReportFactory.Printer = new FolderPrinter(startup.FullPath(standins?.Element("PrinterFolder")?.Value ?? "Printed"));
            EmailMAPI.Outbox = startup.FullPath(standins?.Element("OutboxFolder")?.Value ?? "Outbox");

            startup.CreateModules();
            startup.Desktop = DesktopSettings.Load(Path.Combine(startup.SettingsFolder, "Desktop.xml"));
            startup.User = SignIn.CurrentUser(startup.Modules.Select(m => m.GetSecurityGroupComponent()).Where(g => g != null), startup.Desktop);
            try
            {
                AppDomain.CurrentDomain.SetThreadPrincipal(startup.User);
            }
            catch (System.Security.Policy.PolicyException)
            {
                // The host already gave the threads of this domain their principal.
            }

            Thread.CurrentPrincipal = startup.User;

            return startup;
        }

        /// <summary>
        /// Hands the desktop to the modules, checks their data and tells them the desktop is loading
        /// </summary>
        /// <param name="desktop">The main window</param>
        /// <returns>False if a required module's check fails or a module stops the start</returns>
        public bool Load(IApplication desktop)
        {
            foreach (ModuleBase module in Modules)
            {
                module.ParentApplication = desktop;
            }

            foreach (ModuleBase module in Modules)
            {
                if (!module.VerifyDatabase())
                {
                    ApplicationObjects.Logger.LogCustomException(string.Format("{0}: the database check failed.", module.Name), false, ExceptionLoggingEnum.ExceptionType.Database);
                    if (module.IsRequired)
                    {
                        return false;
                    }
                }
            }

            return (desktop as MainForm)?.RaiseLoading() ?? true;
        }

        /// <summary>
        /// Finds a module by its identity code
        /// </summary>
        public ModuleBase GetModule(string identitycode)
        {
            return Modules.FirstOrDefault(m => string.Equals(m.IdentityCode, identitycode, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Deletes the temporary files
        /// </summary>
        public void Dispose()
        {
            (ApplicationObjects.TempFiles as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Creates the default import, export and report folders a new school database names
        /// </summary>
        private void CreateFolders()
        {
            using (System.Data.IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (System.Data.IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT FILEDIR FROM tbl_A_Filenames WHERE FileTitle = 'DEFAULT' AND FILEDIR IS NOT NULL";
                    using (System.Data.IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Directory.CreateDirectory(FullPath(reader.GetString(0)));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Path relative to the settings folder
        /// </summary>
        private string FullPath(string path)
        {
            return Path.GetFullPath(Path.Combine(SettingsFolder, path));
        }

        /// <summary>
        /// Opens a database: Access files through Access, others through the stand-in, created from the schemas when missing
        /// </summary>
        private IDatabase OpenDatabase(string path, string schema)
        {
            string file = FullPath(path);
            string extension = Path.GetExtension(file).ToLowerInvariant();
            if (extension == ".accdb" || extension == ".mdb")
            {
                return new AccessDatabase(file, null, extension == ".mdb" ? AccessDatabase.DatabaseVersion.MDB : AccessDatabase.DatabaseVersion.ACCDB);
            }

            bool create = !File.Exists(file);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            SqliteDatabase database = new SqliteDatabase(file);
            if (create)
            {
                created.Add(schema);
                foreach (string part in SchemaParts)
                {
                    string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", part);
                    IEnumerable<string> scripts = Directory.Exists(folder) ? Directory.GetFiles(folder, schema + "*.sql") : new string[0];
                    foreach (string script in scripts.OrderBy(f => Path.GetFileName(f).Length != schema.Length + 4).ThenBy(f => f, StringComparer.Ordinal))
                    {
                        RunScript(database, File.ReadAllText(script));
                    }
                }
            }

            return database;
        }

        /// <summary>
        /// Runs the statements of a schema script, each ended by a semicolon at the end of a line
        /// </summary>
        private static void RunScript(IDatabase database, string script)
        {
            using (System.Data.IDbConnection connection = database.CreateConnection())
            {
                connection.Open();
                using (System.Data.IDbTransaction transaction = connection.BeginTransaction())
                {
                    foreach (string statement in Regex.Split(script, @";[ \t]*\r?$", RegexOptions.Multiline))
                    {
                        string sql = string.Join("\n", statement.Split('\n').Where(l => !l.TrimStart().StartsWith("--"))).Trim();
                        if (sql.Length > 0)
                        {
                            using (System.Data.IDbCommand command = database.CreateCommand(sql, connection))
                            {
                                command.Transaction = transaction;
                                command.ExecuteNonQuery();
                            }
                        }
                    }

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Creates each module found in the program's folder once, ordered by priority after the modules it depends on
        /// </summary>
        private void CreateModules()
        {
            List<ModuleBase> found = new List<ModuleBase>();
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (Exception ex) when (ex is BadImageFormatException || ex is ReflectionTypeLoadException || ex is FileLoadException)
                {
                    continue;
                }

                foreach (Type type in types.Where(t => typeof(ModuleBase).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
                {
                    found.Add((ModuleBase)Activator.CreateInstance(type));
                }
            }

            foreach (ModuleBase module in found.OrderBy(m => m.Priority))
            {
                AddAfterDependencies(module, found, new HashSet<ModuleBase>());
            }
        }

        /// <summary>
        /// Adds a module after the modules it depends on
        /// </summary>
        private void AddAfterDependencies(ModuleBase module, List<ModuleBase> found, HashSet<ModuleBase> visiting)
        {
            if (Modules.Contains(module) || !visiting.Add(module))
            {
                return;
            }

            foreach (string code in module.ModuleDependency ?? new string[0])
            {
                ModuleBase dependency = found.FirstOrDefault(m => string.Equals(m.IdentityCode, code, StringComparison.OrdinalIgnoreCase));
                if (dependency != null)
                {
                    AddAfterDependencies(dependency, found, visiting);
                }
            }

            Modules.Add(module);
        }
    }
}
