using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Event information used to ask what to do with a duplicate import record.
    /// </summary>
    public class PromptForDuplicatesEventArgs : EventArgs
    {
        /// <summary>
        /// The duplicate record
        /// </summary>
        public ImportRecordLayoutBase Item { get; set; }

        /// <summary>
        /// The answer given
        /// </summary>
        public ImportEnums.PromptForDuplicate Result { get; set; } = ImportEnums.PromptForDuplicate.Skip;
    }
}
