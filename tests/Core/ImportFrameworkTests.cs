/*
 * Tests that an import ends as terminated when one of its workers throws. FailingController wraps
 * a two-line text in a reader and adds a FixedLengthFileReader and a FailingWorker. FailingWorker
 * throws on the first record it dequeues. The test waits for ImportComplete, then checks that
 * ImportResult is false and that the result text starts with the dictionary's terminated text.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using FileHelpers;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Core
{
    public class ImportFrameworkTests
    {
        [Fact]
        public void ImportWhoseWorkerFailsEndsAsTerminated()
        {
            Assert.NotNull(TestProgram.Startup);
            using (FailingController controller = new FailingController("CODE1\r\nCODE2\r\n"))
            using (ManualResetEventSlim completed = new ManualResetEventSlim())
            {
                string results = null;
                // The handler keeps the result text and sets the event, so the test thread can
                // wait for it.
                controller.ImportComplete += (sender, e) =>
                {
                    results = e.Data;
                    completed.Set();
                };

                controller.StartImport();

                // The wait is up to ten seconds; false means ImportComplete never fired.
                Assert.True(completed.Wait(10000));
                Assert.False(controller.ImportResult);
                Assert.StartsWith(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultTerminated(2)"), results);
            }
        }

        /// <summary>
        /// Each record is five fixed characters, so CODE1 and CODE2 each fill one record.
        /// </summary>
        [FixedLengthRecord]
        public class CodeRecord : ImportRecordLayoutBase
        {
            [FieldFixedLength(5)]
            public string Code;
        }

        /// <summary>
        /// A worker that fails on the first record it gets
        /// </summary>
        private class FailingWorker : ProcessWorker
        {
            public FailingWorker()
            {
                this.ID = 10;
            }

            public override void Start(CancellationToken token)
            {
                // The loop takes a record if one is queued. When the queue is empty it reports
                // that, then blocks on WaitProcess unless it has been stopped.
                while (!token.IsCancellationRequested && !this.IsStopped)
                {
                    if (this.Items.TryDequeue(out ImportRecordLayoutBase item))
                    {
                        // The throw ends Start on the first record and names its code.
                        throw new InvalidOperationException("worker failed on " + ((CodeRecord)item).Code);
                    }

                    this.OnQueueEmpty();
                    if (!this.IsStopped)
                    {
                        this.WaitProcess.WaitOne();
                    }
                }
            }
        }

        private class FailingController : ImportControllerBase
        {
            public FailingController(string file)
            {
                // The text's ASCII bytes are read as an import file named codes.dat.
                this.SetImportFile(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(file))), "codes.dat");
            }

            public override void StartImport()
            {
                this.Workers.Add(new FixedLengthFileReader(this.ImportFile, typeof(CodeRecord)));
                this.Workers.Add(new FailingWorker());
                this.StartAllWorkers();
            }
        }
    }
}
