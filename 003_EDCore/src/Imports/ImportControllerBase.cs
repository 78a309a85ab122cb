using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Runs an import as a chain of workers, each on its own task. The first worker (lowest ID) reads the records;
    /// a record a worker completes goes to the worker with the next higher ID, to the report worker (ID 999) when
    /// it failed, or to the worker named by RouteTo. A record with no worker left is finished and counted; once
    /// the reader is done and every record read is finished, ImportComplete is raised.
    /// </summary>
    public abstract class ImportControllerBase : IDisposable
    {
        /// <summary>
        /// ID of the worker that writes the import report
        /// </summary>
        protected const int ReportWorkerID = 999;

        private readonly object counting = new object();
        private readonly List<Task> workerTasks = new List<Task>();
        private int recordsRead;
        private int recordsFinished;
        private bool readingDone;
        private int completing;

        /// <summary>
        /// Creates the controller
        /// </summary>
        protected ImportControllerBase()
        {
            CancelSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Emitted once when the import has finished or was cancelled; Data holds the results to display
        /// </summary>
        public event EventHandler<SingleTypeCancelEventArgs<string>> ImportComplete;

        /// <summary>
        /// Emitted when the import can't go on; Data holds the message
        /// </summary>
        public event EventHandler<SingleTypeCancelEventArgs<string>> ImportError;

        /// <summary>
        /// The file imported
        /// </summary>
        public StreamReader ImportFile { get; protected set; }

        /// <summary>
        /// Name of the file imported, shown in the results
        /// </summary>
        public string ImportFileName { get; protected set; }

        /// <summary>
        /// Receives a step for each record finished
        /// </summary>
        public IProgress<ProgressEventArgs> Progress { get; set; }

        /// <summary>
        /// Cancels the workers
        /// </summary>
        public CancellationTokenSource CancelSource { get; }

        /// <summary>
        /// Records to import
        /// </summary>
        public int RecordsInFile { get; protected set; }

        /// <summary>
        /// Records finished
        /// </summary>
        public int ProcessedRecords { get; protected set; }

        /// <summary>
        /// Records accepted
        /// </summary>
        public int Accepted { get; protected set; }

        /// <summary>
        /// Records rejected
        /// </summary>
        public int RejectedRecords { get; protected set; }

        /// <summary>
        /// Records skipped (duplicates, or no match)
        /// </summary>
        public int SkippedRecords { get; protected set; }

        /// <summary>
        /// Records accepted with a warning
        /// </summary>
        public int Warnings { get; protected set; }

        /// <summary>
        /// True once the import has started its workers, false when it stopped on an error
        /// </summary>
        public bool ImportResult { get; protected set; }

        /// <summary>
        /// The workers of the import
        /// </summary>
        protected List<ProcessWorker> Workers { get; } = new List<ProcessWorker>();

        /// <summary>
        /// True once disposed
        /// </summary>
        protected bool DisposedValue { get; private set; }

        /// <summary>
        /// Adds the workers of the import and starts them with StartAllWorkers, or reports an error with OnImportError
        /// </summary>
        public abstract void StartImport();

        /// <summary>
        /// Sets the file to import
        /// </summary>
        /// <param name="file">The file</param>
        /// <param name="filename">Name of the file, shown in the results</param>
        public void SetImportFile(StreamReader file, string filename)
        {
            ImportFile = file;
            ImportFileName = filename;
        }

        /// <summary>
        /// Returns a worker
        /// </summary>
        /// <param name="id">ID of the worker</param>
        /// <returns>The worker, or null if there is none with that ID</returns>
        public ProcessWorker GetWorker(int id)
        {
            return Workers.FirstOrDefault(worker => worker.ID == id);
        }

        /// <summary>
        /// Returns one of the standard workers
        /// </summary>
        /// <param name="id">The worker</param>
        /// <returns>The worker, or null if there is none with that ID</returns>
        public ProcessWorker GetWorker(ImportEnums.ProcessWorkers id)
        {
            return GetWorker((int)id);
        }

        /// <summary>
        /// Stops the import; ImportComplete is still raised
        /// </summary>
        public void Cancel()
        {
            CancelSource.Cancel();
            Complete();
        }

        /// <summary>
        /// Releases the controller
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Chains the workers by ID and starts each on its own task
        /// </summary>
        protected void StartAllWorkers()
        {
            ImportResult = true;
            Workers.Sort();
            foreach (ProcessWorker worker in Workers)
            {
                worker.ItemComplete += Worker_ItemComplete;
                worker.Error += Worker_Error;
            }

            foreach (ProcessWorker worker in Workers)
            {
                Task task = Task.Factory.StartNew(() => worker.Start(CancelSource.Token), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);

                // a worker that fails leaves its records unfinished: the import ends there, reporting the failure
                task.ContinueWith(failed => Complete(), TaskContinuationOptions.OnlyOnFaulted);
                workerTasks.Add(task);
            }

            workerTasks[0].ContinueWith(task =>
            {
                lock (counting)
                {
                    readingDone = true;
                }

                CompleteWhenFinished();
            });
        }

        /// <summary>
        /// Reports an error that stops the import
        /// </summary>
        /// <param name="message">The message</param>
        protected void OnImportError(string message)
        {
            SingleTypeCancelEventArgs<string> args = new SingleTypeCancelEventArgs<string>();
            args.Data = message;
            ImportError?.Invoke(this, args);
        }

        /// <summary>
        /// Passes a record a worker completed on to the next worker, or finishes it
        /// </summary>
        /// <param name="sender">The worker</param>
        /// <param name="e">The record, whether it succeeded and where it goes</param>
        protected virtual void Worker_ItemComplete(object sender, ProcessWorkerItemEventArgs<ImportRecordLayoutBase> e)
        {
            ProcessWorker worker = (ProcessWorker)sender;
            if (CancelSource.IsCancellationRequested)
            {
                return;
            }

            if (worker == Workers[0])
            {
                lock (counting)
                {
                    recordsRead++;
                }
            }

            ProcessWorker next;
            if (e.RouteTo > -1)
            {
                next = GetWorker(e.RouteTo);
            }
            else if (!e.Success && worker.ID < ReportWorkerID)
            {
                next = GetWorker(ReportWorkerID);
            }
            else
            {
                next = Workers.Where(w => w.ID > worker.ID).OrderBy(w => w.ID).FirstOrDefault();
            }

            if (next != null && next != worker)
            {
                next.AddItem(e.Item);
            }
            else
            {
                lock (counting)
                {
                    UpdateCounts(e.Item, e.Success);
                    recordsFinished++;
                }

                Progress?.Report(new ProgressEventArgs());
                CompleteWhenFinished();
            }
        }

        /// <summary>
        /// Counts a finished record by its status
        /// </summary>
        /// <param name="item">The record</param>
        /// <param name="success">True if the last worker succeeded with it</param>
        protected virtual void UpdateCounts(ImportRecordLayoutBase item, bool success)
        {
            ProcessedRecords++;
            switch (item.Status)
            {
                case ItemStatus.Success:
                    Accepted++;
                    break;
                case ItemStatus.Warning:
                    Accepted++;
                    Warnings++;
                    break;
                case ItemStatus.Duplicate:
                    SkippedRecords++;
                    break;
                case ItemStatus.Error:
                    RejectedRecords++;
                    break;
            }
        }

        /// <summary>
        /// Results of the import to display
        /// </summary>
        /// <returns>The results</returns>
        protected virtual string GetDisplayStats()
        {
            StringBuilder stats = new StringBuilder();
            if (CancelSource.IsCancellationRequested)
            {
                stats.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultCancelled"));
            }
            else if (!ImportResult)
            {
                stats.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultTerminated(2)"));
            }
            else
            {
                stats.Append(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultComplete"));
            }

            stats.AppendLine();
            stats.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultProcessed"), ProcessedRecords).AppendLine();
            stats.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultRecordsAccepted"), Accepted).AppendLine();
            stats.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultRecordsError"), RejectedRecords).AppendLine();
            stats.AppendFormat(ApplicationObjects.DataDictionary.GetText("*.L.ImportResultRecordsBatch"), RecordsInFile);
            return stats.ToString();
        }

        /// <summary>
        /// Releases the controller
        /// </summary>
        /// <param name="disposing">True when called from Dispose</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!DisposedValue)
            {
                if (disposing)
                {
                    foreach (ProcessWorker worker in Workers)
                    {
                        worker.Stop();
                    }

                    CancelSource.Dispose();
                }

                DisposedValue = true;
            }
        }

        private void Worker_Error(object sender, SingleTypeCancelEventArgs<string> e)
        {
            ImportResult = false;
            OnImportError(e.Data);
        }

        private void CompleteWhenFinished()
        {
            bool finished;
            lock (counting)
            {
                finished = readingDone && recordsFinished >= recordsRead;
            }

            if (finished)
            {
                Complete();
            }
        }

        /// <summary>
        /// Stops the workers, waits for them to end and raises ImportComplete, once
        /// </summary>
        private void Complete()
        {
            if (Interlocked.Exchange(ref completing, 1) == 0)
            {
                foreach (ProcessWorker worker in Workers)
                {
                    worker.Stop();
                }

                Task.WhenAll(workerTasks).ContinueWith(workers =>
                {
                    if (workers.IsFaulted)
                    {
                        ImportResult = false;
                        ApplicationObjects.Logger.LogException(workers.Exception.GetBaseException());
                    }

                    SingleTypeCancelEventArgs<string> args = new SingleTypeCancelEventArgs<string>();
                    args.Data = GetDisplayStats();
                    ImportComplete?.Invoke(this, args);
                });
            }
        }
    }
}
