/*
 * Drives the ISIR import through the Imports page, and also directly through its controller, on
 * files built from the fixed-width layout. It then checks school database rows and the PDF report
 * text. The cases are a new student with NSLDS data, rejected fields and wrong line lengths, a
 * second transaction written over the demographic data, the three duplicate-prompt answers, and
 * re-importing an archived file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DradaVia.ED.Gov.ApplicationProcessing.Imports;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Apps
{
    public class IsirImportTests
    {
        [Fact]
        public void IsirImportAddsTheStudentSkipsTheDuplicateAndTheOtherYearAndArchivesTheFile()
        {
            // GRADFLAG and VERIFFLAG are added to the NSLDS fields; ISIRDLMPN is checked below
            // against the DLMPN value A in those fields.
            string[] fields = AppsFiles.Nslds.Concat(new[] { "GRADFLAG=3", "VERIFFLAG=Y" }).ToArray();
            // The second record repeats the first, which makes a duplicate. The third has year '8'
            // instead of '9', so the report must call it not for the current award year.
            string file = AppsFiles.IsirFile("ISIR201.DAT",
                AppsFiles.IsirRecord("201000001", "RI", "01", '9', fields),
                AppsFiles.IsirRecord("201000001", "RI", "01", '9', fields),
                AppsFiles.IsirRecord("201000002", "RI", "01", '8'));
            string report = AppsFiles.ReportFile("isir201.pdf");

            ISIRDataImport import = NewImport(ImportEnums.FileType.NewFile, file, report);
            Assert.True(import.VerifyFile(file));
            ISIRDataImportUI options = (ISIRDataImportUI)import.GetInterface();
            // With prompting on, the duplicate opens a message window. The helper behind RunImport
            // adds that window's text to TestProgram.Messages and presses its first button, and
            // the checks below expect that to skip the record.
            options.PromptForDuplicates = true;
            options.ImportNSLDSData = true;

            Assert.True(AppsFiles.RunImport(import));

            Assert.Contains("SSN:201-00-0001  NAMEID:RI", TestProgram.Messages);
            DataRow demo = AppsFiles.Rows("SELECT * FROM tbl_A_Demographic WHERE SSNORIG = ?", "201000001").Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "RIVERA", "I", "01", "W", "04", "A", true }, new[] { demo["NAMEL"], demo["SOURCE"], demo["ACTIVETRANS"], demo["PELLSTAT"], demo["ATBCODE"], demo["ISIRDLMPN"], demo["HAS_NSLDS"] });
            // Each of these tables must hold exactly one row for the student; the table name is
            // used as the failure message.
            foreach (string table in new[] { "tbl_A_UserDatabase", "tbl_E_Student", "tbl_E_Parent", "tbl_E_Demo_History", "tbl_E_ISIR", "tbl_E_Vendor", "tbl_E_NSLDS", "tbl_E_NSLDSLoan", "tbl_E_NSLDSPell", "tbl_E_NSLDSTEACH" })
            {
                Assert.True(AppsFiles.Rows("SELECT * FROM " + table + " WHERE SSNORIG = ?", "201000001").Rows.Count == 1, table);
            }

            // The import file was given by its full path, but only its name is expected to be
            // stored.
            Assert.Equal("ISIR201.DAT", AppsFiles.Rows("SELECT IMPORTFILENAME FROM tbl_E_EntryISIR WHERE SSNORIG = ?", "201000001").Rows[0][0]);
            Assert.Equal(0, AppsFiles.Rows("SELECT * FROM tbl_A_Demographic WHERE SSNORIG = ?", "201000002").Rows.Count);

            string text = AppsFiles.PdfText(report);
            AppsFiles.Holds(text, "ISIR Data Import Edit Report");
            AppsFiles.Holds(text, "201-00-0001 RI 01 RIVERA, ANA M. ACCEPTED", "201-00-0001 RI 01 RIVERA, ANA M. Duplicate record skipped");
            AppsFiles.Holds(text, "201-00-0002 RI 01 RIVERA, ANA M. SKIPPED - The record is not for the current award year");
            // Skipped counts both the duplicate and the other-year record; the header line is not
            // counted among the three records in the file.
            AppsFiles.Holds(text, "Total records accepted: 1 Total records in error: 0 Total records skipped: 2 Total records in file: 3");

            Assert.False(File.Exists(file));
            // The source file must be gone, and exactly one gzip copy ending in _ISIR201.DAT.gz
            // must be in the ISIR archive folder.
            Assert.Single(Directory.GetFiles(Path.Combine(TestProgram.Folder, "Imports", "Archive", "A", "ISIR"), "*_ISIR201.DAT.gz"));
        }

        [Fact]
        public void RecordsWithBadFieldsAreRejectedAndFilesOfOtherLengthsRefused()
        {
            // The EFC holds a letter and the second SSN is blank. Both records are expected to be
            // rejected, and the blank SSN leaves its report line starting at the name ID.
            string file = AppsFiles.IsirFile("ISIR211.DAT",
                AppsFiles.IsirRecord("201000011", "RI", "01", '9', "EFC=00X500"),
                AppsFiles.IsirRecord(string.Empty, "RI", "01", '9'));
            string report = AppsFiles.ReportFile("isir211.pdf");
            ISIRDataImport import = NewImport(ImportEnums.FileType.NewFile, file, report);

            Assert.True(AppsFiles.RunImport(import));

            Assert.Equal(0, AppsFiles.Rows("SELECT * FROM tbl_E_ISIR WHERE SSNORIG = ?", "201000011").Rows.Count);
            string text = AppsFiles.PdfText(report);
            AppsFiles.Holds(text, "201-00-0011 RI 01 RIVERA, ANA M. EFC 00X500 RECORD REJECTED - Invalid value");
            AppsFiles.Holds(text, "RI 01 RIVERA, ANA M. SSN RECORD REJECTED - An entry is required.");
            AppsFiles.Holds(text, "Total records accepted: 0 Total records in error: 2");

            // Dropping the first character makes the line one character shorter than the layout,
            // and this file has no header; VerifyFile must refuse it.
            string shortLines = AppsFiles.WriteFile("ISIR212.DAT", AppsFiles.IsirRecord("201000012", "RI", "01", '9').Substring(1));
            Assert.False(import.VerifyFile(shortLines));
        }

        [Fact]
        public void SecondTransactionIsComparedWithTheDemographicDataAndUpdatesIt()
        {
            // Transaction 01 with the default fields is imported first, so transaction 02 below
            // differs in first name, address and EFC.
            AppsFiles.ImportIsirs("ISIR231.DAT", AppsFiles.IsirRecord("203000001", "RI", "01", '9'));
            string file = AppsFiles.IsirFile("ISIR232.DAT", AppsFiles.IsirRecord("203000001", "RI", "02", '9', "NAMEF=ANNA", "PADDRESS=9 ELM ST", "EFC=000900"));
            string report = AppsFiles.ReportFile("isir232.pdf");
            ISIRDataImport import = NewImport(ImportEnums.FileType.NewFile, file, report);
            ISIRDataImportUI options = (ISIRDataImportUI)import.GetInterface();
            options.CompareWithDemo = true;
            options.UpdateDemo = true;
            options.IdentifyActivatedTransactions = true;

            Assert.True(AppsFiles.RunImport(import));

            DataRow demo = AppsFiles.Rows("SELECT NAMEF, PADDRESS, TRANS, ACTIVETRANS FROM tbl_A_Demographic WHERE SSNORIG = ?", "203000001").Rows[0];
            // With update on, the demographic row takes the new values, and both TRANS and
            // ACTIVETRANS become 02.
            Assert.Equal(new object[] { "ANNA", "9 ELM ST", "02", "02" }, demo.ItemArray);
            string text = AppsFiles.PdfText(report);
            AppsFiles.Holds(text, "ISIR Data Compare Report");
            AppsFiles.Holds(text, "Demographic data updated: YES");
            AppsFiles.Holds(text, "First Name ANA ANNA");
            AppsFiles.Holds(text, "Permanent Address 12 OAK ST 9 ELM ST");
            // The EFC is shown without leading zeros: 001500 becomes 1500 and 000900 becomes 900.
            AppsFiles.Holds(text, "Active Transaction 01 02 EFC 1500 900");
            // Driver's License State is set in neither record and must not be listed.
            Assert.DoesNotContain("Driver's License State", text);
        }

        /// <summary>
        /// Each case writes five records: two pairs of duplicates, then a single record. Skip asks
        /// at both duplicates and keeps three students. IgnoreAll asks once and keeps three. Skip
        /// with discontinue asks once and stops after the first student.
        /// </summary>
        [Theory]
        [InlineData(ImportEnums.PromptForDuplicate.Skip, false, 2, new[] { "202000001", "202000002", "202000003" })]
        [InlineData(ImportEnums.PromptForDuplicate.IgnoreAll, false, 1, new[] { "202000011", "202000012", "202000013" })]
        [InlineData(ImportEnums.PromptForDuplicate.Skip, true, 1, new[] { "202000021" })]
        public void DuplicatesAreSkippedAskingEachTimeOnceOrDiscontinuing(ImportEnums.PromptForDuplicate answer, bool discontinue, int asked, string[] imported)
        {
            // The first eight digits of the first expected SSN, for example 20200000, prefix all
            // five records, the file name and the query at the end.
            string first = imported[0].Substring(0, 8);
            string file = AppsFiles.IsirFile("ISIR" + first + ".DAT",
                AppsFiles.IsirRecord(first + "1", "RI", "01", '9'),
                AppsFiles.IsirRecord(first + "1", "RI", "01", '9'),
                AppsFiles.IsirRecord(first + "2", "RI", "01", '9'),
                AppsFiles.IsirRecord(first + "2", "RI", "01", '9'),
                AppsFiles.IsirRecord(first + "3", "RI", "01", '9'));

            using (StreamReader reader = new StreamReader(file))
            using (AnsweringController controller = new AnsweringController(answer, discontinue))
            {
                string results = AppsFiles.RunController(controller, reader, file);

                Assert.Equal(asked, controller.Asked);
                Assert.Equal(discontinue, results.StartsWith("The import was cancelled.", StringComparison.Ordinal));
            }

            Assert.Equal(imported, AppsFiles.Rows("SELECT SSNORIG FROM tbl_E_ISIR WHERE SSNORIG LIKE ? ORDER BY SSNORIG", first + "%").Rows.Cast<DataRow>().Select(r => r[0]).ToArray());
        }

        [Fact]
        public void ArchivedFileIsImportedAgainFromTheArchive()
        {
            string file = AppsFiles.IsirFile("ISIR221.DAT", AppsFiles.IsirRecord("201000021", "RI", "01", '9'));
            Assert.True(AppsFiles.RunImport(NewImport(ImportEnums.FileType.NewFile, file, AppsFiles.ReportFile("isir221.pdf"))));
            string archived = Directory.GetFiles(Path.Combine(TestProgram.Folder, "Imports", "Archive", "A", "ISIR"), "*_ISIR221.DAT.gz").Single();
            // The archive copy's write time is set back, so the check after the re-import can see
            // that the copy was written again.
            File.SetLastWriteTime(archived, new DateTime(2018, 7, 1));
            string report = AppsFiles.ReportFile("isir221-again.pdf");

            Assert.True(AppsFiles.RunImport(NewImport(ImportEnums.FileType.Archive, archived, report)));

            Assert.True(File.GetLastWriteTime(archived) > new DateTime(2018, 7, 1));
            // The student is already in the database from the first run, so the re-import reports
            // a duplicate and accepts nothing.
            AppsFiles.Holds(AppsFiles.PdfText(report), "- ArchiveFile", "201-00-0021 RI 01 RIVERA, ANA M. Duplicate record skipped", "Total records accepted: 0");
        }

        /// <summary>
        /// The ISIR import of the Imports page, its report going to a file
        /// </summary>
        private static ISIRDataImport NewImport(ImportEnums.FileType type, string file, string report)
        {
            // The page holds exactly one ISIR import; its file type, file and report settings are
            // set again for each test.
            ISIRDataImport import = AppsFiles.ImportPage().GetAvailableImports().OfType<ISIRDataImport>().Single();
            import.FileType = type;
            import.ImportFile = file;
            import.OutputTo = PrintingEnum.PrinterOutputOptions.File;
            import.ReportFile = report;
            import.ReportPassword = string.Empty;
            return import;
        }

        /// <summary>
        /// The ISIR controller with the answer the duplicate prompt gives: Skip, Skip All (IgnoreAll), or Discontinue (Skip and stop)
        /// </summary>
        private class AnsweringController : ISIRDataCtl
        {
            private readonly ImportEnums.PromptForDuplicate answer;
            private readonly bool discontinue;
            /// <summary>
            /// Set once the prompt handler is attached. Without this flag, every completed item
            /// would add another handler, and Asked would count each prompt several times.
            /// </summary>
            private bool answering;

            public AnsweringController(ImportEnums.PromptForDuplicate answer, bool discontinue)
            {
                this.answer = answer;
                this.discontinue = discontinue;
                this.PromptForDups = true;
            }

            public int Asked { get; private set; }

            protected override void Worker_ItemComplete(object sender, ProcessWorkerItemEventArgs<ImportRecordLayoutBase> e)
            {
                // the first record read: the duplicate check has not yet seen any
                if (!this.answering)
                {
                    this.answering = true;
                    ((ProcessImportItem)this.GetWorker(1)).PromptForDuplicates += (s, args) =>
                    {
                        // Each prompt is counted and answered with the fixed choice, and
                        // Discontinue is set from the case; when it is true, the import ends after
                        // this duplicate, as the theory's third case expects.
                        this.Asked++;
                        args.Result = this.answer;
                        this.Discontinue = this.discontinue;
                    };
                }

                // The base handling runs after the handler is attached, so the item still
                // completes as usual.
                base.Worker_ItemComplete(sender, e);
            }
        }
    }
}
