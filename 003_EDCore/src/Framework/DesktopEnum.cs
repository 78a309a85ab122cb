namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Enumerations of the desktop.
    /// </summary>
    public static class DesktopEnum
    {
        /// <summary>
        /// Section of the desktop
        /// </summary>
        public enum Section
        {
            All,
            RSS,
            Favorites,
            Queries,
            ImportDesktopData,
            StartupMessages
        }
    }
}
