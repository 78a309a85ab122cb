/*
 * Runs the reports of the Global Reports page end to end. Each test writes rows with GlobalData,
 * takes the report's options object from those the page offers, and chooses a student or an SSN
 * file and an output. It then calls Run and checks the PDF text, the outbox or the database.
 * Reports shows the page and asks its one ReportComponent for what it offers, and Report picks the
 * single offer of a given type. The user-defined letter is also got through a coordination request
 * to GlobalModule, and each test uses its own SSNs.
 */
using System;
using System.IO;
using System.Linq;
using DradaVia.ED.Gov.Global;
using DradaVia.ED.Gov.Global.Reports;
using DradaVia.ED.Gov.Stubs;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Global
{
    /// <summary>
    /// The reports of the Global Reports page, written to files or e-mailed.
    /// </summary>
    public class GlobalReportsTests
    {
        /// <summary>
        /// Page index given to Desktop.ShowPage; the ReportComponent is looked for only after this
        /// page is shown.
        /// </summary>
        private const int ReportsPage = 7;

        [Fact]
        public void DocumentTrackingLetterListsTheMissingDocumentsAndCountsTheLetter()
        {
            GlobalData.Student("100060001", "Garner", "Gail");
            // The address is set because the letter is expected to print it; the assertions read
            // it back from the PDF text.
            GlobalData.Execute("UPDATE tbl_A_Demographic SET PADDRESS = '12 Elm St', PCITY = 'Dover', PSTATE = 'DE', PZIP = '19901' WHERE SSNORIG = '100060001'");
            // Two tracked documents with different statuses: the letter is expected to name the
            // one with status N and to leave out the one with status R, as the assertions on the
            // PDF text check.
            GlobalData.Execute("INSERT INTO tbl_A_DocTracking (SSNORIG, DOCCODE, DOCSTATUS, DOCDTADD) VALUES ('100060001', 'TAXTRN', 'N', Now())");
            GlobalData.Execute("INSERT INTO tbl_A_DocTracking (SSNORIG, DOCCODE, DOCSTATUS, DOCDTADD) VALUES ('100060001', 'VWS', 'R', Now())");
            string file = GlobalData.NewFile("letter.pdf");
            // two copies of the letter count as one letter sent
            GlobalData.Execute("UPDATE tbl_A_ParmGeneral SET LETTERSTOPRINT = 2");

            using (DocumentTrackingLetterOptions letter = Report<DocumentTrackingLetterOptions>())
            {
                ((DocumentTrackingLetterUI)letter.GetInterface()).SSN = "100060001";
                // true is passed where one student is chosen by the SSN put on the interface; the
                // SSN-file tests pass false and then call ValidateSSNFile.
                letter.OnSingleMultipleChange(true);
                letter.OutputTo = PrintingEnum.PrinterOutputOptions.File;
                letter.ReportFile = file;
                // The try keeps LETTERSTOPRINT from staying at 2 if Run throws or its assertion
                // fails: the finally sets it back to 1 in every case.
                try
                {
                    Assert.True(letter.Run());
                }
                finally
                {
                    GlobalData.Execute("UPDATE tbl_A_ParmGeneral SET LETTERSTOPRINT = 1");
                }
            }

            string text = GlobalData.PdfText(file);
            Assert.Contains("Document Tracking Letter", text);
            Assert.Contains("Gail Garner", text);
            Assert.Contains("12 Elm St", text);
            Assert.Contains("IRS Tax Return Transcript", text);
            Assert.DoesNotContain("Verification Worksheet", text);
            // LETTERCT is read back after the single run; in the e-mail test the same count goes
            // from 2 to 3, one per run.
            Assert.Equal(1, Convert.ToInt32(GlobalData.Scalar("SELECT LETTERCT FROM tbl_A_Demographic WHERE SSNORIG = '100060001'")));
        }

        [Fact]
        public void DocumentTrackingLetterIsEMailedToTheStudentsOutboxAndCounted()
        {
            GlobalData.Student("100060002", "Hale", "Hugo");
            GlobalData.Execute("UPDATE tbl_A_Demographic SET EMAIL = 'hugo.hale@example.edu', LETTERCT = 2 WHERE SSNORIG = '100060002'");
            GlobalData.Execute("INSERT INTO tbl_A_DocTracking (SSNORIG, DOCCODE, DOCSTATUS, DOCDTADD) VALUES ('100060002', 'SELSRV', 'I', Now())");
            // Message folders already in the outbox are remembered, or none if the outbox does not
            // exist yet, so that the one folder this run adds can be told apart.
            string[] before = Directory.Exists(EmailMAPI.Outbox) ? Directory.GetDirectories(EmailMAPI.Outbox) : new string[0];

            using (DocumentTrackingLetterOptions letter = Report<DocumentTrackingLetterOptions>())
            {
                ((DocumentTrackingLetterUI)letter.GetInterface()).SSN = "100060002";
                letter.OnSingleMultipleChange(true);
                letter.OutputTo = PrintingEnum.PrinterOutputOptions.Email;
                Assert.True(letter.Run());
            }

            string sent = Directory.GetDirectories(EmailMAPI.Outbox).Except(before).Single();
            // The message is expected to be addressed to the student's EMAIL and to carry one PDF
            // whose text names the SELSRV document by its title.
            Assert.Contains("To: hugo.hale@example.edu", File.ReadAllText(Path.Combine(sent, "message.txt")));
            Assert.Contains("Selective Service Registration", GlobalData.PdfText(Directory.GetFiles(sent, "*.pdf").Single()));
            // LETTERCT was set to 2 above and must now be 3, and LASTMAILDATE must be today, with
            // the time of day ignored.
            Assert.Equal(3, Convert.ToInt32(GlobalData.Scalar("SELECT LETTERCT FROM tbl_A_Demographic WHERE SSNORIG = '100060002'")));
            Assert.Equal(DateTime.Today, Convert.ToDateTime(GlobalData.Scalar("SELECT LASTMAILDATE FROM tbl_A_Demographic WHERE SSNORIG = '100060002'")).Date);
        }

        [Fact]
        public void ListQueryManagementListsTheSavedQueriesWithTheirCriteria()
        {
            // The saved query has one statement, field 108 (B.F.NAMEL) equal to Ives, which the
            // report is expected to print as Last Name = "Ives" right after the title.
            new GlobalQuery().SaveQuery(string.Empty, "Global test list", new[]
            {
                new QueryStatement { FieldID = 108, Field = "B.F.NAMEL", Operator = "=", Value = "Ives", StatementJoin = string.Empty }
            });
            string file = GlobalData.NewFile("queries.pdf");

            using (ListQueryManagementOptions list = Report<ListQueryManagementOptions>())
            {
                list.GetInterface();
                list.OnSingleMultipleChange(true);
                list.OutputTo = PrintingEnum.PrinterOutputOptions.File;
                list.ReportFile = file;
                Assert.True(list.Run());
            }

            string text = GlobalData.PdfText(file);
            Assert.Contains("List Query Management", text);
            Assert.Contains("Global test list Last Name = \"Ives\"", text);
        }

        [Fact]
        public void ListDocumentTrackingByStudentListsTheDocumentsOfTheStudentsOfAnSSNFile()
        {
            GlobalData.Student("100060003", "Ibsen", "Ian");
            GlobalData.Student("100060004", "Jonas", "Jo");
            GlobalData.Execute("INSERT INTO tbl_A_DocTracking (SSNORIG, DOCCODE, DOCSTATUS, DOCDTADD, DOCPKGREQ) VALUES ('100060003', 'VWS', 'N', Now(), True)");
            GlobalData.Execute("INSERT INTO tbl_A_DocTracking (SSNORIG, DOCCODE, DOCSTATUS, DOCDTADD) VALUES ('100060004', 'TAXTRN', 'N', Now())");
            string ssns = GlobalData.NewFile("ssns.txt");
            // The SSN is written with dashes; the summary test writes them without, and
            // ValidateSSNFile is expected to accept both forms.
            File.WriteAllLines(ssns, new[] { "100-06-0003" });
            string file = GlobalData.NewFile("tracking.pdf");

            using (ListDocTrackingByStudentOptions list = Report<ListDocTrackingByStudentOptions>())
            {
                list.OnSingleMultipleChange(false);
                Assert.True(list.ValidateSSNFile(ssns));
                list.OutputTo = PrintingEnum.PrinterOutputOptions.File;
                list.ReportFile = file;
                Assert.True(list.Run());
            }

            string text = GlobalData.PdfText(file);
            Assert.Contains("List Document Tracking by Student", text);
            Assert.Contains("100-06-0003 Ibsen, Ian", text);
            Assert.Contains("Verification Worksheet", text);
            Assert.DoesNotContain("Jonas", text);
        }

        [Fact]
        public void SSNFileWithAnInvalidLineIsRefused()
        {
            string ssns = GlobalData.NewFile("badssns.txt");
            // One valid line is not enough: the five-digit line is expected to make the whole file
            // refused.
            File.WriteAllLines(ssns, new[] { "100-06-0003", "12345" });
            int shown = TestProgram.Messages.Count;

            using (StudentSummaryOptions summary = Report<StudentSummaryOptions>())
            {
                Assert.False(summary.ValidateSSNFile(ssns));
            }

            Assert.Equal(ApplicationObjects.DataDictionary.GetText("*.M.INVALID_SSN_FILE"), TestProgram.Messages[shown]);
        }

        [Fact]
        public void StudentSummaryOfSeveralStudentsHasAPageEach()
        {
            GlobalData.Student("100060005", "Kemp", "Kit");
            GlobalData.Student("100060006", "Lowe", "Lia");
            string ssns = GlobalData.NewFile("summary-ssns.txt");
            // The file lists 100060006 (Lowe) before 100060005 (Kemp); the report is still
            // expected to print Kemp first, so it does not keep the file's order.
            File.WriteAllLines(ssns, new[] { "100060006", "100060005" });
            string file = GlobalData.NewFile("summaries.pdf");

            using (StudentSummaryOptions summary = Report<StudentSummaryOptions>())
            {
                summary.OnSingleMultipleChange(false);
                Assert.True(summary.ValidateSSNFile(ssns));
                summary.OutputTo = PrintingEnum.PrinterOutputOptions.File;
                summary.ReportFile = file;
                Assert.True(summary.Run());
            }

            string text = GlobalData.PdfText(file);
            Assert.True(text.IndexOf("Kemp, Kit", StringComparison.Ordinal) < text.IndexOf("Lowe, Lia", StringComparison.Ordinal));
            Assert.Equal(2, PdfSharpCore.Pdf.IO.PdfReader.Open(file, PdfSharpCore.Pdf.IO.PdfDocumentOpenMode.ReadOnly).PageCount);
        }

        [Fact]
        public void UserDefinedLetterIsOfferedOnThePageAndToOtherModulesAndPrintsItsText()
        {
            GlobalData.Student("100060007", "Moss", "Mia");
            // Existing USRDEF rows of system B are removed first, so the letter inserted next is
            // the only user-defined one.
            GlobalData.Execute("DELETE FROM tbl_A_ReportText WHERE [SYSTEM] = 'B' AND [TYPE] = 'USRDEF'");
            GlobalData.Execute("INSERT INTO tbl_A_ReportText ([SYSTEM], [TYPE], USERDEFINEDTITLE, USERDEFINEDTEXT, GREETING, NAMETYPE) VALUES ('B', 'USRDEF', 'Visit Letter', 'Please visit the aid office this week.', True, False)");
            // The page is expected to offer the letter under its USERDEFINEDTITLE.
            Assert.Contains("Visit Letter", Reports().Select(r => r.Name));

            // The request is addressed to module B; the Data array repeats the title, the text and
            // the two flags of the inserted row, with a GlobalQuery last.
            CoordinateEventArgs ask = new CoordinateEventArgs
            {
                DestinationIdentifierCode = "B",
                Hint = "GetUserDefinedLetter",
                Data = new object[] { "Packaging", "Visit Letter", "Please visit the aid office this week.", true, false, new GlobalQuery() }
            };
            // ask is passed by ref: on success its Data is expected to hold the
            // UserDefinedLetterOptions that the using block below casts and runs.
            Assert.True(GlobalModule.Instance.OnRequestCoordination(ref ask));
            string file = GlobalData.NewFile("visit.pdf");

            using (UserDefinedLetterOptions letter = (UserDefinedLetterOptions)ask.Data)
            {
                ((StudentSelectionUI)letter.GetInterface()).SSN = "100060007";
                letter.OnSingleMultipleChange(true);
                letter.OutputTo = PrintingEnum.PrinterOutputOptions.File;
                letter.ReportFile = file;
                Assert.True(letter.Run());
            }

            string text = GlobalData.PdfText(file);
            Assert.Contains("Mia Moss", text);
            Assert.Contains("Dear Mia,", text);
            Assert.Contains("Please visit the aid office this week.", text);
            // no address line is printed for a student without an address
            Assert.Contains("Mia Moss Dear Mia,", text);
        }

        /// <summary>
        /// Shows the Reports page and returns what its one ReportComponent offers; Single throws if
        /// the page has none or several.
        /// </summary>
        private static IReportOptions[] Reports()
        {
            TestProgram.Desktop.ShowPage(ReportsPage);
            return TestProgram.Desktop.Components.OfType<ReportComponent>().Single().GetAvailableReports().ToArray();
        }

        private static T Report<T>()
            where T : IReportOptions
        {
            return Reports().OfType<T>().Single();
        }
    }
}
