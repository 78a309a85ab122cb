/*
 * Exercises the packaging imports both end to end and record by record. The end-to-end tests build
 * fixed-length records with the record builders below and write them with WriteImportFile. They
 * then run an import through RunImport and check the PDF report text and the rows left in the
 * school database. The layout tests skip the import and the report: Read parses one record with
 * FixedLengthFileReader, and Convert passes that parsed item through a converter worker, which
 * fills in the item's field errors and changes. Field pads every value to its width and fails the
 * test when a value is too long, so each layout's offsets stay fixed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DradaVia.ED.Gov.Packaging.Imports;
using Xunit;
using static DradaVia.ED.Gov.Tests.Packaging.PackagingReportsData;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    public class ImportsTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so EnsureSetup runs before every test.
        /// </summary>
        public ImportsTests()
        {
            EnsureSetup();
        }

        [Fact]
        public void ExternalAddAddsOrUpdatesStudentsAndRejectsABadField()
        {
            // Four records: a new student; one with a letter in the EFC field; the first student
            // again, with an empty enrollment and a new e-mail; and one whose AY profile is
            // blanked by overwriting the four characters at offset 196, where ExternalAddRecord
            // puts the profile.
            string file = WriteImportFile("EXTADD.DAT",
                ExternalAddRecord("500100001", "AL", "ALLEN", "AMY", "001500", "23", "amy@example.edu"),
                ExternalAddRecord("500100002", "BO", "BOYD", "BEN", "00X100", "11", string.Empty),
                ExternalAddRecord("500100001", "AL", "ALLEN", "AMY", "001500", string.Empty, "amy.allen@example.edu"),
                ExternalAddRecord("500100003", "CY", "CYR", "CY", "001500", "11", string.Empty).Remove(196, 4).Insert(196, "    "));
            ExternalAdd import = new ExternalAdd();
            Assert.Equal(Path.Combine("Imports", "*.*"), import.DefaultFileName);
            ((ExternalAddUI)import.GetInterface()).checkBox1.Checked = true;

            // The report that RunImport writes is turned into text, which the asserts below
            // search.
            string text = PdfText(RunImport(import, file, "extadd.pdf"));

            Assert.Contains("External Add Import Report", text);
            Assert.Contains("500-10-0001 ALLEN, AMY Q. ADDED", text);
            Assert.Contains("500-10-0002 BOYD, BEN Q. Expected Family Contribution 00X100 RECORD REJECTED", text);
            Assert.Contains("Total Records In Error: 1", text);
            // Only the part of the report before the third student's entries is searched, so the
            // warning expected for that student further down doesn't count here, and the repeated
            // record of 500100001 with an empty enrollment must raise no warning.
            Assert.DoesNotContain("WARNING", text.Substring(0, text.IndexOf("500-10-0003")));
            DataTable student = Select("SELECT s.ORIGSOURCE, s.EFC, s.AYPROFILE, s.BUDCODE, d.EMAIL FROM tbl_P_Student s INNER JOIN tbl_A_Demographic d ON s.SSNORIG = d.SSNORIG WHERE s.SSNORIG = '500100001'");
            Assert.Single(student.Rows);
            // There is one row for 500100001 although it came twice. EFC 001500 is read as 1500,
            // and the e-mail is the later record's, so the second record updated the student the
            // first one added.
            Assert.Equal(new object[] { "E", 1500, Profile, Budget, "amy.allen@example.edu" }, student.Rows[0].ItemArray);
            // Enrollment 23 in the first record gives the two terms 3/4 TIME and 1/2 TIME, and the
            // later record with an empty enrollment leaves them as they were.
            Assert.Equal(new[] { "3/4 TIME", "1/2 TIME" }, Select("SELECT ENROLLDESC FROM tbl_P_StudentTermDef WHERE SSNORIG = '500100001' ORDER BY TERM").AsEnumerable().Select(r => r.Field<string>(0)));
            // The rejected record adds nothing, not even a demographic row.
            Assert.Empty(Select("SELECT SSNORIG FROM tbl_A_Demographic WHERE SSNORIG = '500100002'").Rows);
            Assert.Contains("500-10-0003 CYR, CY Q. Academic Year Profile WARNING - An entry is required.", text);
            Assert.Contains("500-10-0003 CYR, CY Q. ADDED", text);
            // A missing profile is only a warning: the student is still added, with a null
            // AYPROFILE.
            Assert.Single(Select("SELECT SSNORIG FROM tbl_P_Student WHERE SSNORIG = '500100003' AND AYPROFILE IS NULL").Rows);
            // The import deletes its input file once it has run.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void ExternalChangeChangesFieldsByCodeOfStudentsOnFile()
        {
            AddPackagedStudent("500200001", "CA", "CARR", "CARL", "R", 1000, 30000, "carl@example.edu");
            // As this test uses them, code 6 replaces the last name, 22 the EFC and 29 the first
            // term's enrollment, and an e-mail of * clears the stored one. 500200009 was never
            // created, so its record must be rejected.
            string file = WriteImportFile("EXTCHG.DAT",
                ExternalChangeRecord("500200001", "CA", 1, "*", Tuple.Create(6, "CARR-LEE"), Tuple.Create(22, "2500"), Tuple.Create(29, "2")),
                ExternalChangeRecord("500200009", "ZZ", 1, string.Empty, Tuple.Create(6, "NOBODY")));

            string text = PdfText(RunImport(new ExternalChange(), file, "extchg.pdf"));

            Assert.Contains("500-20-0009 RECORD REJECTED - Record not found", text);
            // Accepted changes are not listed in the report, only the rejected ones.
            Assert.DoesNotContain("500-20-0001", text);
            DataTable student = Select("SELECT d.NAMEL, d.EMAIL, s.EFC, s.EXPEXTERNAL FROM tbl_P_Student s INNER JOIN tbl_A_Demographic d ON s.SSNORIG = d.SSNORIG WHERE s.SSNORIG = '500200001'");
            Assert.Equal(new object[] { "CARR-LEE", DBNull.Value, 2500, true }, student.Rows[0].ItemArray);
            Assert.Equal("3/4 TIME", Select("SELECT ENROLLDESC FROM tbl_P_StudentTermDef WHERE SSNORIG = '500200001' AND TERM = 1").Rows[0][0]);
        }

        [Fact]
        public void ExternalChangeOfTheSecondTermsEnrollmentLeavesTheFirstTerm()
        {
            AddPackagedStudent("500200003", "DE", "DEAN", "DOT", "R", 1000, 30000, null);
            // Code 30 with value 2 changes only the second term; the first keeps the FULL TIME it
            // was created with.
            string file = WriteImportFile("EXTCHG2.DAT", ExternalChangeRecord("500200003", "DE", 1, string.Empty, Tuple.Create(30, "2")));

            RunImport(new ExternalChange(), file, "extchg2.pdf");

            Assert.Equal(new[] { "FULL TIME", "3/4 TIME" }, Select("SELECT ENROLLDESC FROM tbl_P_StudentTermDef WHERE SSNORIG = '500200003' ORDER BY TERM").AsEnumerable().Select(r => r.Field<string>(0)));
        }

        [Fact]
        public void ISIRDataPullsALaterISIROfAStudentAddedByExternalAdd()
        {
            // The student comes in through External Add, which also writes the tbl_A_UserDatabase
            // row checked next.
            RunImport(new ExternalAdd(), WriteImportFile("EXTADD2.DAT", ExternalAddRecord("500100004", "DI", "DIAZ", "DAN", "001000", "11", string.Empty)), "extadd2.pdf");
            Assert.Single(Select("SELECT SSNORIG FROM tbl_A_UserDatabase WHERE SSNORIG = '500100004'").Rows);
            // AddISIR finds the demographic row made by the import, so it only adds transaction 02
            // with EFC 2000.
            AddISIR("500100004", "DI", "02", "DIAZ", "DAN", 2000);
            ISIRData import = new ISIRData();
            ISIRDataUI view = (ISIRDataUI)import.GetInterface();
            view.gEditBoxButtonAYP.Data = Profile;
            // The ISIR import takes its students from QueryData rather than from a file, so
            // RunImport gets a null file name.
            view.QueryData = Select("SELECT SSNORIG, NAMEID, TRANS FROM tbl_E_ISIR WHERE SSNORIG = '500100004'");
            RunImport(import, null, "isirdata2.pdf");

            // A student added from outside and not yet packaged takes transaction 02 and its EFC
            // of 2000 from the ISIR.
            Assert.Equal(new object[] { "02", 2000 }, Select("SELECT TRANS, EFC FROM tbl_P_Student WHERE SSNORIG = '500100004'").Rows[0].ItemArray);
        }

        [Fact]
        public void AddFundAmountsAwardsFundsWithinBalanceAndListsThemPerSSN()
        {
            AddPackagedStudent("500300001", "DA", "DALE", "DORA", "R", 0, 15000, null);
            AddPackagedStudent("500300002", "EL", "ELLIS", "EVE", "N", 0, 15000, null);
            // Sequence 1 adds 1000 of the grant and 200 of the SEOG. Sequence 2 asks 5000 more of
            // the SEOG, which the fund's balance refuses. Sequence 3 names a fund that doesn't
            // exist. Sequence 4 belongs to the student who isn't ready to package.
            string file = WriteImportFile("ADDFUND.DAT",
                AddFundRecord("500300001", "DA", 1, Tuple.Create(Grant, "01000"), Tuple.Create(Seog, "00200")),
                AddFundRecord("500300001", "DA", 2, Tuple.Create(Seog, "05000")),
                AddFundRecord("500300001", "DA", 3, Tuple.Create("NOFUND", "00100")),
                AddFundRecord("500300002", "EL", 4, Tuple.Create(Grant, "00100")));
            AddFundAmounts import = new AddFundAmounts();
            ((AddFundAmountsUI)import.GetInterface()).checkBox1.Checked = true;

            string text = PdfText(RunImport(import, file, "addfund.pdf"));

            Assert.Contains("Fund R5SEOG does not have enough balance", text);
            Assert.Contains("Fund code NOFUND is not valid", text);
            Assert.Contains("500-30-0002 ELLIS, EVE Q. Record rejected - The student is not ready to package", text);
            Assert.Contains("Funds Added", text);
            // The funds added are listed by SSN, with the amounts as written in the file, zero
            // padded.
            Assert.Contains("500-30-0001 R5GRANT 01000 R5SEOG 00200", text);
            // Only the first record's amounts are stored: the SEOG amount refused for balance adds
            // nothing to the 200, and the bad fund code adds no row.
            Assert.Equal(new[] { "R5GRANT 1000", "R5SEOG 200" }, Select("SELECT CODE, REV FROM tbl_P_StudentFund WHERE SSNORIG = '500300001' ORDER BY CODE").AsEnumerable().Select(r => r[0] + " " + r[1]));
            Assert.Equal(4, Select("SELECT * FROM tbl_P_StudentAwardTerms WHERE SSNORIG = '500300001'").Rows.Count);
            // The rejected student gets no fund rows at all.
            Assert.Empty(Select("SELECT * FROM tbl_P_StudentFund WHERE SSNORIG = '500300002'").Rows);
        }

        [Fact]
        public void ISIRDataPullsSelectedTransactionsAndSkipsPackagedStudents()
        {
            // 500400001 has only an ISIR, while 500400002 is packaged before its ISIR is added, so
            // the import must skip the second.
            AddISIR("500400001", "FI", "02", "FISH", "FAY", 1200);
            AddPackagedStudent("500400002", "GO", "GOLD", "GUS", "P", 500, 20000, null);
            AddISIR("500400002", "GO", "02", "GOLD", "GUS", 700);
            ISIRData import = new ISIRData();
            ISIRDataUI view = (ISIRDataUI)import.GetInterface();
            view.gEditBoxButtonAYP.Data = Profile;
            view.checkBoxPrintList.Checked = true;
            view.QueryData = Select("SELECT SSNORIG, NAMEID, TRANS FROM tbl_E_ISIR WHERE SSNORIG IN ('500400001', '500400002')");

            string text = PdfText(RunImport(import, null, "isirdata.pdf"));

            Assert.Contains("500-40-0001 FISH, FAY Q. ADDED", text);
            Assert.Contains("500-40-0002 GOLD, GUS Q. SKIPPED - The student is already packaged", text);
            DataTable student = Select("SELECT TRANS, EFC, PELLEFC, AYPROFILE, ORIGSOURCE, VERTYPE FROM tbl_P_Student WHERE SSNORIG = '500400001'");
            // EFC and PELLEFC both take the ISIR's EFC of 1200, and the profile comes from the
            // view's AY profile box.
            Assert.Equal(new object[] { "02", 1200, 1200, Profile, "I", "N" }, student.Rows[0].ItemArray);
            Assert.Equal(new object[] { true, true }, Select("SELECT i.PACKAGEPULLED, d.HAS_PACKAGE FROM tbl_E_ISIR i INNER JOIN tbl_A_Demographic d ON i.SSNORIG = d.SSNORIG WHERE i.SSNORIG = '500400001'").Rows[0].ItemArray);
            Assert.NotEmpty(Select("SELECT * FROM tbl_P_StudentBudget WHERE SSNORIG = '500400001'").Rows);
            // The skipped student's ISIR stays not pulled.
            Assert.Equal(false, Select("SELECT PACKAGEPULLED FROM tbl_E_ISIR WHERE SSNORIG = '500400002'").Rows[0][0]);
        }

        [Fact]
        public void EachImportTakesOnlyFilesOfItsRecordLength()
        {
            // A 395-character External Add record and a 100-character line. External Change
            // records are 505 characters and Add Fund records 148, so each import turns away the
            // other imports' files by length alone.
            string good = WriteImportFile("GOOD.DAT", ExternalAddRecord("500900001", "ZZ", "ZED", "ZOE", "000000", "11", string.Empty));
            string shorter = WriteImportFile("SHORT.DAT", new string('1', 100));

            Assert.True(new ExternalAdd().VerifyFile(good));
            Assert.False(new ExternalAdd().VerifyFile(shorter));
            Assert.False(new ExternalChange().VerifyFile(good));
            Assert.False(new AddFundAmounts().VerifyFile(good));
            string fund = WriteImportFile("FUND.DAT", AddFundRecord("500900001", "ZZ", 1));
            Assert.True(new AddFundAmounts().VerifyFile(fund));

            // not left in the import folder, where the desktop would offer them as pending imports
            Array.ForEach(new[] { good, shorter, fund }, File.Delete);
        }

        [Fact]
        public void ExternalAddLayoutRejectsRequiredAndInvalidFieldsAndWarnsOfUnknownCodes()
        {
            // The record has no SSN, letters in both EFC fields, enrollment 71, and profile ZZZZ
            // at offset 196. ExternalAddRecord writes the EFC at offset 205 and again at 258, and
            // the second copy is read as PELLEFC.
            string record = ExternalAddRecord(string.Empty, "HA", "HALL", "HAL", "00A000", "71", string.Empty).Remove(196, 4).Insert(196, "ZZZZ");

            ImportRecordLayoutBase item = Read(typeof(ExternalAddRL), record);

            Assert.Equal(ItemStatus.Error, item.Status);
            // Fields that can't be read are errors, while the unknown profile and enrollment codes
            // are warnings; the list is compared in this order.
            Assert.Equal(new[] { "B.F.SSNORIG False", "P.F.AYPROFILE True", "P.F.EFC(1) False", "P.F.ENROLLSTATUS_IMPORT True", "P.F.PELLEFC False" },
                item.FieldErrors.Select(e => e.FieldItem + " " + e.IsWarning));
        }

        [Fact]
        public void ExternalChangeRejectsUnknownCodesAndWarnsOfInvalidValues()
        {
            // Code 999 isn't a change code and is caught when the record is read. Code 40 with 7
            // and code 6 read fine and are left to the converter. Blanking the four characters at
            // offset 15 empties the first code slot.
            ImportRecordLayoutBase unknown = Read(typeof(ExternalChangeRL), ExternalChangeRecord("500200002", "CB", 1, string.Empty, Tuple.Create(999, "X")));
            ImportRecordLayoutBase invalid = Read(typeof(ExternalChangeRL), ExternalChangeRecord("500200002", "CB", 1, string.Empty, Tuple.Create(40, "7"), Tuple.Create(6, "COLE")));
            ImportRecordLayoutBase nocode = Read(typeof(ExternalChangeRL), ExternalChangeRecord("500200002", "CB", 1, string.Empty, Tuple.Create(0, "VALUE")).Remove(15, 4).Insert(15, "    "));

            Assert.Equal(new[] { "P.F.CHANGEFIELD" }, unknown.FieldErrors.Select(e => e.FieldItem));
            Assert.True(unknown.HasErrors);

            ExternalChangeRL changes = (ExternalChangeRL)Convert(new ChangeFieldConverterWorker(), invalid);
            // The bad house value is only a warning, and the valid name change in the same record
            // is still collected as table, field and value.
            Assert.Equal(new[] { "P.F.HOUSE 7 True" }, changes.FieldErrors.Select(e => e.FieldItem + " " + e.Value + " " + e.IsWarning));
            Assert.Equal(new[] { "tbl_A_Demographic.NAMEL COLE" }, changes.ChangedFields.Select(c => c.Item1 + "." + c.Item2 + " " + c.Item3));

            ExternalChangeRL missing = (ExternalChangeRL)Convert(new ChangeFieldConverterWorker(), nocode);
            // A blank code, unlike a bad value, is an error rather than a warning.
            Assert.Equal(new[] { "P.F.CHANGEFIELD False" }, missing.FieldErrors.Select(e => e.FieldItem + " " + e.IsWarning));
        }

        [Fact]
        public void AddFundAmountsRejectsUnknownFundsAndAmountsThatAreNotNumbers()
        {
            // The slots hold an unknown fund, 1O000 with a letter O, an empty amount, and a valid
            // 250 of the grant.
            ImportRecordLayoutBase item = Read(typeof(AddFundAmountsRL), AddFundRecord("500300003", "FA", 1, Tuple.Create("NOFUND", "00100"), Tuple.Create(Grant, "1O000"), Tuple.Create(Seog, string.Empty), Tuple.Create(Grant, "00250")));

            AddFundAmountsRL funds = (AddFundAmountsRL)Convert(new AddFundAmountsConverterWorker(), item);

            // Each bad slot gives its own error, in slot order, without stopping the slots after
            // it.
            Assert.Equal(new[] { "Record rejected - Fund code NOFUND is not valid", "Record rejected - Amount is not numeric: 1O000", "Record rejected - Amount is empty" },
                funds.FieldErrors.Select(e => e.Message));
            // Only the valid slot's amount is kept, parsed from 00250 to 250.
            Assert.Equal(new[] { Tuple.Create(Grant, 250) }, funds.FundAmountsAdded);
        }

        /// <summary>
        /// Parses one record the way an import reads its file: the record plus CR LF goes through
        /// FixedLengthFileReader with the given layout type, and each finished item is collected.
        /// Assert.Single then requires exactly one item to have arrived by the time Start returns.
        /// </summary>
        private static ImportRecordLayoutBase Read(Type layout, string record)
        {
            List<ImportRecordLayoutBase> items = new List<ImportRecordLayoutBase>();
            using (StreamReader file = new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(record + "\r\n"))))
            {
                FixedLengthFileReader reader = new FixedLengthFileReader(file, layout);
                reader.ItemComplete += (sender, e) => items.Add(e.Item);
                reader.Start(CancellationToken.None);
            }

            return Assert.Single(items);
        }

        /// <summary>
        /// Runs a converter worker on one parsed item and returns that same item, whose errors and
        /// changes the tests then read. The completion handler is attached before the worker
        /// starts, so the event can't be missed. Start runs on a pool thread while the item is
        /// queued, then Stop ends the worker, and both waits fail the test after ten seconds rather
        /// than hang it.
        /// </summary>
        private static ImportRecordLayoutBase Convert(ProcessWorker worker, ImportRecordLayoutBase item)
        {
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            using (CancellationTokenSource cancel = new CancellationTokenSource())
            {
                worker.ItemComplete += (sender, e) => done.Set();
                Task running = Task.Run(() => worker.Start(cancel.Token));
                worker.AddItem(item);
                Assert.True(done.Wait(10000));
                worker.Stop();
                Assert.True(running.Wait(10000));
            }

            return item;
        }

        /// <summary>
        /// Gives a student an ISIR transaction that is not yet pulled into packaging. The
        /// demographic row is made only when the SSN has none, so students already added by an
        /// import or by AddPackagedStudent can be used. The active transaction is then set to the
        /// new one, and matching rows are written to the ISIR, student, parent, vendor, entry and
        /// history tables.
        /// </summary>
        private static void AddISIR(string ssn, string nameid, string trans, string last, string first, int efc)
        {
            if (Select("SELECT SSNORIG FROM tbl_A_Demographic WHERE SSNORIG = ?", ssn).Rows.Count == 0)
            {
                AddDemographic(ssn, nameid, last, first);
            }

            Execute("UPDATE tbl_A_Demographic SET ACTIVETRANS = ? WHERE SSNORIG = ?", trans, ssn);
            Execute("INSERT INTO tbl_E_ISIR (SSNORIG, NAMEID, TRANS, PACKAGEPULLED, EFC, EFC_FTI, EFC_PC, PELLFLAG, PROCDATE) VALUES (?, ?, ?, No, ?, 30000, 0, 'Y', ?)", ssn, nameid, trans, efc, new DateTime(2019, 1, 10));
            Execute("INSERT INTO tbl_E_Student (SSNORIG, NAMEID, TRANS, YRCOLL, DEGREE, MALE, STUDWORKLOAN) VALUES (?, ?, ?, '1', '2', '2', '1')", ssn, nameid, trans);
            Execute("INSERT INTO tbl_E_Parent (SSNORIG, NAMEID, TRANS, PARSTLEGAL) VALUES (?, ?, ?, 'TX')", ssn, nameid, trans);
            Execute("INSERT INTO tbl_E_Vendor (SSNORIG, NAMEID, TRANS, VENDOR, HOUSINGCODE) VALUES (?, ?, ?, '001234', '1')", ssn, nameid, trans);
            Execute("INSERT INTO tbl_E_EntryISIR (SSNORIG, NAMEID, TRANS, ENTRYDATE) VALUES (?, ?, ?, ?)", ssn, nameid, trans, new DateTime(2019, 1, 12));
            Execute("INSERT INTO tbl_E_Demo_History (SSNORIG, NAMEID, TRANS, NAMEL, NAMEF) VALUES (?, ?, ?, ?, ?)", ssn, nameid, trans, last, first);
        }

        /// <summary>
        /// Formats one fixed-width field as the value's text padded on the right with spaces. A
        /// null becomes an empty string and so a blank field. A value longer than the width fails
        /// the test with the value as the message, which keeps every later offset in the record
        /// right.
        /// </summary>
        private static string Field(object value, int length)
        {
            string text = System.Convert.ToString(value);
            Assert.True(text.Length <= length, text);
            return text.PadRight(length);
        }

        /// <summary>
        /// A record of External Add (395 characters)
        /// </summary>
        private static string ExternalAddRecord(string ssn, string nameid, string last, string first, string efc, string enrollment, string email)
        {
            // Offsets as built: key and names run to 50, the profile sits at 196, the budget at
            // 201, the first EFC at 205, the enrollment at 228, the second EFC at 258 and the
            // e-mail at 295. Fifty blank characters follow, ending the record at 395.
            return Field(ssn, 9) + Field(nameid, 2) + "01" + Field(ssn, 9) + Field(last, 16) + Field(first, 12) + "Q"
                + Field("12 Elm St", 35) + Field("Austin", 16) + "TX" + Field("78701", 9) + Field("5125550100", 10)
                + Field("4 Dorm Rd", 35) + Field("Austin", 16) + "TX" + Field("78705", 9) + Field(string.Empty, 10)
                + "2" + Field(Profile, 4) + "D" + Field(Budget, 4) + Field(efc, 6) + "W" + "N" + Field("1000", 6) + Field("40000", 9)
                + Field(enrollment, 5) + "1" + Field(Sap, 2) + "N" + "Y" + "N" + "TX" + "TX" + "N" + "20190701" + "N"
                + Field("20000", 5) + Field(efc, 6) + "N" + "Y" + "N" + "Y" + "20190115" + " " + Field("0", 6) + Field("0", 6) + Field("0", 6)
                + Field(email, 50) + Field(string.Empty, 50);
        }

        /// <summary>
        /// A record of External Change (505 characters): key, sequence, up to ten change codes with values, e-mail
        /// </summary>
        private static string ExternalChangeRecord(string ssn, string nameid, int sequence, string email, params Tuple<int, string>[] changes)
        {
            // The key and 01 fill 13 characters and the sequence is right-aligned in two. Slot i
            // starts at 15 + 39i, with its code right-aligned in four and its value padded to 35;
            // slots past the changes given are blank, and changes past ten are dropped. The e-mail
            // starts at 405. Example: Tuple(6, "COLE") fills the first slot with three spaces, 6,
            // then COLE padded to 35.
            return Field(ssn, 9) + Field(nameid, 2) + "01" + sequence.ToString().PadLeft(2)
                + string.Concat(Enumerable.Range(0, 10).Select(i => i < changes.Length ? changes[i].Item1.ToString().PadLeft(4) + Field(changes[i].Item2, 35) : new string(' ', 39)))
                + Field(email, 50) + Field(string.Empty, 50);
        }

        /// <summary>
        /// A record of Add Fund Amounts (148 characters): key, sequence, up to ten fund codes with amounts
        /// </summary>
        private static string AddFundRecord(string ssn, string nameid, int sequence, params Tuple<string, string>[] funds)
        {
            // The sequence is right-aligned in five characters, so slot i starts at 18 + 13i,
            // holding an 8-character fund code and a 5-character amount. Amounts are passed as
            // text, so tests can write zero-padded, non-numeric or empty values. Ten slots always
            // make 148 characters, whatever the number of funds given.
            return Field(ssn, 9) + Field(nameid, 2) + "01" + sequence.ToString().PadLeft(5)
                + string.Concat(Enumerable.Range(0, 10).Select(i => i < funds.Length ? Field(funds[i].Item1, 8) + Field(funds[i].Item2, 5) : new string(' ', 13)));
        }
    }
}
