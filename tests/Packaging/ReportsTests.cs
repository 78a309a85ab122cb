/*
 * Checks the packaging reports by running each one as the print screen would, writing it to a PDF
 * file and searching the extracted text. A fixed set of students with packaged awards is added
 * once per test run through a static Lazy, and EnsureSetup runs before each test. RunReport places
 * the options' view on a shown form, sets file output and an optional password, and runs the
 * report while a background task closes and records any modal dialog. It then returns the PDF
 * text. Enter sets control values by reflection, and SSNFile writes SSN lists for the options that
 * read them from a file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DradaVia.ED.Gov.Packaging.Reports;
using Xunit;
using static DradaVia.ED.Gov.Tests.Packaging.PackagingReportsData;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    public class ReportsTests
    {
        /// <summary>
        /// xUnit creates the class again for each test, so the static Lazy makes the students be
        /// added only once. Its true value lets each constructor assert that this setup ran.
        /// </summary>
        private static readonly Lazy<bool> StudentsInstance = new Lazy<bool>(AddStudents);

        public ReportsTests()
        {
            EnsureSetup();
            Assert.True(StudentsInstance.Value);
        }

        [Theory]
        [InlineData(typeof(FISAPEligibleDependentOptions), "FISAP Eligible Dependent Students", "500-50-0001 ADAMS, ANN Q.")]
        [InlineData(typeof(FISAPEligibleIndependentOptions), "FISAP Eligible Independent Students", "500-50-0004 DUNN, DAN Q.")]
        [InlineData(typeof(FISAPDependentSummaryOptions), "FISAP Dependent Students Summary", "$24,000 - $29,999")]
        [InlineData(typeof(FISAPIndependentSummaryOptions), "FISAP Independent Students Summary", "$30,000 and over")]
        public void FISAPReportsAreMadeByApplicationProcessing(Type options, string title, string line)
        {
            // Each options type is built by reflection, so one theory covers the four FISAP
            // reports. DUNN is listed among the independent students because AddStudents gives
            // that student dependency status I.
            string text = RunReport((IReportOptions)Activator.CreateInstance(options), "fisap.pdf");

            Assert.Contains(title, text);
            Assert.Contains(line, text);
        }

        [Fact]
        public void AwardLetterOfOneStudentShowsItsFundsAndCountsTheLetter()
        {
            // The letter count is read before the run so that the increment can be checked
            // afterwards.
            int letters = (int)Select("SELECT ALCT FROM tbl_P_Student WHERE SSNORIG = '500500001'").Rows[0][0];
            LettersAwardOptions options = new LettersAwardOptions();
            ((LettersAwardUI)options.GetInterface()).SSN = "500500001";

            string text = RunReport(options, "letter.pdf");

            Assert.Contains("Dear ANN Q. ADAMS", text);
            // The grant awarded in two splits shows as one fund
            string amounts = text.Replace("¤", string.Empty).Replace("$", string.Empty);
            // Currency marks are stripped so that the amounts compare as bare numbers. ADAMS has
            // grant awards of 500 and 50 per term, shown as 550 in each of two terms and 1,100 in
            // all. SEOG at 100 per term gives 200, and with the work study's 500, the total is
            // 1100 + 200 + 500 = 1800.
            Assert.Contains("Test Grant [] 550 550 1,100", amounts);
            Assert.Contains("Test SEOG [] 100 100 200", amounts);
            Assert.Contains("Total Awarded Funds 1,800", amounts);
            // The letter covers one student only, so BAKER must not appear.
            Assert.DoesNotContain("BAKER", text);
            DataTable student = Select("SELECT ALCT, ALMAILDT FROM tbl_P_Student WHERE SSNORIG = '500500001'");
            // Printing the letter adds one to ALCT and stamps ALMAILDT with today's date.
            Assert.Equal(letters + 1, student.Rows[0]["ALCT"]);
            Assert.Equal(DateTime.Today, ((DateTime)student.Rows[0]["ALMAILDT"]).Date);
        }

        [Fact]
        public void AwardLettersOfAnSSNFileAreMailedToStudentsWithAnAddress()
        {
            string outbox = Path.Combine(TestProgram.Folder, "Output", "Outbox");
            // Message files already in the outbox are noted so that only those written by this run
            // are counted.
            string[] before = Directory.Exists(outbox) ? Directory.GetFiles(outbox, "message.txt", SearchOption.AllDirectories) : new string[0];
            LettersAwardOptions options = new LettersAwardOptions();
            options.GetInterface();
            options.OnSingleMultipleChange(false);
            Assert.True(options.ValidateSSNFile(SSNFile("500500001", "500500002")));
            options.OutputTo = PrintingEnum.PrinterOutputOptions.Email;

            Assert.True(options.Run());

            string[] messages = Directory.GetFiles(outbox, "message.txt", SearchOption.AllDirectories).Except(before).ToArray();
            // Of the two students in the file, only ADAMS was given an address, so exactly one
            // message is written, and its first line names the recipient.
            Assert.Equal(new[] { "To: ann@example.edu" }, messages.Select(m => File.ReadAllLines(m)[0]));
            // The letter is the single PDF in the message's folder.
            string letter = Directory.GetFiles(Path.GetDirectoryName(messages[0]), "*.pdf").Single();
            Assert.Contains("Dear ANN Q. ADAMS", PdfText(letter));
        }

        [Fact]
        public void FundMaintenanceListsEachFundWithItsBalances()
        {
            string text = RunReport(new ListFundMaintenanceOptions(), "funds.pdf");

            Assert.Contains("List Fund Maintenance", text);
            // Each line gives the fund code, its title and its aid type letter.
            Assert.Contains("R5GRANT Test Grant G", text);
            Assert.Contains("R5SEOG Test SEOG E", text);
        }

        [Fact]
        public void StudentsByFundCodeListsTheStudentsAwardedTheFund()
        {
            ListStudentsByFundCodeOptions options = new ListStudentsByFundCodeOptions();
            // The fund code is entered in the options' edit box, which limits the report to that
            // fund, and only ADAMS holds SEOG.
            Enter(options.GetInterface(), "gEditBoxButtonFundCode", Seog);

            string text = RunReport(options, "byfund.pdf");

            Assert.Contains("R5SEOG 500-50-0001 AD 01 ADAMS ANN", text);
            Assert.DoesNotContain("500-50-0002", text);
        }

        [Fact]
        public void PackagedStudentsListsTheFundsOfEachPackagedStudent()
        {
            string text = RunReport(new ListPackagedStudentsOptions(), "packaged.pdf");

            Assert.Contains("500-50-0001 AD 01 ADAMS ANN R5GRANT", text);
            Assert.Contains("500-50-0002 BA 01 BAKER BOB R5GRANT", text);
            // COLE has status R rather than P, so that student is left out.
            Assert.DoesNotContain("500-50-0003", text);
        }

        [Fact]
        public void PackagedStudentsWithoutFundsAreMarkedWithoutASummary()
        {
            ListPackagedStudentsOptions options = new ListPackagedStudentsOptions();
            ((CheckBox)options.GetInterface().Controls.Find("checkBoxIDStudentsWOFunds", true).Single()).Checked = true;

            string text = RunReport(options, "packagednofunds.pdf");

            // With the option checked, ABBOTT, who has no funds, is listed with a # after the SSN.
            Assert.Contains("500-50-0000# AB 01 ABBOTT AL", text);
            // The text from ABBOTT up to the next student's SSN is that student's part of the
            // report alone. It must have no funds total, while ADAMS's part has one.
            string abbott = text.Substring(text.IndexOf("ABBOTT"), text.IndexOf("500-50-0001") - text.IndexOf("ABBOTT"));
            Assert.DoesNotContain("Total funds awarded", abbott);
            Assert.Contains("Total funds awarded", text.Substring(text.IndexOf("ADAMS")));
        }

        [Fact]
        public void UnpackagedStudentsListsStudentsNotYetPackaged()
        {
            string text = RunReport(new ListUnpackagedStudentsOptions(), "unpackaged.pdf");

            // COLE, with status R, is the one student not packaged.
            Assert.Contains("500-50-0003 CO 01 COLE CAT R", text);
            Assert.DoesNotContain("500-50-0001", text);
        }

        [Fact]
        public void EnteredPackagingRecordsListsEachRecordWithItsSource()
        {
            string text = RunReport(new ListEnteredPackagingRecordsOptions(), "entered.pdf");

            Assert.Contains("List Entered Packaging Records", text);
            Assert.Contains("500-50-0003 CO 01 COLE CAT E", text);
        }

        [Fact]
        public void FundsForecastTotalsTheAwardsOfAFund()
        {
            ListFundsForecastOptions options = new ListFundsForecastOptions();
            Enter(options.GetInterface(), "gEditBoxButtonFundCode", Work);

            string text = RunReport(options, "forecast.pdf");

            // The work study's total is 500, from ADAMS's 250 per term, and its balance is 8500,
            // as set in AddStudents. The \S* lets a currency mark stand before each amount.
            Assert.Matches(@"R5WORK Test Work-Study W \S*500 \S*500 \S*8,500 0 1 0 0", text);
            Assert.DoesNotContain("R5GRANT", text);
        }

        [Fact]
        public void PackagingSetupPrintsProfilesFundsAndBudgets()
        {
            string text = RunReport(new ListPackagingSetupOptions(), "setup.pdf");

            Assert.Contains("Code: R5AY", text);
            Assert.Contains("Fund code: R5GRANT", text);
            Assert.Contains("Budget code: R5B", text);
        }

        [Fact]
        public void PackagingRecordsOfTheSSNFileChosenLastArePrintedInOneProtectedFile()
        {
            PackagingRecordOptions options = new PackagingRecordOptions();
            options.GetInterface();
            options.OnSingleMultipleChange(false);
            Assert.True(options.ValidateSSNFile(SSNFile("500500003")));
            // The second SSN file replaces the first, so 500500003 is not printed.
            Assert.True(options.ValidateSSNFile(SSNFile("500500001", "500500002")));

            // The report is written for many students and protected with a password.
            string text = RunReport(options, "records.pdf", "r5secret", false);

            // Reading the file without the password throws.
            Assert.Throws<PdfSharpCore.Pdf.IO.PdfReaderException>(() => PdfText(Path.Combine(TestProgram.Folder, "Reports", "records.pdf")));

            Assert.Contains("Student SSN: 500-50-0001", text);
            Assert.Contains("Student SSN: 500-50-0002", text);
            Assert.DoesNotContain("500-50-0003", text);
        }

        [Fact]
        public void MeasurementToolsCountAwardsAndStudentsByAidType()
        {
            MeasurementToolsFundsOptions options = new MeasurementToolsFundsOptions();
            Enter(options.GetInterface(), "gEditBoxButtonFundCode", Work);

            string text = RunReport(options, "measure.pdf");

            // With the work study fund chosen, its 500 is counted under Federal Work-Study and
            // nothing is counted under grants.
            Assert.Contains("Total awarded - Federal Work-Study 500", text);
            Assert.Contains("Total awarded - Grants 0", text);
        }

        [Fact]
        public void RecordLayoutListsTheFieldsOfAFileFormatWithTheirPositions()
        {
            // A user file format is added, and its generated ID is read back so that a field can
            // be linked to it.
            Execute("INSERT INTO tbl_A_UserLayout (CODE, TITLE, [SYSTEM]) VALUES ('R5FMT', 'Test format', 'P')");
            int id = Convert.ToInt32(Select("SELECT ID FROM tbl_A_UserLayout WHERE CODE = 'R5FMT'").Rows[0][0]);
            object field;
            using (IDbConnection connection = ApplicationObjects.ApplicationDatabase.CreateConnection())
            {
                connection.Open();
                IDbCommand command = connection.CreateCommand();
                // The query field id of the current SSN in module P is looked up to serve as the
                // format's one field.
                command.CommandText = "SELECT QryFieldID FROM tbl_A_QueryFields WHERE [Module] = 'P' AND ModuleOfField = 'B' AND [ID] = 'SSNCURR'";
                field = command.ExecuteScalar();
            }

            // The two ? markers take id and field, in that order.
            Execute("INSERT INTO tbl_A_UserLayoutFields (ID, SEQUENCE, FIELDID, RECORDTYPE) VALUES (?, 1, ?, 'A')", id, field);
            RLUserDefinedFormatOptions options = new RLUserDefinedFormatOptions();
            Enter(options.GetInterface(), "gComboBoxFormat", "R5FMT");

            string text = RunReport(options, "layout.pdf");

            Assert.Contains("File Format: R5FMT - Test format", text);
            // The field is listed by its title, followed by two numbers.
            Assert.Matches(@"Current SSN \d+ \d+", text);
        }

        [Fact]
        public void AwardsTabPrintsTheStudentsRecordLetterAndGlobalReports()
        {
            Execute("INSERT INTO tbl_A_ReportText ([SYSTEM], [TYPE], UserDefinedTitle, UserDefinedText, Greeting, NameType) VALUES ('P', 'USRDEF', 'R5 reminder', 'Please visit the aid office.', Yes, No)");
            // The component is given BAKER's SSN, and the user defined text added above becomes
            // one of its reports.
            ReportComponentFromEntry print = new ReportComponentFromEntry(true) { SSN = "500500002" };

            // Each offered report is run to its own file, named by its place in the list.
            string[] texts = print.GetAvailableReports().Select((options, i) => RunReport(options, "entry" + i + ".pdf")).ToArray();

            // The four reports come in this order: the packaging record, the award letter, the
            // user defined text and a report that names the student.
            Assert.Equal(4, texts.Length);
            Assert.Contains("Student SSN: 500-50-0002", texts[0]);
            Assert.Contains("Dear BOB Q. BAKER", texts[1]);
            Assert.Contains("Please visit the aid office.", texts[2]);
            Assert.Contains("BAKER, BOB Q.", texts[3]);
        }

        [Fact]
        public void ReportOfAStudentNotOnFileEndsWithRecordNotFound()
        {
            // No student has this SSN, so the report cannot be built.
            PackagingRecordCtrl ctrl = new PackagingRecordCtrl { IsSingle = true, SSN = "500599999", ReportName = "Packaging Record" };
            string error = null;
            ctrl.ReportError += (sender, e) => error = e.Data;

            // GenerateReport returns false, raises ReportError with the reason and leaves Report
            // null.
            Assert.False(ctrl.GenerateReport());
            Assert.Equal("Record not found", error);
            Assert.Null(ctrl.Report);
        }

        /// <summary>
        /// Adds five students, each with status P or R and their awards as fund and amount pairs.
        /// It returns true so that it can back the Lazy.
        /// </summary>
        private static bool AddStudents()
        {
            AddPackagedStudent("500500000", "AB", "ABBOTT", "AL", "P", 0, 20000, null);
            // ADAMS gets the grant twice, as two splits, plus SEOG and work study.
            AddPackagedStudent("500500001", "AD", "ADAMS", "ANN", "P", 1500, 25000, "ann@example.edu", Tuple.Create(Grant, 500), Tuple.Create(Seog, 100), Tuple.Create(Work, 250), Tuple.Create(Grant, 50));
            AddPackagedStudent("500500002", "BA", "BAKER", "BOB", "P", 0, 12000, null, Tuple.Create(Grant, 300));
            AddPackagedStudent("500500003", "CO", "COLE", "CAT", "R", 2000, 28000, null);
            AddPackagedStudent("500500004", "DU", "DUNN", "DAN", "P", 0, 35000, null, Tuple.Create(Grant, 100));
            // DUNN is made independent for the FISAP independent reports.
            Execute("UPDATE tbl_A_Demographic SET DEPENDENCYSTATUS = 'I' WHERE SSNORIG = '500500004'");

            // Packaging keeps the fund's total awarded
            Execute("UPDATE tbl_P_Fund SET FUNDAWARD = 500, CURRBALANCE = 8500 WHERE CODE = ?", Work);
            return true;
        }

        private static string SSNFile(params string[] ssns)
        {
            // A GUID name keeps each SSN file apart, and the SSNs are written one per line.
            string file = Path.Combine(TestProgram.Folder, "Reports", Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(file, ssns);
            return file;
        }

        /// <summary>
        /// Enters a value in a control of a report's options, as the user types or picks it
        /// </summary>
        private static void Enter(Control view, string name, object value)
        {
            Control control = view.Controls.Find(name, true).Single();
            // Combo boxes take the value through SelectedValue; other controls take it through a
            // Data property found by reflection.
            PropertyInfo property = control.GetType().GetProperty(control is ComboBox ? "SelectedValue" : "Data");
            property.SetValue(control, value);
            // Reading the value back checks that the control accepted it, for instance that a
            // combo box holds an item with that value.
            Assert.Equal(value, property.GetValue(control));
        }

        /// <summary>
        /// Runs a report as the print screen does, to a PDF file, and reads it; a message box shown meanwhile is closed and fails the test
        /// </summary>
        private static string RunReport(IReportOptions options, string name, string password = "", bool single = true)
        {
            string file = ReportFile(name);
            // For a single run this passes AllowSingle, so options without a single mode fall back
            // to multiple. Otherwise it passes the negation of AllowMultiple, so options without a
            // multiple mode stay single.
            options.OnSingleMultipleChange(single ? options.AllowSingle : !options.AllowMultiple);

            // The print screen shows the report's options
            using (Form screen = new Form())
            {
                // Some options have no view, in which case the form stays empty.
                Control view = options.GetInterface();
                if (view != null)
                {
                    screen.Controls.Add(view);
                }

                screen.Show();
                // Showing the form and pumping messages creates and shows the controls, as on the
                // print screen, before the run.
                Application.DoEvents();
                return Run(options, file, password);
            }
        }

        private static string Run(IReportOptions options, string file, string password)
        {
            options.OutputTo = PrintingEnum.PrinterOutputOptions.File;
            options.ReportFile = file;
            options.ReportPassword = password;
            bool dialog = false;
            // The message count taken before the run lets a failure list only the messages shown
            // during it.
            int messages = TestProgram.Messages.Count;
            using (CancellationTokenSource done = new CancellationTokenSource())
            {
                // The watcher polls for a modal form about every 100 ms until the run ends.
                Task watch = Task.Run(() =>
                {
                    while (!done.IsCancellationRequested)
                    {
                        Form shown = null;
                        try
                        {
                            // The open forms are copied first. If the collection changes while
                            // copying, the exception is caught and the next poll tries again.
                            shown = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => f.Modal);
                        }
                        catch (InvalidOperationException)
                        {
                            // The list of windows changed meanwhile
                        }

                        if (shown != null)
                        {
                            dialog = true;
                            // Close is queued on the form's own thread with BeginInvoke, because
                            // the watcher runs on a pool thread.
                            shown.BeginInvoke(new Action(shown.Close));
                        }

                        Thread.Sleep(100);
                    }
                });
                // The options must pass validation before the run.
                Assert.True(options.ValidateOptions());
                options.Run();
                // Cancelling and then waiting stops the watcher before dialog is read.
                done.Cancel();
                watch.Wait();
            }

            Assert.False(dialog, "A dialog was shown after " + string.Join(" / ", TestProgram.Messages.Skip(messages)));
            // An empty password reads the PDF with null, as an unprotected file.
            return PdfText(file, password.Length > 0 ? password : null);
        }
    }
}
