/*
 * Worker loop that checks queued ISIR records against existing records, looked up by original SSN
 * in a keyed table. It takes records off Items until the token is cancelled or the worker is
 * stopped; when the queue is empty it calls OnQueueEmpty and blocks on WaitProcess until more work
 * arrives. A matching record is rejected as a duplicate when the lookup row's status is in "PHM"
 * or its transaction number is not higher; a higher transaction is accepted as an overlay. Each
 * finished record is passed to OnItemComplete, after which WaitItemComplete is signalled.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Threading;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    public class ProcessImportISIRData : ProcessWorker
    {
        DataTable lookupData;
        public ProcessImportISIRData(DataTable data) : base()
        {
            ID = 1;
            lookupData = data;
        }

        public bool PrintList { get; set; }

        public override void Start(CancellationToken token)
        {
            while (!token.IsCancellationRequested && !IsStopped)
            {
                if (Items.Count > 0)
                {
                    ImportRecordLayoutBase layout;
                    Items.TryDequeue(out layout);
                    ISIRDataRecordBase isirRecord = layout as ISIRDataRecordBase;
                    // Rows.Find needs lookupData to have a primary key on the original-SSN column;
                    // no match means the record is accepted as new.
                    DataRow lookupRow = lookupData.Rows.Find(isirRecord.Data["SSNORIG"]);
                    var accepted = true;
                    if (lookupRow != null)
                    {
                        // Contains matches substrings, so any non-empty value inside "PHM", for
                        // example "P" or "HM", rejects the record.
                        if (!string.IsNullOrEmpty(lookupRow.Field<string>(3)) && "PHM".Contains(lookupRow.Field<string>(3)))
                        {
                            /*errored*/
                            accepted = false;
                            layout.Status = ItemStatus.Duplicate;
                            isirRecord.IsPackaged = true;
                        }
                        else if (Convert.ToInt16((string)isirRecord.Data["TRANS"]) < Convert.ToInt16(lookupRow.Field<string>(2)))
                        {
                            //errors
                            accepted = false;
                            layout.Status = ItemStatus.Duplicate;
                            isirRecord.HighertransactionExists = true;
                        }
                        else if (Convert.ToInt16((string)isirRecord.Data["TRANS"]) == Convert.ToInt16(lookupRow.Field<string>(2)))
                        {
                            layout.Status = ItemStatus.Duplicate;
                            accepted = false;
                        }
                        else//overlay
                        {
                            // Example: a TRANS of "03" against an existing "02" is an overlay;
                            // "02" against "02" is a plain duplicate; "01" against "02" also sets
                            // HighertransactionExists.
                            isirRecord.Overlay = true;
                        }
                        OnItemComplete(isirRecord, accepted, -1);
                    }
                    else
                    {
                        OnItemComplete(isirRecord, accepted, -1);
                    }
                    // Only accepted records are marked for the print list.
                    isirRecord.PrintList = PrintList && accepted;
                    // Signalled after each record, so anything waiting on WaitItemComplete can
                    // move on one item at a time.
                    WaitItemComplete.Set();
                }
                else
                {
                    OnQueueEmpty();
                    if (!IsStopped)
                    {
                        WaitProcess.WaitOne();
                    }
                }
            }
        }
    }
}
