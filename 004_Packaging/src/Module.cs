namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Values that name the Packaging module.
    /// </summary>
    public static class Module
    {
        /// <summary>
        /// Modules by name, each valued by its identity code; the value is also the module's help topic
        /// </summary>
        public enum ModuleNameCodeValueEnum
        {
            /// <summary>
            /// The Packaging module, identity code P
            /// </summary>
            Packaging = 'P'
        }
    }
}
