using System;
using System.IO;
using System.Threading;
using FileHelpers;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// First worker of a file import: reads the records of a fixed-length file and hands each on.
    /// A record with field errors is marked as an error and handed on as failed.
    /// </summary>
    public class FixedLengthFileReader : ProcessWorker
    {
        /// <summary>
        /// Reads a file of one record layout
        /// </summary>
        /// <param name="importfile">The file</param>
        /// <param name="recordlayout">FileHelpers fixed-length layout of the records, derived from ImportRecordLayoutBase</param>
        public FixedLengthFileReader(StreamReader importfile, Type recordlayout)
        {
            ID = 0;
            ImportFile = importfile;
            RecordLayout = recordlayout;
        }

        /// <summary>
        /// The file read
        /// </summary>
        protected StreamReader ImportFile { get; }

        /// <summary>
        /// Layout of the records
        /// </summary>
        protected Type RecordLayout { get; }

        /// <summary>
        /// Checks that the file holds whole records of the layout
        /// </summary>
        /// <param name="recordlength">Length of a record</param>
        /// <param name="numberofrecords">Records in the file</param>
        /// <returns>True if the length of the file fits</returns>
        public bool ValidateFile(out int recordlength, out int numberofrecords)
        {
            return Genlib.ValidateToRecordLayout(RecordLayout, ImportFile.BaseStream.Length, out recordlength, out numberofrecords);
        }

        /// <summary>
        /// Reads the file from its start, handing on each record
        /// </summary>
        /// <param name="token">Token to cancel reading</param>
        public override void Start(CancellationToken token)
        {
            ImportFile.BaseStream.Position = 0;
            ImportFile.DiscardBufferedData();
            ReadRecords(BeginRead(), token);
        }

        /// <summary>
        /// Opens the file for reading
        /// </summary>
        /// <returns>Reads the next record; null at the end of the file</returns>
        protected virtual Func<object> BeginRead()
        {
            FileHelperAsyncEngine engine = new FileHelperAsyncEngine(RecordLayout);
            engine.BeginReadStream(ImportFile);
            return engine.ReadNext;
        }

        /// <summary>
        /// Hands on the records read, each with the field errors its converters found
        /// </summary>
        /// <param name="readnext">Reads the next record</param>
        /// <param name="token">Token to cancel reading</param>
        protected void ReadRecords(Func<object> readnext, CancellationToken token)
        {
            while (!token.IsCancellationRequested && !IsStopped)
            {
                DataDictionaryImportFieldConverter.FieldErrors.Clear();
                object record;
                try
                {
                    record = readnext();
                }
                catch (Exception ex)
                {
                    OnError(ex.Message);
                    break;
                }

                if (record == null)
                {
                    break;
                }

                ImportRecordLayoutBase item = (ImportRecordLayoutBase)record;
                item.FieldErrors.AddRange(DataDictionaryImportFieldConverter.FieldErrors);
                DataDictionaryImportFieldConverter.FieldErrors.Clear();
                if (item.HasErrors)
                {
                    item.Status = ItemStatus.Error;
                }

                OnItemComplete(item, !item.HasErrors);
            }
        }
    }
}
