/*
 * Checks queued import records against a lookup table of key values and reports each one through
 * the base class's ItemComplete event, either accepted or marked as a duplicate. AddItem on the
 * base class fills the queue and wakes Start, which loops until it is cancelled or stopped. A
 * record counts as a duplicate when its keys are found in the table, or, in whitelist mode, when
 * they are not. A single response field decides whether duplicates are asked about, skipped or
 * accepted, and the prompt can change it for every later record.
 */
using DradaVia.ED.Gov;
using System;
using System.Data;
using System.Threading;

namespace DradaVia.ED.Gov
{
    public class ProcessImportItem : ProcessWorker
    {
        private DataTable lookupData;
        private string[] keys;
        private bool isWhiteList;

        private ImportEnums.PromptForDuplicate duplicateResponse = ImportEnums.PromptForDuplicate.Undefined;

        public ProcessImportItem(System.Data.DataTable data, string[] keys, bool prompt = false, bool whitelist = false)
        {
            ID = 1;
            lookupData = data;
            this.keys = keys;
            // Without prompting, ContinueAll makes Start accept every record without looking it
            // up.
            duplicateResponse = prompt ? ImportEnums.PromptForDuplicate.Ask : ImportEnums.PromptForDuplicate.ContinueAll;
            isWhiteList = whitelist;
        }

        public event EventHandler<PromptForDuplicatesEventArgs> PromptForDuplicates;

        public override void Start(CancellationToken token)
        {
            while (!token.IsCancellationRequested && !IsStopped)
            {
                if (Items.Count > 0)
                {
                    Items.TryDequeue(out ImportRecordLayoutBase item);

                    if (duplicateResponse == ImportEnums.PromptForDuplicate.ContinueAll)
                    {
                        OnItemComplete(item, true, -1);
                    }
                    else
                    {
                        object[] values = new object[keys.Length];
                        for (int i = 0; i < keys.Length; i++)
                        {
                            // Reads the public field named by each key, in key order, by
                            // reflection; that order must match the Sort of the table's
                            // DefaultView, which Find searches.
                            values[i] = item.GetType().GetField(keys[i]).GetValue(item);
                        }
                        int pos = lookupData.DefaultView.Find(values);

                        // Example: in whitelist mode, a record whose keys are absent gives pos -1
                        // and is treated as a duplicate.
                        if ((!isWhiteList && pos > -1) || (isWhiteList && pos == -1))
                        {
                            if (duplicateResponse == ImportEnums.PromptForDuplicate.IgnoreAll)
                            {
                                item.Status = ItemStatus.Duplicate;
                                OnItemComplete(item, false, -1);
                            }
                            else
                            {
                                PromptForDuplicatesEventArgs args = new PromptForDuplicatesEventArgs();
                                args.Item = item;
                                PromptForDuplicates?.Invoke(this, args);
                                // The answer is kept, so ContinueAll or IgnoreAll settles later
                                // records without another prompt.
                                duplicateResponse = args.Result;

                                if (args.Result == ImportEnums.PromptForDuplicate.Ignore || args.Result == ImportEnums.PromptForDuplicate.ContinueAll)
                                {
                                    OnItemComplete(item, true, -1);
                                }
                                else
                                {
                                    item.Status = ItemStatus.Duplicate;
                                    OnItemComplete(item, false, -1);
                                }
                            }
                        }
                        else
                        {
                            OnItemComplete(item, true, -1);
                        }
                    }

                    // Wakes AddItem if it is waiting for room in a full queue.
                    WaitItemComplete.Set();
                }
                else
                {
                    OnQueueEmpty();
                    if (!IsStopped)
                    {
                        // Sleeps until AddItem or Stop sets the handle again.
                        WaitProcess.WaitOne();
                    }
                }
            }
        }
    }
}
