using System;
using System.Data;
using System.IO;
using DradaVia.ED.Gov.Packaging;
using DradaVia.ED.Gov.Packaging.ProblemDomain;
using DradaVia.ED.Gov.Stubs;
using Mono.Data.Sqlite;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    /// <summary>
    /// A school database of the packaging process tests: a copy of the program's school database holding
    /// only the setup and the students made for the tests (codes and SSNs starting with 3). The program works on it
    /// while the test runs, so the processes that go through every student or every fund see these alone.
    /// </summary>
    internal sealed class PackagingData : IDisposable
    {
        /// <summary>
        /// AY profile of the tests: two full-time terms, half of each aid type in each
        /// </summary>
        public const string Profile = "AY3";

        /// <summary>
        /// Query of the tests' methodology: the students whose SSN starts with 3
        /// </summary>
        public const string Query = "Packaging 3";

        /// <summary>
        /// The five students: Adams (EFC 0, Pell eligible), Baker (EFC 1000), Clark (EFC 2500), Davis (EFC 9000),
        /// all with the 10000 budget B3, and Evans (EFC 500) with the 16000 budget B3X
        /// </summary>
        public const string Adams = "300000001", Baker = "300000002", Clark = "300000003", Davis = "300000004", Evans = "300000005";

        /// <summary>
        /// The template is made once for the whole run. Each instance then works on its own copy,
        /// so tests don't share changes.
        /// </summary>
        private static readonly Lazy<string> Template = new Lazy<string>(MakeTemplate);

        private readonly IDatabase programDatabase;
        private readonly string file;

        /// <summary>
        /// Puts a fresh copy of the tests' database under the program
        /// </summary>
        public PackagingData()
        {
            // The template is taken from the school database in use before this instance swaps in
            // its copy.
            string template = Template.Value;
            this.programDatabase = ApplicationObjects.SchoolDatabase;
            // A fresh file name per instance keeps copies apart while one is open or still being
            // deleted.
            this.file = Path.Combine(TestProgram.Folder, "Data", "Packaging3-" + Guid.NewGuid().ToString("N") + ".db");
            File.Copy(template, this.file);
            ApplicationObjects.SchoolDatabase = new SqliteDatabase(this.file);
        }

        /// <summary>
        /// Gives the program its own school database back
        /// </summary>
        public void Dispose()
        {
            // The program's database is put back first, so nothing opens the test copy again
            // before it's deleted.
            ApplicationObjects.SchoolDatabase = this.programDatabase;
            // Pooled connections keep the file open, and a file that's still open can't be
            // deleted.
            SqliteConnection.ClearAllPools();
            // WAL mode leaves -wal and -shm files next to the database, and these go with it.
            foreach (string part in new[] { string.Empty, "-wal", "-shm" })
            {
                File.Delete(this.file + part);
            }
        }

        /// <summary>
        /// Copies the tests' database as it is now into a file of its own, which is returned
        /// </summary>
        public string CopyTo(string name)
        {
            string copy = Path.Combine(TestProgram.Folder, name);
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + this.file + ";Journal Mode=WAL"))
            {
                connection.Open();
                // The checkpoint moves everything in the WAL into the main file, so copying that
                // one file gets all the data.
                using (SqliteCommand command = new SqliteCommand("PRAGMA wal_checkpoint(TRUNCATE)", connection))
                {
                    command.ExecuteNonQuery();
                }
            }

            File.Copy(this.file, copy, true);
            return copy;
        }

        /// <summary>
        /// Runs statements on the school database
        /// </summary>
        public static void Execute(params string[] statements)
        {
            // All statements run in order on one connection with no transaction, so if one fails,
            // the ones before it stay applied.
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                foreach (string sql in statements)
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Reads rows of the school database
        /// </summary>
        public static DataTable Read(string sql)
        {
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    DataTable table = new DataTable();
                    // The reader is read to the end before the connection closes.
                    table.Load(command.ExecuteReader());
                    return table;
                }
            }
        }

        /// <summary>
        /// One value of the school database
        /// </summary>
        public static object Scalar(string sql)
        {
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    // Gives DBNull for a NULL value and null when no row matches.
                    return command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// The award of a fund to a student, 0 when none
        /// </summary>
        public static int Award(string ssn, string fund)
        {
            // Sum covers every row of the fund for the student, and with no rows it gives NULL.
            object sum = Scalar(string.Format("SELECT Sum(REV) FROM tbl_P_StudentFund WHERE SSNORIG = '{0}' AND CODE = '{1}'", ssn, fund));
            return sum is DBNull ? 0 : Convert.ToInt32(sum);
        }

        /// <summary>
        /// A field of a student's packaging record
        /// </summary>
        public static object Student(string ssn, string field)
        {
            return Scalar(string.Format("SELECT {0} FROM tbl_P_Student WHERE SSNORIG = '{1}'", field, ssn));
        }

        /// <summary>
        /// A field of a fund
        /// </summary>
        public static int Fund(string code, string field)
        {
            // A fund code with no row reads as 0, because Convert.ToInt32 of null is 0.
            return Convert.ToInt32(Scalar(string.Format("SELECT {0} FROM tbl_P_Fund WHERE CODE = '{1}'", field, code)));
        }

        /// <summary>
        /// Saves a query of module P
        /// </summary>
        public static void SaveQuery(string title, params QueryStatement[] statements)
        {
            // Deleting by title first means saving the same title again replaces the query instead
            // of adding a second one.
            Execute(string.Format("DELETE FROM tbl_A_DatabaseQuery WHERE Title = '{0}'", title));
            new PackagingQuery().SaveQuery(null, title, statements);
        }

        /// <summary>
        /// A query statement comparing the student's SSN
        /// </summary>
        public static QueryStatement Ssn(string op, string value, string join = null)
        {
            // The join links this statement to the next one, as "AND" does for the two bounds of
            // the tests' query.
            return new QueryStatement { Field = "B.F.SSNORIG", FieldID = 800, Operator = op, Value = value, StatementJoin = join };
        }

        /// <summary>
        /// Loads a student's packaging record into the packaging domain, as the package processes do
        /// </summary>
        public static PkgDomain Load(string ssn)
        {
            // Rows[0] throws when the student has no packaging record.
            DataRow record = Read(string.Format("SELECT NAMEID, TRANS FROM tbl_P_Student WHERE SSNORIG = '{0}'", ssn)).Rows[0];
            PkgDomain domain = new PkgDomain(PkgDomain.Mode.Batch);
            domain.LoadStudent(ssn, (string)record["NAMEID"], (string)record["TRANS"], true);
            return domain;
        }

        /// <summary>
        /// Packages students through the packaging domain and algorithm, as the Package menu item does for each student
        /// </summary>
        public static void Package(params string[] students)
        {
            foreach (string ssn in students)
            {
                // Each student gets a domain and an algorithm of its own, and both are disposed
                // before the next student starts.
                using (PkgDomain domain = Load(ssn))
                using (PackageAlgorithm algorithm = new PackageAlgorithm(domain))
                {
                    algorithm.Package();
                }
            }
        }

        /// <summary>
        /// Adds a student to the student database as the add student window does, then gives the student a packaging
        /// record through the packaging domain as the awards screen does: AY profile, budget, EFC, year in college
        /// </summary>
        public static void AddStudent(string ssn, string lastname, int efc, string budget, bool pell)
        {
            // NAMEID is the first two letters of the last name in upper case, so "Davis" gives
            // "DA". The name must be at least two letters long.
            Execute(
                string.Format("INSERT INTO tbl_A_Demographic (SSNORIG, SSNCURR, NAMEL, NAMEF, NAMEID, SOURCE, FTRANSNO, DEPENDENCYSTATUS, HAS_PACKAGE, HAS_NSLDS, HAS_LOAN, HAS_NOTE, HAS_DOCUTRACK, HAS_PELL, HAS_TEACH, HAS_ATB, ADDID, ADDDATETIME, UPDID, UPDDATETIME) VALUES ('{0}', '{0}', '{1}', 'Pat', '{2}', 'M', '{3}', 'D', No, No, No, No, No, No, No, No, 'TEST', Now(), 'TEST', Now())", ssn, lastname, lastname.Substring(0, 2).ToUpperInvariant(), new string('N', 100)),
                string.Format("INSERT INTO tbl_A_UserDatabase (SSNORIG, ADDID, ADDDATETIME, UPDID, UPDDATETIME) VALUES ('{0}', 'TEST', Now(), 'TEST', Now())", ssn));

            // Both student rows are inserted before this, because LoadStudent reads the student
            // from the student database.
            using (PkgDomain domain = new PkgDomain(PkgDomain.Mode.Single))
            {
                domain.LoadStudent(ssn);
                domain.SetField("tbl_P_Student", "AYPROFILE", Profile);
                domain.SetField("tbl_P_Student", "BUDCODE", budget);
                domain.SetField("tbl_P_Student", "EFC", efc);
                domain.SetField("tbl_P_Student", "PELLEFC", efc);
                domain.SetField("tbl_P_Student", "YRCOLL", 1);
                domain.SetField("tbl_P_Student", "TI", 0);
                domain.SetField("tbl_P_Student", "PC", 0);
                domain.SetField("tbl_P_Student", "PELL_ELIGIBLE", pell);
                domain.SetField("tbl_P_Student", "ENDDATE", new DateTime(2018, 3, 1));
                // A record that isn't saved stops the template from being made, so no test runs on
                // an incomplete student.
                if (!domain.Save())
                {
                    throw new InvalidOperationException("The packaging record of " + ssn + " wasn't saved");
                }
            }
        }

        /// <summary>
        /// Makes the tests' database once: the program's school database without students and packaging setup,
        /// then the setup of the tests (AY profile with two terms, Pell, grant and work-study funds with their balances,
        /// a methodology for the query's students awarding the grant then the work study, two budgets, two SAP codes)
        /// and the five students
        /// </summary>
        private static string MakeTemplate()
        {
            // The template copies the running program's database, so that program has to be
            // started.
            if (TestProgram.Desktop == null)
            {
                throw new InvalidOperationException("The program didn't start");
            }

            // A value already set is kept; true is set only when none is.
            if (!ApplicationObjects.AllowReset.HasValue)
            {
                ApplicationObjects.AllowReset = true;
            }

            IDatabase program = ApplicationObjects.SchoolDatabase;
            string template = Path.Combine(TestProgram.Folder, "Data", "Packaging3.db");
            // WAL mode here matches the program's database file.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + ((SqliteDatabase)program).Database + ";Journal Mode=WAL"))
            {
                connection.Open();
                // VACUUM INTO writes a compacted copy that includes what is still in the WAL. It
                // fails if the target file already exists and isn't empty.
                using (SqliteCommand command = new SqliteCommand("VACUUM INTO '" + template + "'", connection))
                {
                    command.ExecuteNonQuery();
                }
            }
            ApplicationObjects.SchoolDatabase = new SqliteDatabase(template);
            try
            {
                // The setup rows are inserted only after every student and setup table has been
                // emptied, so codes ending in 3 are the only ones present.
                Execute(
                    "DELETE FROM tbl_P_Student", "DELETE FROM tbl_A_DocTracking", "DELETE FROM tbl_A_UserDatabase", "DELETE FROM tbl_A_Demographic",
                    "DELETE FROM tbl_E_ISIR", "DELETE FROM tbl_A_DatabaseQuery", "DELETE FROM tbl_A_UserLayoutFields", "DELETE FROM tbl_A_UserLayout",
                    "DELETE FROM tbl_P_Term", "DELETE FROM tbl_P_TermDefinition", "DELETE FROM tbl_P_Fund", "DELETE FROM tbl_P_Fund_RemNeed",
                    "DELETE FROM tbl_P_Methodology", "DELETE FROM tbl_P_MethodologyFunds", "DELETE FROM tbl_P_Award_RemNeed",
                    "DELETE FROM tbl_P_Budget", "DELETE FROM tbl_P_SAP", "DELETE FROM tbl_P_UserFormulas",
                    "INSERT INTO tbl_P_Term ([CODE], TITLE, PELLFORMULA, PELL2PERC, EFCLENGTH, [DEFAULT], STUDENTS) VALUES ('AY3', 'Two semesters', 1, 0, 9, No, 0)",
                    "INSERT INTO tbl_P_TermDefinition ([CODE], [SEQUENCE], TERMDESC, ENROLLDESC, PELLPERC, GRANTS, PERKINS, FWS, LOANS, FSEOG, OTHERLOAN) VALUES ('AY3', 1, 'FALL', 'FULL TIME', 50, 50, 50, 50, 50, 50, 50)",
                    "INSERT INTO tbl_P_TermDefinition ([CODE], [SEQUENCE], TERMDESC, ENROLLDESC, PELLPERC, GRANTS, PERKINS, FWS, LOANS, FSEOG, OTHERLOAN) VALUES ('AY3', 2, 'SPRING', 'FULL TIME', 50, 50, 50, 50, 50, 50, 50)",
                    "INSERT INTO tbl_P_Fund ([CODE], TITLE, AIDTYPE, FUNDAWARD, BEGINBALANCE, ADJTOBALANCE, CURRBALANCE, STUDENTS, KEEP_FUND, IMPORTEDDATA) VALUES ('PELL3', 'Pell Grant', 'F', 0, 500000, 0, 500000, 0, No, No)",
                    "INSERT INTO tbl_P_Fund ([CODE], TITLE, AIDTYPE, FUNDAWARD, BEGINBALANCE, ADJTOBALANCE, CURRBALANCE, STUDENTS, KEEP_FUND, IMPORTEDDATA) VALUES ('GRANT3', 'School Grant', 'G', 0, 50000, 0, 50000, 0, No, No)",
                    "INSERT INTO tbl_P_Fund ([CODE], TITLE, AIDTYPE, FUNDAWARD, BEGINBALANCE, ADJTOBALANCE, CURRBALANCE, STUDENTS, KEEP_FUND, IMPORTEDDATA) VALUES ('WORK3', 'Work Study', 'W', 0, 20000, 0, 20000, 0, No, No)",
                    "INSERT INTO tbl_P_Methodology ([CODE], TITLE, PRIORITY, QUERY, GIFT, [SELF], STUDENTS, USEAMOUNTS) VALUES ('M3', 'Need based', 1, 'Packaging 3', 100, 100, 0, No)",
                    "INSERT INTO tbl_P_MethodologyFunds ([CODE], [SEQUENCE], FUNDCODE, FUNDPRIORITY, FUNDAWARDMIN, FUNDAWARDMAX, FUNDEFCMIN, FUNDEFCMAX) VALUES ('M3', 1, 'GRANT3', 1, 100, 4000, 0, 3000)",
                    "INSERT INTO tbl_P_MethodologyFunds ([CODE], [SEQUENCE], FUNDCODE, FUNDPRIORITY, FUNDAWARDMIN, FUNDAWARDMAX, FUNDEFCMIN, FUNDEFCMAX) VALUES ('M3', 2, 'WORK3', 2, 500, 3000, 0, 99999)",
                    "INSERT INTO tbl_P_Budget ([CODE], TITLE, PRIORITY, QUERY, TUITION, LOANFEE, ROOM, BOOKS, TRANSPORTATION, MISCELLANEOUS, PELLCOA, STUDENTS) VALUES ('B3', 'Resident', 2, NULL, 6000, 0, 3000, 1000, 0, 0, 10000, 0)",
                    "INSERT INTO tbl_P_Budget ([CODE], TITLE, PRIORITY, QUERY, TUITION, LOANFEE, ROOM, BOOKS, TRANSPORTATION, MISCELLANEOUS, PELLCOA, STUDENTS) VALUES ('B3X', 'Non-resident', 1, 'Packaging 3 high EFC', 12000, 0, 3000, 1000, 0, 0, 16000, 0)",
                    "INSERT INTO tbl_P_SAP (SAPCODE, [DESCRIPTION], PKGFLAG) VALUES ('3A', 'Meets progress', No)",
                    "INSERT INTO tbl_P_SAP (SAPCODE, [DESCRIPTION], PKGFLAG) VALUES ('3H', 'Not meeting progress', Yes)",
                    "INSERT INTO tbl_A_Document ([Module], CODE, TITLE, REQPACKAGE, REQVERIFY) VALUES ('P', '3DOC', 'Tax return', Yes, No)");
                // The SSN bounds run from 300000000 up to, but not including, 400000000, so all
                // five students fall in them.
                SaveQuery(Query, Ssn(">=", "300000000", "AND"), Ssn("<", "400000000"));
                // This query picks the B3X budget for EFCs from 5000. The students below get their
                // budget set directly instead.
                SaveQuery("Packaging 3 high EFC", new QueryStatement { Field = "P.F.EFC", FieldID = 866, Operator = ">=", Value = "5000" });

                // Students are added after the setup because their records name the AY3 profile
                // and the B3 and B3X budgets.
                AddStudent(Adams, "Adams", 0, "B3", true);
                AddStudent(Baker, "Baker", 1000, "B3", false);
                AddStudent(Clark, "Clark", 2500, "B3", false);
                AddStudent(Davis, "Davis", 9000, "B3", false);
                AddStudent(Evans, "Evans", 500, "B3X", false);
                // The setup rows are inserted with STUDENTS = 0, and this check recounts them from
                // the five students.
                TestProgram.Startup.GetModule("P").VerifyDatabase();
            }
            finally
            {
                // The program's database comes back even when making the template fails.
                ApplicationObjects.SchoolDatabase = program;
                SqliteConnection.ClearAllPools();
            }

            // The WAL is checkpointed into the template file because the constructor copies only
            // that file.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + template + ";Journal Mode=WAL"))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand("PRAGMA wal_checkpoint(TRUNCATE)", connection))
                {
                    command.ExecuteNonQuery();
                }
            }

            return template;
        }
    }
}
