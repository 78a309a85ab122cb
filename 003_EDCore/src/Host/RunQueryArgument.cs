namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A saved query a module is asked to run.
    /// </summary>
    public class RunQueryArgument
    {
        /// <summary>
        /// Title of the saved query
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// True to return the student keys only
        /// </summary>
        public bool KeyOnly { get; set; }
    }
}
