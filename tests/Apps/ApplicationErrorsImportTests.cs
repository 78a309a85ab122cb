/*
 * Runs the application errors import from the Imports page on a two-record error file, then checks
 * its PDF report, that the source file is gone and that one gzip copy sits in the archive.
 */
using System.IO;
using System.Linq;
using DradaVia.ED.Gov.ApplicationProcessing.Imports;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Apps
{
    public class ApplicationErrorsImportTests
    {
        [Fact]
        public void ApplicationErrorsImportListsEachErrorWrappedWithTheTotalAndArchivesTheFile()
        {
            string file = AppsFiles.WriteFile("APPERR208.DAT",
                Error("208000001", "AB", "01", "013", "Date of Birth", "Date of birth is after the processing date"),
                Error("208000002", "CD", "02", "046", "Student Adjusted Gross Income", "The adjusted gross income exceeds the total income reported"));
            string report = AppsFiles.ReportFile("apperr208.pdf");
            AppErrorsImport import = AppsFiles.ImportPage().GetAvailableImports().OfType<AppErrorsImport>().Single();
            // The import is expected to return no options interface; it is set up only through the
            // properties below.
            Assert.Null(import.GetInterface());
            Assert.True(import.VerifyFile(file));
            import.FileType = ImportEnums.FileType.NewFile;
            import.ImportFile = file;
            import.OutputTo = PrintingEnum.PrinterOutputOptions.File;
            import.ReportFile = report;
            import.ReportPassword = string.Empty;

            Assert.True(AppsFiles.RunImport(import));

            // Each line is expected to read the SSN in 3-2-4 form (208000001 becomes 208-00-0001),
            // then the name ID, transaction and item, then the message ahead of the field name.
            AppsFiles.Holds(AppsFiles.PdfText(report),
                "Application Errors Edit Report",
                "208-00-0001 AB 01 013 Date of birth is after the processing date - Date of Birth",
                "208-00-0002 CD 02 046 The adjusted gross income exceeds the total income reported - Student Adjusted Gross Income",
                "Total records in error: 2");
            Assert.False(File.Exists(file));
            Assert.Single(Directory.GetFiles(Path.Combine(TestProgram.Folder, "Imports", "Archive", "A", "APPERRORS"), "*_APPERR208.DAT.gz"));
        }

        private static string Error(string ssn, string nameid, string trans, string item, string field, string message)
        {
            // Fields are padded to widths 9, 2, 2, 3, 30 and 60, so each record is 106 characters;
            // a value longer than its width would shift every later field.
            return ssn.PadRight(9) + nameid.PadRight(2) + trans.PadRight(2) + item.PadRight(3) + field.PadRight(30) + message.PadRight(60);
        }
    }
}
