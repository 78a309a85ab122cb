using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FileHelpers;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Core
{
    public class ImportFrameworkTests
    {
        [Fact]
        public void RecordsPassWorkersByIDUnlessRoutedOrFailed()
        {
            using (var controller = new ChainController("KEEP1\r\nROUTE\r\nFAIL1\r\nKEEP2\r\n"))
            {
                string results = controller.Run();

                Assert.Equal(new[] { "KEEP1", "ROUTE", "FAIL1", "KEEP2" }, controller.Seen(5));
                Assert.Equal(new[] { "KEEP1", "KEEP2" }, controller.Seen(10));
                Assert.Equal(new[] { "FAIL1", "KEEP1", "KEEP2", "ROUTE" }, controller.Seen(999).OrderBy(code => code));
                Assert.Equal("processed 4, accepted 2, rejected 1, cancelled False", results);
            }
        }

        [Fact]
        public void CancelledImportStillCompletes()
        {
            using (var controller = new ChainController(string.Concat(Enumerable.Repeat("KEEP1\r\n", 5000))))
            {
                controller.StartImport();
                controller.Cancel();

                Assert.True(controller.Completed.Wait(10000));
                Assert.EndsWith("cancelled True", controller.Results);
            }
        }

        [FixedLengthRecord]
        public class CodeRecord : ImportRecordLayoutBase
        {
            [FieldFixedLength(5)]
            public string Code;
        }

        /// <summary>
        /// Worker 5 routes ROUTE records to the report worker and fails FAIL records; worker 10 accepts the rest.
        /// </summary>
        private class StepWorker : ProcessWorker
        {
            public StepWorker(int id)
            {
                this.ID = id;
            }

            public List<string> Seen { get; } = new List<string>();

            public override void Start(CancellationToken token)
            {
                while (!token.IsCancellationRequested && !this.IsStopped)
                {
                    if (this.Items.TryDequeue(out ImportRecordLayoutBase item))
                    {
                        string code = ((CodeRecord)item).Code;
                        lock (this.Seen)
                        {
                            this.Seen.Add(code);
                        }

                        if (this.ID == 5 && code == "FAIL1")
                        {
                            item.Status = ItemStatus.Error;
                        }
                        else if (this.ID == 10)
                        {
                            item.Status = ItemStatus.Success;
                        }

                        this.OnItemComplete(item, item.Status != ItemStatus.Error, this.ID == 5 && code == "ROUTE" ? 999 : -1);
                        this.WaitItemComplete.Set();
                    }
                    else
                    {
                        this.OnQueueEmpty();
                        if (!this.IsStopped)
                        {
                            this.WaitProcess.WaitOne();
                        }
                    }
                }
            }
        }

        private class ChainController : ImportControllerBase
        {
            public ChainController(string file)
            {
                this.SetImportFile(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(file))), "codes.dat");
                this.ImportComplete += (sender, e) =>
                {
                    this.Results = e.Data;
                    this.Completed.Set();
                };
            }

            public ManualResetEventSlim Completed { get; } = new ManualResetEventSlim();

            public string Results { get; private set; }

            public string Run()
            {
                this.StartImport();
                Assert.True(this.Completed.Wait(10000));
                return this.Results;
            }

            public string[] Seen(int id)
            {
                return ((StepWorker)this.GetWorker(id)).Seen.ToArray();
            }

            public override void StartImport()
            {
                var reader = new FixedLengthFileReader(this.ImportFile, typeof(CodeRecord));
                this.Workers.Add(reader);
                Assert.True(reader.ValidateFile(out int length, out int records));
                this.RecordsInFile = records;
                this.Workers.Add(new ProcessImportItem(new DataTable(), new[] { "Code" }));
                this.Workers.Add(new StepWorker(999));
                this.Workers.Add(new StepWorker(10));
                this.Workers.Add(new StepWorker(5));
                this.StartAllWorkers();
            }

            protected override string GetDisplayStats()
            {
                return $"processed {this.ProcessedRecords}, accepted {this.Accepted}, rejected {this.RejectedRecords}, cancelled {this.CancelSource.IsCancellationRequested}";
            }
        }
    }
}
