namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Enumerations of the desktop application.
    /// </summary>
    public static class ApplicationEnum
    {
        /// <summary>
        /// What the desktop shows
        /// </summary>
        public enum DisplayMode
        {
            Home,
            StudentDatabase,
            StudentSelectedMode
        }
    }
}
