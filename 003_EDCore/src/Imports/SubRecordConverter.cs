using FileHelpers;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Converts a field of an import file that holds a fixed-length record of its own,
    /// e.g. one element of a repeated group of fields.
    /// </summary>
    /// <typeparam name="T">Fixed-length layout of the sub record</typeparam>
    public class SubRecordConverter<T> : ConverterBase
        where T : class
    {
        private FileHelperEngine<T> engine;

        /// <summary>
        /// A blank sub record is read as none
        /// </summary>
        protected override bool CustomNullHandling => true;

        /// <summary>
        /// Reads the sub record
        /// </summary>
        /// <param name="from">Text of the sub record</param>
        /// <returns>The sub record, or null when the text is blank</returns>
        public override object StringToField(string from)
        {
            if (string.IsNullOrWhiteSpace(from))
            {
                return null;
            }

            if (engine == null)
            {
                engine = new FileHelperEngine<T>();
            }

            T[] records = engine.ReadString(from);
            return records.Length > 0 ? records[0] : null;
        }
    }
}
