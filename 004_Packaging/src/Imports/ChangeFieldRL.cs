/*
 * One 39-character change slot: a 4-character numeric field code followed by a 35-character value.
 */
using FileHelpers;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    [FixedLengthRecord]
    internal class ChangeFieldRL
    {
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "P.F.CHANGEFIELD", false)]
        [FieldFixedLength(4)]
        public int Field;

        [FieldNullValue((string)null)]
        [FieldFixedLength(35)]
        public string Value;
    }
}
