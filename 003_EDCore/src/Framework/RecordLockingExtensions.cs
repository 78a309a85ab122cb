using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Record locks taken on behalf of a control.
    /// </summary>
    public static class RecordLockingExtensions
    {
        /// <summary>
        /// Locks a record for the control's process
        /// </summary>
        public static bool LockRecord(this Control control, string table, string key, bool displaymessage)
        {
            return ApplicationObjects.RecordLock.Lock(ApplicationObjects.RecordLock.ControlToProcessID(control), table, key, displaymessage);
        }

        /// <summary>
        /// Unlocks a record of the control's process
        /// </summary>
        public static bool UnlockRecord(this Control control, string table, string key)
        {
            return ApplicationObjects.RecordLock.Unlock(ApplicationObjects.RecordLock.ControlToProcessID(control), table, key);
        }

        /// <summary>
        /// Releases every lock of the control's process
        /// </summary>
        public static void ReleaseAllRecordLocks(this Control control)
        {
            ApplicationObjects.RecordLock?.ReleaseAll(ApplicationObjects.RecordLock.ControlToProcessID(control));
        }
    }
}
