using System;
using System.Collections.Concurrent;
using System.Threading;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Base class for a queued worker that processes import records
    /// </summary>
    public abstract class ProcessWorker : IComparable<ProcessWorker>
    {
        /// <summary>
        /// Both handles start signalled, so neither the first AddItem nor the first pass of Start
        /// blocks.
        /// </summary>
        public ProcessWorker()
        {
            Items = new ConcurrentQueue<ImportRecordLayoutBase>();
            WaitProcess = new EventWaitHandle(true, EventResetMode.ManualReset);
            WaitItemComplete = new EventWaitHandle(true, EventResetMode.ManualReset);
        }

        /// <summary>
        /// Emitted once an item has been processed
        /// </summary>
        public event EventHandler<ProcessWorkerItemEventArgs<ImportRecordLayoutBase>> ItemComplete;

        /// <summary>
        /// Emitted when the worker reports an error
        /// </summary>
        public event EventHandler<SingleTypeCancelEventArgs<string>> Error;

        /// <summary>
        /// Emitted when the queue has no more items
        /// </summary>
        public event EventHandler<EventArgs> QueueEmpty;

        /// <summary>
        /// Maximum number of items held in the queue
        /// </summary>
        public int QueueSize { get; set; } = 1;

        /// <summary>
        /// Identifier of the worker, used for ordering
        /// </summary>
        public int ID { get; protected set; }

        /// <summary>
        /// True while the worker is signalled to process
        /// </summary>
        public bool IsBusy
        {
            get
            {
                // A zero timeout only tests the handle's state without waiting.
                return WaitProcess.WaitOne(0);
            }
        }

        /// <summary>
        /// Items waiting to be processed
        /// </summary>
        protected ConcurrentQueue<ImportRecordLayoutBase> Items { get; set; }

        /// <summary>
        /// Signal that wakes the worker to process items
        /// </summary>
        protected EventWaitHandle WaitProcess { get; set; }

        /// <summary>
        /// Signal raised when an item has completed
        /// </summary>
        protected EventWaitHandle WaitItemComplete { get; set; }

        /// <summary>
        /// True once the worker has been stopped
        /// </summary>
        protected bool IsStopped { get; set; }

        /// <summary>
        /// Starts processing the queue
        /// </summary>
        /// <param name="token">Token to cancel processing</param>
        public abstract void Start(CancellationToken token);

        /// <summary>
        /// Orders workers by ID alone.
        /// </summary>
        public int CompareTo(ProcessWorker other)
        {
            return ID.CompareTo(other.ID);
        }

        /// <summary>
        /// Adds an item to the queue, waiting while the queue is full
        /// </summary>
        /// <param name="item">Item to process</param>
        public virtual void AddItem(ImportRecordLayoutBase item)
        {
            // Back-pressure: the caller blocks while the queue holds QueueSize items or more (one
            // by default).
            while (Items.Count >= QueueSize)
            {
                // The handle is reset first, so only a completion signalled after this point
                // releases the wait.
                WaitItemComplete.Reset();
                // The wait runs in 20-second slices. On each timeout the worker is re-signalled if
                // it has gone idle, so one lost wake-up cannot stall the producer for good. Stop
                // ends the loop by emptying the queue and setting the handle.
                while (!IsStopped && Items.Count >= QueueSize && !WaitItemComplete.WaitOne(20000))
                {
                    if (!IsBusy)
                    {
                        WaitProcess.Set();
                    }
                }
            }

            Items.Enqueue(item);
            // Signalled after the enqueue, so Start sees a non-empty queue when it wakes.
            WaitProcess.Set();
        }

        /// <summary>
        /// Stops the worker and clears the queue
        /// </summary>
        public void Stop()
        {
            // The flag is set before the handles, so any loop woken by them already sees the stop.
            IsStopped = true;
            Items = new ConcurrentQueue<ImportRecordLayoutBase>();
            WaitProcess.Set();
            WaitItemComplete.Set();
        }

        /// <summary>
        /// Number of items currently queued
        /// </summary>
        public int ItemsInQueue()
        {
            return Items.Count;
        }

        protected void OnItemComplete(ImportRecordLayoutBase item, bool success, int routeto = -1)
        {
            ProcessWorkerItemEventArgs<ImportRecordLayoutBase> args = new ProcessWorkerItemEventArgs<ImportRecordLayoutBase>();
            args.Item = item;
            args.Success = success;
            args.RouteTo = routeto;
            ItemComplete?.Invoke(this, args);
        }

        protected void OnError(string error)
        {
            SingleTypeCancelEventArgs<string> args = new SingleTypeCancelEventArgs<string>();
            args.Data = error;
            Error?.Invoke(this, args);
        }

        protected void OnQueueEmpty()
        {
            // Reset and then recheck. If an item was enqueued and signalled between the caller's
            // empty check and this reset, its signal would otherwise be lost and the worker would
            // sleep with work queued.
            WaitProcess.Reset();
            if (!Items.IsEmpty)
            {
                WaitProcess.Set();
            }
            // Also releases any producer waiting in AddItem.
            WaitItemComplete.Set();
            QueueEmpty?.Invoke(this, new EventArgs());
        }
    }
}
