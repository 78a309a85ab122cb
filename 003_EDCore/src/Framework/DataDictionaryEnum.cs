namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Enumerations used by the data dictionary.
    /// </summary>
    public static class DataDictionaryEnum
    {
        /// <summary>
        /// Part of a data dictionary item
        /// </summary>
        public enum DataPart
        {
            Caption,
            AltCaption,
            Description,
            DataField,
            PrimitiveType,
            DisplayFormat,
            DataFormatter,
            FieldSize,
            ValidationExpression,
            ValidationList,
            EntryRestritionType,
            EntryRestrictionValue
        }

        /// <summary>
        /// How the entry of a field is restricted
        /// </summary>
        public enum EntryRestritionType
        {
            Free,
            List,
            Mask,
            SQLQuery
        }

        /// <summary>
        /// Kind of data dictionary element
        /// </summary>
        public enum DDElementType
        {
            Field,
            PF,
            FT,
            System,
            Extended,
            CodeList,
            Username
        }
    }
}
