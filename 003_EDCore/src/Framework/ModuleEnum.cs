namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Enumerations of the modules.
    /// </summary>
    public static class ModuleEnum
    {
        /// <summary>
        /// Kind of visual component a module offers
        /// </summary>
        public enum VisualComponent
        {
            Setup,
            Generation,
            Import,
            FormatData,
            Query,
            Reports,
            Database
        }
    }
}
