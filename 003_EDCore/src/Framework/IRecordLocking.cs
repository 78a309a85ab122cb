using System;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// In-memory locks on tables and records, held by registered processes.
    /// </summary>
    public interface IRecordLocking
    {
        /// <summary>
        /// Registers a new process
        /// </summary>
        Guid RegisterProcess();

        /// <summary>
        /// Releases every lock of a process and forgets it
        /// </summary>
        void UnregisterProcess(Guid processid);

        /// <summary>
        /// Returns the process of a control, registering it on first use
        /// </summary>
        Guid ControlToProcessID(Control control);

        /// <summary>
        /// Locks a whole table
        /// </summary>
        bool LockTable(Guid processid, string table, bool displaymessage);

        /// <summary>
        /// Unlocks a whole table
        /// </summary>
        bool UnlockTable(Guid processid, string table);

        /// <summary>
        /// Locks one record of a table
        /// </summary>
        bool Lock(Guid processid, string table, string key, bool displaymessage);

        /// <summary>
        /// Unlocks one record of a table
        /// </summary>
        bool Unlock(Guid processid, string table, string key);

        /// <summary>
        /// Releases every lock of a process
        /// </summary>
        void ReleaseAll(Guid processid);

        /// <summary>
        /// Releases the connections held for locking
        /// </summary>
        void ReleaseAllConnections();
    }
}
