namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Hints of the coordination requests the Global module answers for the other modules.
    /// </summary>
    public static class GlobalRequestConstant
    {
        /// <summary>
        /// Asks for the student bar of the desktop (Data: the <see cref="DradaVia.ED.Gov.OpenStudentBar"/>)
        /// </summary>
        public const string OpenStudentBar = "OpenStudentBar";
    }
}
