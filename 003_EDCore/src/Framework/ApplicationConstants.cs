using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Constants used by the application and its modules.
    /// </summary>
    public class ApplicationConstants : IApplicationConstants
    {
        /// <summary>
        /// Named constants
        /// </summary>
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "AccessNormalMDB", "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};" },
            { "AccessNormalACCDB", "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Persist Security Info=False;" },
            { "AccessExclusiveACCDB", "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Mode=Share Exclusive;Persist Security Info=False;" },
            { "AccessPassword", "Jet OLEDB:Database Password={0};" }
        };

        /// <summary>
        /// Constants of the modules, by module identity code and name
        /// </summary>
        private readonly Dictionary<string, object> moduleConstants = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Creates the constants of a release and award year
        /// </summary>
        /// <param name="softwarerelease">Release of the software</param>
        /// <param name="awardyear">Award year, such as 2018-2019</param>
        public ApplicationConstants(string softwarerelease, string awardyear)
        {
            SoftwareRelease = softwarerelease;
            AwardYear = awardyear;
            ExecutablePath = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location ?? typeof(ApplicationConstants).Assembly.Location);
        }

        /// <summary>
        /// Folder of the executable
        /// </summary>
        public string ExecutablePath { get; set; }

        /// <summary>
        /// Release of the software
        /// </summary>
        public string SoftwareRelease { get; private set; }

        /// <summary>
        /// The award year
        /// </summary>
        public string AwardYear { get; private set; }

        /// <summary>
        /// The ending year of the award year
        /// </summary>
        public string AwardYearEnd
        {
            get
            {
                return AwardYear.Substring(AwardYear.LastIndexOf('-') + 1);
            }
        }

        /// <summary>
        /// Returns the value of a named constant
        /// </summary>
        public string GetValue(string key)
        {
            return values.TryGetValue(key, out string value) ? value : null;
        }

        /// <summary>
        /// Returns a constant of a module
        /// </summary>
        public T GetModuleConstant<T>(string module, string key)
        {
            return moduleConstants.TryGetValue(module + "." + key, out object value) && value is T ? (T)value : default(T);
        }

        /// <summary>
        /// Sets a constant of a module
        /// </summary>
        /// <param name="module">Identity code of the module</param>
        /// <param name="key">Name of the constant</param>
        /// <param name="value">The constant</param>
        public void SetModuleConstant(string module, string key, object value)
        {
            moduleConstants[module + "." + key] = value;
        }
    }
}
