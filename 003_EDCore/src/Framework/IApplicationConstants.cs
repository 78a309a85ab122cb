namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Constants used by the application.
    /// </summary>
    public interface IApplicationConstants
    {
        /// <summary>
        /// Folder of the executable
        /// </summary>
        string ExecutablePath { get; }

        /// <summary>
        /// Release of the software, as a version string
        /// </summary>
        string SoftwareRelease { get; }

        /// <summary>
        /// The award year, such as 2018-2019
        /// </summary>
        string AwardYear { get; }

        /// <summary>
        /// The ending year of the award year, such as 2019
        /// </summary>
        string AwardYearEnd { get; }

        /// <summary>
        /// Returns the value of a named constant
        /// </summary>
        /// <param name="key">Name of the constant</param>
        /// <returns>The value, or null</returns>
        string GetValue(string key);

        /// <summary>
        /// Returns a constant of a module
        /// </summary>
        /// <typeparam name="T">Type of the constant</typeparam>
        /// <param name="module">Identity code of the module</param>
        /// <param name="key">Name of the constant</param>
        /// <returns>The constant, or the default of T</returns>
        T GetModuleConstant<T>(string module, string key);

        /// <summary>
        /// Sets a constant of a module, which the other modules read through GetModuleConstant
        /// </summary>
        /// <param name="module">Identity code of the module</param>
        /// <param name="key">Name of the constant</param>
        /// <param name="value">The constant</param>
        void SetModuleConstant(string module, string key, object value);
    }
}
