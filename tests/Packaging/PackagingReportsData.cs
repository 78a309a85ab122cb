/*
 * Creates the shared packaging setup rows once per process, adds students with packaging records
 * and per-term awards, writes import files, runs imports whose reports go to PDF files, and reads
 * those PDFs back as text. EnsureSetup must come first: it checks that the program has started and
 * then forces the one-time CreateSetup through a Lazy. Execute and Select each open their own
 * connection and bind their values to the ? placeholders in order. RunImport starts a background
 * task that closes the progress window once results appear. It then runs the import and returns
 * the report path for PdfText to read.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Content;
using PdfSharpCore.Pdf.Content.Objects;
using PdfSharpCore.Pdf.IO;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    /// <summary>
    /// Setup, students and files of the Packaging import and report tests (SSNs 5xx-xx-xxxx, codes R5...),
    /// and the reading of what the jobs wrote.
    /// </summary>
    internal static class PackagingReportsData
    {
        /// <summary>
        /// These are the codes of the rows CreateSetup inserts. AddPackagedStudent puts Profile and
        /// Budget on every student and matches fund codes against Seog and Work to pick an aid
        /// type.
        /// </summary>
        public const string Profile = "R5AY";
        public const string Budget = "R5B";
        public const string Seog = "R5SEOG";
        public const string Grant = "R5GRANT";
        public const string Work = "R5WORK";
        public const string Sap = "R5";

        /// <summary>
        /// The Lazy runs CreateSetup at most once per process however many tests call EnsureSetup,
        /// and its default thread-safe mode makes concurrent callers wait for that first run. If
        /// CreateSetup throws, the exception is cached and raised again on every later call.
        /// </summary>
        private static readonly Lazy<bool> SetupInstance = new Lazy<bool>(CreateSetup);

        /// <summary>
        /// Starts the program with the academic year profile, budget, funds and SAP code the tests use
        /// </summary>
        public static void EnsureSetup()
        {
            // Jobs run as the signed-in user on this thread and the threads it starts
            Assert.NotNull(TestProgram.Startup);
            // Both checks run before the Lazy is touched, so the setup rows are inserted only into
            // a started program's school database.
            Assert.NotNull(TestProgram.Desktop);
            Assert.True(SetupInstance.Value);
        }

        /// <summary>
        /// Opens and disposes a fresh connection per call, so consecutive calls share no
        /// transaction. If AddPackagedStudent fails partway, the rows written before the failure
        /// stay in the database.
        /// </summary>
        public static void Execute(string sql, params object[] values)
        {
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Parameters are named 1, 2, 3 and so on in argument order and fill the ?
                        // placeholders by position, so the values must follow the placeholder
                        // order in the SQL.
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter((i + 1).ToString(), values[i]));
                    }

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Binds parameters the same way as Execute but returns the rows as a DataTable.
        /// </summary>
        public static DataTable Select(string sql, params object[] values)
        {
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                    {
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter((i + 1).ToString(), values[i]));
                    }

                    DataTable table = new DataTable();
                    // Load reads every row before the using blocks dispose the command and
                    // connection, so the table stays usable after it is returned.
                    table.Load(command.ExecuteReader());
                    return table;
                }
            }
        }

        /// <summary>
        /// Adds a student (demographic row, as the ISIR import or the student bar makes it)
        /// </summary>
        public static void AddDemographic(string ssn, string nameid, string last, string first, string dependency = "D", string email = null)
        {
            // A null email is sent as DBNull.Value, because a plain null parameter value does not
            // stand for SQL NULL. FTRANSNO receives a string of 100 'N' characters.
            Execute("INSERT INTO tbl_A_Demographic (SSNORIG, NAMEID, ACTIVETRANS, NAMEL, NAMEF, NAMEM, PADDRESS, PCITY, PSTATE, PZIP, EMAIL, DEPENDENCYSTATUS, SOURCE, FTRANSNO, ADDID, ADDDATETIME, UPDID, UPDDATETIME) " +
                "VALUES (?, ?, '01', ?, ?, 'Q', '12 Elm St', 'Austin', 'TX', '78701', ?, ?, 'P', ?, 'TEST', ?, 'TEST', ?)",
                ssn, nameid, last, first, (object)email ?? DBNull.Value, dependency, new string('N', 100), DateTime.Today, DateTime.Today);
            // A second row with the same SSN goes into tbl_A_UserDatabase, with today's date as
            // both the add and update date.
            Execute("INSERT INTO tbl_A_UserDatabase (SSNORIG, ADDID, ADDDATETIME, UPDID, UPDDATETIME) VALUES (?, 'TEST', ?, 'TEST', ?)", ssn, DateTime.Today, DateTime.Today);
        }

        /// <summary>
        /// Adds a student with a packaging record in status pkgstat, two full-time terms and the funds given (code, amount per term)
        /// </summary>
        public static void AddPackagedStudent(string ssn, string nameid, string last, string first, string pkgstat, int efc, int income, string email, params Tuple<string, int>[] funds)
        {
            AddDemographic(ssn, nameid, last, first, "D", email);
            // Fund amounts are per term and there are two terms, so total is the yearly sum. For
            // funds (R5GRANT, 1000) and (R5WORK, 500), total is 3000; with efc 2000, REMAINNEED is
            // 20000 - 2000 - 3000 = 15000.
            int total = funds.Sum(f => f.Item2 * 2);
            Execute("INSERT INTO tbl_P_Student (SSNORIG, NAMEID, TRANS, PKGSTAT, PKGRSLT, AYPROFILE, BUDCODE, BUDGET, EFC, PELLEFC, TI, YRCOLL, ORIGSOURCE, REMAINNEED, PACKDATE, ALCT, ADDID, ADDDATETIME, UPDID, UPDDATETIME) " +
                "VALUES (?, ?, '01', ?, 'A', ?, ?, 20000, ?, ?, ?, 1, 'E', ?, ?, 0, 'TEST', ?, 'TEST', ?)",
                ssn, nameid, pkgstat, Profile, Budget, efc, efc, income, 20000 - efc - total, DateTime.Today, DateTime.Today, DateTime.Today);
            // Term 1 is FALL and term 2 is SPRING, both FULL TIME, matching the two term
            // definitions that CreateSetup gives the profile.
            for (int term = 1; term <= 2; term++)
            {
                Execute("INSERT INTO tbl_P_StudentTermDef (SSNORIG, NAMEID, TRANS, TERM, ENROLLDESC, TERMDESC) VALUES (?, ?, '01', ?, 'FULL TIME', ?)", ssn, nameid, term, term == 1 ? "FALL" : "SPRING");
            }

            // SPLIT numbers the funds 1, 2, … in argument order. The same number keys the fund's
            // two award-term rows, so a code passed twice still gets distinct rows.
            int split = 1;
            foreach (Tuple<string, int> fund in funds)
            {
                // R5SEOG maps to aid type E and R5WORK to W; any other code, R5GRANT included,
                // maps to G.
                string aidtype = fund.Item1 == Seog ? "E" : fund.Item1 == Work ? "W" : "G";
                // CALC and REV both hold the yearly amount, which is twice the per-term figure
                // written to each award term below.
                Execute("INSERT INTO tbl_P_StudentFund (SSNORIG, NAMEID, TRANS, CODE, SPLIT, DEC, AIDTYPE, CALC, REV) VALUES (?, ?, '01', ?, ?, 'A', ?, ?, ?)", ssn, nameid, fund.Item1, split, aidtype, fund.Item2 * 2, fund.Item2 * 2);
                for (int term = 1; term <= 2; term++)
                {
                    Execute("INSERT INTO tbl_P_StudentAwardTerms (SSNORIG, NAMEID, TRANS, TERM, CODE, SPLIT, ENROLLSTAT, AMOUNT) VALUES (?, ?, '01', ?, ?, ?, 1, ?)", ssn, nameid, term, fund.Item1, split, fund.Item2);
                }

                split++;
            }
        }

        /// <summary>
        /// Writes an import file of fixed-length records into the program's import folder
        /// </summary>
        public static string WriteImportFile(string name, params string[] records)
        {
            // The file goes under Imports in the program folder, and the folder is created if it
            // is missing.
            string file = Path.Combine(TestProgram.Folder, "Imports", name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Every record, the last one included, ends in CR LF, and the text is written as
            // ASCII.
            File.WriteAllText(file, string.Concat(records.Select(r => r + "\r\n")), Encoding.ASCII);
            return file;
        }

        /// <summary>
        /// A file in the program's report folder, removed if it exists
        /// </summary>
        public static string ReportFile(string name)
        {
            string file = Path.Combine(TestProgram.Folder, "Reports", name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // File.Delete does nothing when the file is absent. Deleting up front means a report
            // left over from an earlier run cannot pass for the new one.
            File.Delete(file);
            return file;
        }

        /// <summary>
        /// Runs an import as the import screen does, its report to a PDF file; the progress window is closed once it shows the results
        /// </summary>
        public static string RunImport(IImportOptions import, string importfile, string reportname)
        {
            string report = ReportFile(reportname);
            import.FileType = ImportEnums.FileType.NewFile;
            import.OutputTo = PrintingEnum.PrinterOutputOptions.File;
            import.ReportFile = report;
            import.ReportPassword = string.Empty;
            import.ImportFile = importfile;
            // GetInterface may return null. When it does not, reading Handle forces the control's
            // window handle to be created, as happens when the screen is shown.
            UserControl view = import.GetInterface();
            if (view != null)
            {
                // The import screen shows the import's controls on a page of the desktop
                _ = view.Handle;
            }

            // The closer is started before Run so it is already polling when the progress window
            // appears. It returns after at most about 50 seconds, either by closing the window or
            // by giving up, so the 60 second wait covers its deadline.
            Task closer = Task.Run(() => CloseProgressWithResults());
            import.Run();
            Assert.True(closer.Wait(TimeSpan.FromSeconds(60)));
            return report;
        }

        /// <summary>
        /// Text of a PDF, blanks collapsed
        /// </summary>
        public static string PdfText(string file, string password = null)
        {
            // With no password the file is opened without one; otherwise the given password is
            // used. Both modes are read-only.
            using (PdfDocument pdf = password == null ? PdfReader.Open(file, PdfDocumentOpenMode.ReadOnly) : PdfReader.Open(file, password, PdfDocumentOpenMode.ReadOnly))
            {
                StringBuilder text = new StringBuilder();
                foreach (PdfPage page in pdf.Pages)
                {
                    // ReadContent parses the page's content stream into a sequence of objects, and
                    // Collect appends the text-showing parts of it in stream order.
                    Collect(ContentReader.ReadContent(page), text);
                }

                // Words are written apart at a hyphen: an SSN reads as 500-10-0001, Work-Study as one word
                return Regex.Replace(Regex.Replace(text.ToString(), @"[\s\u00a0]+", " "), @"(\w)- (\w)", "$1-$2");
            }
        }

        /// <summary>
        /// Runs only through SetupInstance. It inserts a two-term profile, a 20000 budget, three
        /// funds and a SAP code, then returns true so EnsureSetup can assert on the Lazy value.
        /// </summary>
        private static bool CreateSetup()
        {
            // DEFAULT is bracketed because it is an SQL keyword.
            Execute("INSERT INTO tbl_P_Term (CODE, TITLE, PELLFORMULA, PELL2PERC, EFCLENGTH, [DEFAULT], STUDENTS) VALUES (?, 'Test profile', 1, 0, 9, No, 0)", Profile);
            for (int term = 1; term <= 2; term++)
            {
                // Both terms carry 50 percent for each aid kind, which together make up the whole
                // year over the two terms.
                Execute("INSERT INTO tbl_P_TermDefinition (CODE, SEQUENCE, TERMDESC, ENROLLDESC, PELLPERC, GRANTS, PERKINS, FWS, LOANS, FSEOG, OTHERLOAN) VALUES (?, ?, ?, 'FULL TIME', 50, 50, 50, 50, 50, 50, 50)", Profile, term, term == 1 ? "FALL" : "SPRING");
            }

            // The amount 20000 equals tuition 12000 plus room 6000 plus books 2000, and it matches
            // the BUDGET that AddPackagedStudent writes.
            Execute("INSERT INTO tbl_P_Budget (CODE, TITLE, PRIORITY, AMOUNT, TUITION, ROOM, BOOKS, PELLCOA, STUDENTS) VALUES (?, 'Test budget', 1, 20000, 12000, 6000, 2000, 20000, 0)", Budget);
            // Each fund starts with CURRBALANCE equal to BEGINBALANCE, since there are no
            // adjustments, awards or students yet.
            Execute("INSERT INTO tbl_P_Fund (CODE, TITLE, AIDTYPE, FUNDAWARD, BEGINBALANCE, ADJTOBALANCE, CURRBALANCE, STUDENTS) VALUES (?, 'Test SEOG', 'E', 0, 1000, 0, 1000, 0)", Seog);
            Execute("INSERT INTO tbl_P_Fund (CODE, TITLE, AIDTYPE, FUNDAWARD, BEGINBALANCE, ADJTOBALANCE, CURRBALANCE, STUDENTS) VALUES (?, 'Test Grant', 'G', 0, 50000, 0, 50000, 0)", Grant);
            Execute("INSERT INTO tbl_P_Fund (CODE, TITLE, AIDTYPE, FUNDAWARD, BEGINBALANCE, ADJTOBALANCE, CURRBALANCE, STUDENTS) VALUES (?, 'Test Work-Study', 'W', 0, 9000, 0, 9000, 0)", Work);
            Execute("INSERT INTO tbl_P_SAP (SAPCODE, DESCRIPTION, PKGFLAG) VALUES (?, 'Test SAP', No)", Sap);
            return true;
        }

        private static void CloseProgressWithResults()
        {
            // The 50 second deadline is shorter than RunImport's 60 second wait, so the wait does
            // not time out merely because this loop is still running.
            DateTime end = DateTime.Now.AddSeconds(50);
            while (DateTime.Now < end)
            {
                FrmProgressBar progress = WaitController<FrmProgressBar>.GetForm();
                // A handle must exist before BeginInvoke can be called. Shown holds off the close
                // until the results text is visible, which the window does only at the end of the
                // job.
                if (progress != null && progress.IsHandleCreated && Shown(progress))
                {
                    // This code runs on a pool thread, so Close is posted to the window's own UI
                    // thread instead of being called directly.
                    progress.BeginInvoke(new Action(progress.Close));
                    return;
                }

                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The progress window shows the results of the job in a text box made visible at the end
        /// </summary>
        private static bool Shown(Control control)
        {
            // Searches the whole control tree depth-first and stops at the first visible,
            // non-empty TextBox. Visible is false for any control whose parent is hidden.
            return control.Controls.Cast<Control>().Any(c => (c is TextBox box && box.Visible && box.Text.Length > 0) || Shown(c));
        }

        /// <summary>
        /// Only the Tj and TJ text operators add text, each followed by one space. A TJ array is
        /// walked as a sequence, so its strings join and its spacing numbers are dropped: TJ [(Hel)
        /// -20 (lo)] gives "Hello ". All other operators are ignored.
        /// </summary>
        private static void Collect(CObject item, StringBuilder text)
        {
            if (item is COperator op && (op.Name == "Tj" || op.Name == "TJ"))
            {
                Collect(op.Operands, text);
                text.Append(' ');
            }
            else if (item is CString value)
            {
                text.Append(value.Value);
            }
            else if (item is CSequence sequence)
            {
                foreach (CObject child in sequence)
                {
                    Collect(child, text);
                }
            }
        }
    }
}
