/*
 * Tests the fixed-format report engine by saving PDFs into a temporary folder that each test
 * instance creates and then deletes. It reads the text back with PdfSharpCore. The tests cover a
 * standard header with a two-column table and truncation, two tables nested in one cell, and a
 * report split into parts saved as a zip. ReadText and Collect walk each page's content and keep
 * only the strings of the text-showing operators Tj and TJ.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Content;
using PdfSharpCore.Pdf.Content.Objects;
using PdfSharpCore.Pdf.IO;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Core
{
    public class ReportEngineTests : IDisposable
    {
        /// <summary>
        /// A new GUID folder per instance keeps parallel or repeated runs apart. Dispose removes it
        /// with everything in it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ReportEngineTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void SavedReportHoldsStandardHeaderAndTableRows()
        {
            string file = Path.Combine(this.folder, "forecast.pdf");
            using (IFixedFormatReportEngine engine = NewReportWithRows())
            {
                Assert.True(engine.Save(file));
            }

            // ReadText collapses white space, so "PELL 12,345" matches across separate text
            // operators.
            string text = ReadText(PdfReader.Open(file, PdfDocumentOpenMode.ReadOnly));
            Assert.Contains("CONTOSO AGENCY", text);
            Assert.Contains("Funds Forecast", text);
            Assert.Contains("PROTECTED BY THE PRIVACY ACT", text);
            Assert.Contains("PELL 12,345", text);
            Assert.Contains("SEOG 1", text);
            // Column 0 is four wide and truncates, so SEOGRANT prints as SEOG, with no fifth
            // letter.
            Assert.DoesNotContain("SEOGR", text);
        }

        [Fact]
        public void TablesInsertedIntoOneCellAreAllPrintedInOrder()
        {
            string file = Path.Combine(this.folder, "record.pdf");
            using (IFixedFormatReportEngine engine = ReportFactory.Create(ReportFactory.EngineType.FixedFormat))
            {
                engine.NewReport(1);
                IFixedFormatReportTable table = engine.InsertTable(1);
                foreach (string section in new[] { "AWARDED FUNDS", "BUDGET" })
                {
                    // Each one-column inner table goes into cell 0,0 of the outer table and is
                    // written in turn, so AWARDED FUNDS precedes BUDGET.
                    IFixedFormatReportTable inner = table.InsertTable(0, 0, 1);
                    inner.InsertText(0, 0, section);
                    inner.WriteToReport();
                }
                // The outer table is written only after both inner tables.
                table.WriteToReport();
                Assert.True(engine.Save(file));
            }

            Assert.Contains("AWARDED FUNDS BUDGET", ReadText(PdfReader.Open(file, PdfDocumentOpenMode.ReadOnly)));
        }

        [Fact]
        public void SplitReportIsSavedAsZipOfItsParts()
        {
            string file = Path.Combine(this.folder, "letters.zip");
            using (IFixedFormatReportEngine engine = ReportFactory.Create(ReportFactory.EngineType.FixedFormat))
            {
                engine.NewReport(1);
                engine.WriteLine("Letter to Adams");
                // Each Split closes the text written since the previous one as a part. The entries
                // below carry a three-digit sequence number, then the given title and names.
                Assert.True(engine.Split("Letters", "Adams", "Adams", PrintingEnum.PrinterOutputOptions.File, string.Empty, 1, false));
                engine.WriteLine("Letter to Baker");
                Assert.True(engine.Split("Letters", "Baker", "Baker", PrintingEnum.PrinterOutputOptions.File, string.Empty, 1, true));
                Assert.True(engine.IsSplit);
                Assert.True(engine.Save(file));
            }

            using (ZipArchive zip = ZipFile.OpenRead(file))
            {
                // The entries keep the order of the splits.
                Assert.Equal(new[] { "001 Letters Adams - Adams.pdf", "002 Letters Baker - Baker.pdf" }, zip.Entries.Select(e => e.Name).ToArray());
                // The entry is copied to a MemoryStream because a zip entry stream cannot seek,
                // and PdfReader is given the copy.
                using (Stream part = zip.Entries[1].Open())
                using (MemoryStream copy = new MemoryStream())
                {
                    part.CopyTo(copy);
                    Assert.Contains("Letter to Baker", ReadText(PdfReader.Open(copy, PdfDocumentOpenMode.ReadOnly)));
                }
            }
        }

        /// <summary>
        /// Builds a two-row table: column 0 is 4 wide and left-justified, column 1 is 10 wide and
        /// right-justified, both truncating. Row 1 gets the number 1 rather than text. The caller
        /// disposes the engine.
        /// </summary>
        private static IFixedFormatReportEngine NewReportWithRows()
        {
            IFixedFormatReportEngine engine = (IFixedFormatReportEngine)ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
            engine.NewReport(1);
            engine.InitStandardHeader("Packaging", "Funds Forecast", string.Empty, string.Empty, true);
            IFixedFormatReportTable table = engine.InsertTable(2);
            table.SetColumnStats(0, 4, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.Truncate);
            table.SetColumnStats(1, 10, PrintingEnum.Justification.Right, 1, PrintingEnum.WrappingMode.Truncate);
            table.InsertText(0, 0, "PELL");
            table.InsertText(0, 1, "12,345");
            table.InsertText(1, 0, "SEOGRANT");
            table.InsertText(1, 1, 1);
            table.WriteToReport();
            return engine;
        }

        private static string ReadText(PdfDocument pdf)
        {
            StringBuilder text = new StringBuilder();
            foreach (PdfPage page in pdf.Pages)
            {
                Collect(ContentReader.ReadContent(page), text);
            }
            // Any run of white space, no-break spaces included, becomes one blank.
            return Regex.Replace(text.ToString(), @"[\s\u00a0]+", " ");
        }

        /// <summary>
        /// Recurses through the content. Only CString values are appended, so numbers inside TJ
        /// arrays are skipped. A blank after each Tj or TJ keeps separate pieces of text apart.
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
