using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DradaVia.ED.Gov.ApplicationProcessing.Imports;
using FileHelpers;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Content;
using PdfSharpCore.Pdf.Content.Objects;
using PdfSharpCore.Pdf.IO;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Apps
{
    /// <summary>
    /// Files the Application Processing tests import, the rows and reports they read back, and the user's OK on an import's results.
    /// </summary>
    internal static class AppsFiles
    {
        /// <summary>
        /// A data record of an ISIR file: each field of the layout at its place, blank unless given (NAME=value, NAME[i].FIELD=value for the NSLDS and school groups)
        /// </summary>
        public static string IsirRecord(string ssn, string nameid, string trans, char year, params string[] fields)
        {
            // Defaults fill the fields a record needs; a given field replaces a default or an
            // earlier given field of the same name.
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "BATCHYEAR", year.ToString() }, { "SSNORIG", ssn }, { "NAMEID", nameid }, { "TRANS", trans },
                { "NAMEL", "RIVERA" }, { "NAMEF", "ANA" }, { "NAMEM", "M" }, { "PADDRESS", "12 OAK ST" }, { "PCITY", "DAYTON" },
                { "PSTATE", "OH" }, { "PZIP", "45402" }, { "DOB", "20000301" }, { "CITIZEN", "1" }, { "VENDOR", "001234" }, { "HOUSINGCODE", "1" },
                { "DEPENDENCYSTATUS", "D" }, { "EFC", "001500" }, { "HIGHFLAGS", new string('0', 165) }, { "CORRFLAGS", new string('0', 165) }, { "ETI", "0" }
            };
            foreach (string field in fields)
            {
                // The split stops at the first '=', so a value may hold '='; a field without '='
                // throws IndexOutOfRangeException.
                string[] pair = field.Split(new[] { '=' }, 2);
                values[pair[0]] = pair[1];
            }

            return Build(typeof(ISIRDataRL), values, string.Empty);
        }

        /// <summary>
        /// The NSLDS fields of a matched ISIR: summary, one loan, one Pell grant, one TEACH grant
        /// </summary>
        public static readonly string[] Nslds =
        {
            "NSLDSMATCH=1", "RESULTSFLAG=1", "NSLDSTRANNUM=01", "NSLDSData[0].AGGSUBTOT=003500", "NSLDSData[0].DLMPN=A",
            "NSLDSLoanData[0].SEQUENCE=01", "NSLDSLoanData[0].PROGCODE=D1", "NSLDSLoanData[0].NETAMT=003500",
            "NSLDSPellData[0].PELLSEQUENCE=01", "NSLDSPellData[0].PELLSCHOOL=00123400", "NSLDSPellData[0].PELLAMTPAID=002000",
            "NSLDSTEACHData[0].TEACHSEQUENCE=01", "NSLDSTEACHData[0].TEACHSCHOOL=00123400"
        };

        /// <summary>
        /// Writes an ISIR file: the query header, then the records
        /// </summary>
        public static string IsirFile(string name, params string[] records)
        {
            // A record built from no values is all blanks at the full record width, so the header
            // has the width of every record.
            string header = "ISIR Datamart query for school 001234".PadRight(Build(typeof(ISIRDataRL), new Dictionary<string, string>(), string.Empty).Length);
            return WriteFile(name, new[] { header }.Concat(records).ToArray());
        }

        /// <summary>
        /// Writes lines with CRLF under the test program's folder
        /// </summary>
        public static string WriteFile(string name, params string[] lines)
        {
            string file = ReportFile(name);
            // Every line, the last included, ends in CRLF; ASCII encoding turns any character
            // outside it into '?'.
            File.WriteAllText(file, string.Concat(lines.Select(line => line + "\r\n")), Encoding.ASCII);
            return file;
        }

        /// <summary>
        /// A path for a file under the test program's folder
        /// </summary>
        public static string ReportFile(string name)
        {
            // the program runs, its modules loaded on the desktop, before a file is made for it
            Assert.NotNull(TestProgram.Desktop);
            // CreateDirectory does nothing when the folder already exists, so tests may share it.
            Directory.CreateDirectory(Path.Combine(TestProgram.Folder, "AppsFiles"));
            return Path.Combine(TestProgram.Folder, "AppsFiles", name);
        }

        /// <summary>
        /// Imports ISIR records the way the ISIR import's controller does, without the import page
        /// </summary>
        public static void ImportIsirs(string name, params string[] records)
        {
            using (StreamReader file = new StreamReader(IsirFile(name, records)))
            using (ISIRDataCtl controller = new ISIRDataCtl { ImportNSLDSData = true })
            {
                RunController(controller, file, name);
            }
        }

        /// <summary>
        /// Runs an import controller on a file, skipping each duplicate it asks about, and waits for it to complete
        /// </summary>
        /// <returns>The results it displays</returns>
        public static string RunController(ImportControllerBase controller, StreamReader file, string name)
        {
            string results = null;
            using (ManualResetEventSlim completed = new ManualResetEventSlim())
            {
                // Both handlers are attached before StartImport, so a completion that comes at
                // once is not missed; an error ends the wait as a completion does.
                controller.ImportComplete += (sender, e) =>
                {
                    results = e.Data;
                    completed.Set();
                };
                controller.ImportError += (sender, e) =>
                {
                    results = e.Data;
                    completed.Set();
                };
                controller.SetImportFile(file, name);
                controller.Progress = new Progress<ProgressEventArgs>();
                using (CancellationTokenSource stop = new CancellationTokenSource())
                {
                    // The presser starts before the import, which may block on a duplicate
                    // question or its results window until someone answers.
                    Task user = Task.Run(() => PressResultsOk(stop.Token));
                    controller.StartImport();
                    // Waits at most 30000 ms, 30 seconds.
                    bool done = completed.Wait(30000);
                    // The presser is stopped and joined before the assert, so a timed-out import
                    // leaves no thread polling the windows.
                    stop.Cancel();
                    user.Wait();
                    Assert.True(done, "the import did not complete");
                }
            }

            return results;
        }

        /// <summary>
        /// The Application Processing component of the desktop's Imports page
        /// </summary>
        public static ImportComponent ImportPage()
        {
            Assert.True(TestProgram.Desktop.ShowPage(3));
            // Single throws unless the page holds exactly one Application Processing import
            // component.
            return TestProgram.Desktop.Components.OfType<ImportComponent>().Single();
        }

        /// <summary>
        /// Runs an import of the import page, skipping each duplicate it asks about and pressing OK on its results as the user does
        /// </summary>
        public static bool RunImport(IImportOptions import)
        {
            using (CancellationTokenSource stop = new CancellationTokenSource())
            {
                Task user = Task.Run(() => PressResultsOk(stop.Token));
                try
                {
                    return import.Run();
                }
                finally
                {
                    // The presser is stopped and joined even when Run throws.
                    stop.Cancel();
                    user.Wait();
                }
            }
        }

        /// <summary>
        /// Rows of a query on the school database
        /// </summary>
        public static DataTable Rows(string sql, params object[] values)
        {
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                    {
                        // The names "1", "2"... don't matter: values bind to the ? markers by
                        // position, so they must come in the markers' order.
                        command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter((i + 1).ToString(), values[i]));
                    }

                    DataTable rows = new DataTable();
                    rows.Load(command.ExecuteReader());
                    return rows;
                }
            }
        }

        /// <summary>
        /// Runs statements on a database
        /// </summary>
        public static void Execute(IDatabase database, params string[] statements)
        {
            using (IDbConnection connection = database.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    // One command runs the statements in turn with no transaction: those before a
                    // failing one stay done.
                    foreach (string statement in statements)
                    {
                        command.CommandText = statement;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// The text of a PDF, its runs of white space made one blank
        /// </summary>
        public static string PdfText(string file)
        {
            StringBuilder text = new StringBuilder();
            using (PdfDocument pdf = PdfReader.Open(file, PdfDocumentOpenMode.ReadOnly))
            {
                foreach (PdfPage page in pdf.Pages)
                {
                    // Only text drawn by Tj and TJ is taken, each followed by a blank; positioning
                    // is ignored, so lines and cells are told apart only by those blanks.
                    Collect(ContentReader.ReadContent(page), text);
                }
            }

            // the renderer may break a line after a hyphen: an SSN is read back whole
            return Regex.Replace(Regex.Replace(text.ToString(), @"[\s\u00a0]+", " "), @"(\d)- (\d)", "$1-$2");
        }

        /// <summary>
        /// Checks that a report's text holds each part, showing the whole text when one is missing
        /// </summary>
        public static void Holds(string text, params string[] parts)
        {
            foreach (string part in parts)
            {
                // An ordinal search: the parts may stand in any order and may overlap.
                Assert.True(text.Contains(part), "Missing: " + part + "\nText: " + text);
            }
        }

        private static string Build(Type layout, Dictionary<string, string> values, string prefix)
        {
            StringBuilder line = new StringBuilder();
            // The layout is taken in the order GetFields gives the fields; a field without a fixed
            // length gets 0 and takes no place.
            foreach (FieldInfo field in layout.GetFields())
            {
                int length = field.GetCustomAttribute<FieldFixedLengthAttribute>()?.Length ?? 0;
                // A field without an array length is one slot; an array takes MaxLength slots of
                // the fixed length each.
                int count = field.GetCustomAttribute<FieldArrayLengthAttribute>()?.MaxLength ?? 1;
                for (int i = 0; length > 0 && i < count; i++)
                {
                    string key = prefix + field.Name + (field.FieldType.IsArray ? "[" + i + "]" : string.Empty);
                    string value;
                    // An element named by any key such as "NSLDSLoanData[0].NETAMT" is built from
                    // the element's own layout; other elements stay blank.
                    if (field.FieldType.IsArray && values.Keys.Any(k => k.StartsWith(key + ".", StringComparison.Ordinal)))
                    {
                        value = Build(field.FieldType.GetElementType(), values, key + ".");
                    }
                    else if (!values.TryGetValue(key, out value))
                    {
                        value = string.Empty;
                    }

                    // A value too long fails the test rather than shifting the fields after it.
                    Assert.True(value.Length <= length, key + " is too long");
                    line.Append(value.PadRight(length));
                }
            }

            return line.ToString();
        }

        private static void PressResultsOk(CancellationToken stop)
        {
            // Polls every 50 ms until the run is over, answering each window as it shows.
            while (!stop.IsCancellationRequested)
            {
                Form window;
                try
                {
                    // The newest matching window is taken; its handle must exist for Invoke. The
                    // collection can change while it is read off the UI thread, and the next pass
                    // retries.
                    window = Application.OpenForms.Cast<Form>().LastOrDefault(f => (f is FrmProgressBar || f is FrmCustomButtonMessage) && f.IsHandleCreated && !f.IsDisposed);
                }
                catch (InvalidOperationException)
                {
                    window = null;
                }

                try
                {
                    window?.Invoke(new Action(() =>
                    {
                        if (window is FrmCustomButtonMessage)
                        {
                            // a duplicate record is skipped
                            TestProgram.Messages.Add(window.Controls.Find("labelMessage", true)[0].Text);
                            ((Button)window.Controls.Find("flowLayoutPanelButtons", true)[0].Controls[0]).PerformClick();
                        }
                        else if (window.Controls.Find("textBoxResults", true)[0].Visible)
                        {
                            ((Button)window.Controls.Find("buttonCancel", true)[0]).PerformClick();
                        }
                    }));
                }
                catch (Exception ex) when (ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    // the window closed meanwhile
                }

                Thread.Sleep(50);
            }
        }

        private static void Collect(CObject item, StringBuilder text)
        {
            if (item is COperator op && (op.Name == "Tj" || op.Name == "TJ"))
            {
                Collect(op.Operands, text);
                text.Append(' ');
            }
            else if (item is CString value)
            {
                // Within a TJ array only strings are kept; the spacing numbers between them are
                // dropped.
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
