using System.Data;
using System.Data.Common;
using System.Threading;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// First worker of an import from the database: hands on a record for each row loaded.
    /// </summary>
    /// <typeparam name="T">Record made of each row</typeparam>
    public class DatabaseReader<T> : ProcessWorker
        where T : ImportDBRecordBase, new()
    {
        private DataTable data;

        /// <summary>
        /// Creates the reader
        /// </summary>
        public DatabaseReader()
        {
            ID = 0;
        }

        /// <summary>
        /// Loads the rows to import
        /// </summary>
        /// <param name="command">Command selecting the rows</param>
        /// <param name="total">Number of rows loaded</param>
        /// <param name="selected">Records selected by the user, or null for all</param>
        /// <param name="query">Query that merges the rows with the records selected</param>
        /// <returns>True if the rows were loaded</returns>
        public bool LoadData(IDbCommand command, ref int total, DataTable selected, QueryBase query)
        {
            bool loaded = false;
            try
            {
                DataTable rows = new DataTable();
                using (IDataReader reader = command.ExecuteReader())
                {
                    rows.Load(reader);
                }

                data = (selected != null && query != null) ? query.Merge(selected, rows) : rows;
                total = data.Rows.Count;
                loaded = true;
            }
            catch (DbException ex)
            {
                ApplicationObjects.Logger.LogException(ex, false);
            }

            return loaded;
        }

        /// <summary>
        /// Hands on a record for each row loaded
        /// </summary>
        /// <param name="token">Token to cancel reading</param>
        public override void Start(CancellationToken token)
        {
            foreach (DataRow row in data.Rows)
            {
                if (token.IsCancellationRequested || IsStopped)
                {
                    break;
                }

                T item = new T();
                item.Data = row;
                OnItemComplete(item, true);
            }
        }
    }
}
