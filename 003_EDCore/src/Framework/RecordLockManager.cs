using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// In-memory locks on whole tables and on single records, held by registered processes.
    /// </summary>
    public class RecordLockManager : IRecordLocking
    {
        /// <summary>
        /// Key of a whole-table lock
        /// </summary>
        private const string WholeTable = "*";

        /// <summary>
        /// Holder of each lock, by table and record key
        /// </summary>
        private readonly Dictionary<Tuple<string, string>, Guid> locks = new Dictionary<Tuple<string, string>, Guid>();

        /// <summary>
        /// Registered processes
        /// </summary>
        private readonly HashSet<Guid> processes = new HashSet<Guid>();

        /// <summary>
        /// Process of each control that asked for locks
        /// </summary>
        private readonly Dictionary<Control, Guid> controls = new Dictionary<Control, Guid>();

        /// <summary>
        /// Registers a new process
        /// </summary>
        public Guid RegisterProcess()
        {
            Guid id = Guid.NewGuid();
            lock (locks)
            {
                processes.Add(id);
            }

            return id;
        }

        /// <summary>
        /// Releases every lock of a process and forgets it
        /// </summary>
        public void UnregisterProcess(Guid processid)
        {
            lock (locks)
            {
                ReleaseAll(processid);
                processes.Remove(processid);
                foreach (Control control in controls.Where(c => c.Value == processid).Select(c => c.Key).ToList())
                {
                    controls.Remove(control);
                }
            }
        }

        /// <summary>
        /// Returns the process of a control, registering it on first use
        /// </summary>
        public Guid ControlToProcessID(Control control)
        {
            lock (locks)
            {
                if (!controls.TryGetValue(control, out Guid id))
                {
                    id = RegisterProcess();
                    controls.Add(control, id);
                    control.Disposed += (s, e) => UnregisterProcess(id);
                }

                return id;
            }
        }

        /// <summary>
        /// Locks a whole table: fails while another process holds the table or a record of it
        /// </summary>
        public bool LockTable(Guid processid, string table, bool displaymessage)
        {
            return Lock(processid, table, WholeTable, displaymessage);
        }

        /// <summary>
        /// Unlocks a whole table
        /// </summary>
        public bool UnlockTable(Guid processid, string table)
        {
            return Unlock(processid, table, WholeTable);
        }

        /// <summary>
        /// Locks one record: fails while another process holds the record or its table
        /// </summary>
        public bool Lock(Guid processid, string table, string key, bool displaymessage)
        {
            bool result;
            lock (locks)
            {
                Tuple<string, string> name = Name(table, key);
                result = !locks.Any(l => l.Value != processid && string.Equals(l.Key.Item1, name.Item1)
                    && (l.Key.Item2 == name.Item2 || l.Key.Item2 == WholeTable || name.Item2 == WholeTable));
                if (result)
                {
                    locks[name] = processid;
                }
            }

            if (!result && displaymessage)
            {
                ApplicationObjects.DataDictionary.MessageBox("*.M.CANNOT_LOCKUNLOCK_RECORD", new object[] { table, key == WholeTable ? string.Empty : key }, MessageBoxButtons.OK, MessageBoxIcon.None);
            }

            return result;
        }

        /// <summary>
        /// Unlocks one record: true if the process held it
        /// </summary>
        public bool Unlock(Guid processid, string table, string key)
        {
            lock (locks)
            {
                Tuple<string, string> name = Name(table, key);
                return locks.TryGetValue(name, out Guid holder) && holder == processid && locks.Remove(name);
            }
        }

        /// <summary>
        /// Releases every lock of a process
        /// </summary>
        public void ReleaseAll(Guid processid)
        {
            lock (locks)
            {
                foreach (Tuple<string, string> name in locks.Where(l => l.Value == processid).Select(l => l.Key).ToList())
                {
                    locks.Remove(name);
                }
            }
        }

        /// <summary>
        /// Releases the connections held for locking: the locks are kept in memory and hold none
        /// </summary>
        public void ReleaseAllConnections()
        {
        }

        /// <summary>
        /// Name of a lock: table names compare without case as the database does
        /// </summary>
        private static Tuple<string, string> Name(string table, string key)
        {
            return Tuple.Create(table.ToUpperInvariant(), key);
        }
    }
}
