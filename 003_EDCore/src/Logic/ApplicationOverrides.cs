using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Loads the allows specified overrides that the application will use during initialization.
    /// </summary>
    public class ApplicationOverrides
    {
        /// <summary>
        /// Gets or sets the school database used by the application.
        /// </summary>
        public string SchoolDatabase { get; protected set; } = string.Empty;

        /// <summary>
        /// Gets or sets the application database used by the application.
        /// </summary>
        public string ApplicationDatabase { get; protected set; } = string.Empty;

        /// <summary>
        /// Gets or sets the FAA Access to CPS site.
        /// </summary>
        public string FAAAccessSite { get; protected set; } = string.Empty;

        /// <summary>
        /// Gets or sets the FAA site.
        /// </summary>
        public string FAAMainSite { get; protected set; } = string.Empty;

        /// <summary>
        /// Gets or sets the PIN site.
        /// </summary>
        public string PINServiceSite { get; protected set; } = string.Empty;

        /// <summary>
        /// Gets or sets the Forgot PIN site.
        /// </summary>
        public string ForgotPINSite { get; protected set; } = string.Empty;

        /// <summary>
        /// Gets or sets the FSA for Schools site.
        /// </summary>
        public string FSAForSchoolsSite { get; protected set; } = string.Empty;

        /// <summary>
        /// Prevents an instance of this class from being created.
        /// </summary>
        private ApplicationOverrides()
        {
        }

        /// <summary>
        /// Gets the filename that was used for loading the overrides.
        /// </summary>
        public string Filename { get; protected set; }

        /// <summary>
        /// Gets the offset between the current date and what the system would look like the date should be.
        /// </summary>
        public int? SystemDateOffset { get; protected set; }

        /// <summary>
        /// Gets the logging level.
        /// </summary>
        public ExceptionLoggingEnum.LoggingVerbosity? LoggingLevel { get; protected set; }

        /// <summary>
        /// Gets if help text IDs is shown for help texts.
        /// </summary>
        public bool ShowHelpIDs { get; protected set; }

        /// <summary>
        /// Gets if the Override Indicator banner is shown.
        /// </summary>
        public bool ShowOverrideIndicator { get; protected set; }

        /// <summary>
        /// Gets if the XML schema documents are validated.
        /// </summary>
        public bool ValidateToSchema { get; protected set; }

        /// <summary>
        /// Gets if tracking open connections is performed.
        /// </summary>
        public bool TrackConnections { get; protected set; }

        /// <summary>
        /// Gets or sets that the modules should be selected instead of using what is available.
        /// </summary>
        public bool SelectModules { get; protected set; }

        /// <summary>
        /// This loads the overrides file.
        /// </summary>
        /// <param name="filename">the filename of the overrides file</param>
        /// <returns>a valid ApplicationOverrides object if load was successful. Otherwise, null</returns>
        public static ApplicationOverrides Load(string filename)
        {
            // The constructor is private, so Load is the only way to get an instance.
            ApplicationOverrides ao = new ApplicationOverrides();

            try
            {
                ao.ParseFile(filename);
            }
            catch (Exception ex)
            {
                // Any failure in parsing, such as a missing file, malformed XML, or an unparsable
                // date or boolean, is reported and null is returned, so callers must check for
                // null. The logger is used when it exists, and a message box is shown otherwise.
                if (ApplicationObjects.Logger != null)
                {
                    ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Error, ExceptionLoggingEnum.LoggingVerbosity.Default);
                }
                else
                {
                    MessageBox.Show(ex.Message, Application.ProductName);
                }
                ao = null;
            }

            return ao;
        }

        /// <summary>
        /// Loads the overrides file.
        /// </summary>
        /// <param name="filename">the filename of the overrides file</param>
        protected virtual void ParseFile(string filename)
        {
            XDocument xmldoc = XDocument.Load(filename);

            // A missing Environment or Options section leaves the matching properties at their
            // defaults.
            XElement env = xmldoc.Root.Element("Environment");
            if (env != null)
            {
                if (env.Element("SystemDate") != null)
                {
                    // The offset is today's date minus the given date in whole days, with times of
                    // day ignored. A SystemDate five days ago gives 5, and one in the future gives
                    // a negative number. The date is parsed with the current culture.
                    SystemDateOffset = (DateTime.Now.Date - Convert.ToDateTime(env.Element("SystemDate").Value).Date).Days;
                }

                // A missing element sets the property to null, replacing the string.Empty default.
                SchoolDatabase = env.Element("Database")?.Value;
                ApplicationDatabase = env.Element("ApplicationDatabase")?.Value;
                FAAAccessSite = env.Element("FAAAccessURL")?.Value;
                FAAMainSite = env.Element("FAAMainURL")?.Value;
                FSAForSchoolsSite = env.Element("FSAForSchoolsURL")?.Value;
            }

            XElement opt = xmldoc.Root.Element("Options");
            if (opt != null)
            {
                // An absent element gives false. A present one must read true or false in any
                // letter case, or Convert.ToBoolean throws and the whole load fails.
                ShowHelpIDs = opt.Element("ShowHelpTextIDs") != null && Convert.ToBoolean(opt.Element("ShowHelpTextIDs").Value);
                ShowOverrideIndicator = opt.Element("ShowBanner") != null && Convert.ToBoolean(opt.Element("ShowBanner").Value);
                ValidateToSchema = opt.Element("ValidateToSchema") != null && Convert.ToBoolean(opt.Element("ValidateToSchema").Value);
                TrackConnections = opt.Element("TrackOpenConnections") != null && Convert.ToBoolean(opt.Element("TrackOpenConnections").Value);
                SelectModules = opt.Element("SelectModules") != null && Convert.ToBoolean(opt.Element("SelectModules").Value);

                if (opt.Element("LoggingLevel") != null)
                {
                    ExceptionLoggingEnum.LoggingVerbosity levelVerbosity = ExceptionLoggingEnum.LoggingVerbosity.Default;
                    // An unrecognized value leaves LoggingLevel null instead of failing the load.
                    // The match is case-sensitive, and a number parses even when no named level
                    // has that value.
                    if (Enum.TryParse(opt.Element("LoggingLevel").Value, out levelVerbosity))
                    {
                        LoggingLevel = levelVerbosity;
                    }
                }
            }

            // This is set last, so it only holds a name once every step above has succeeded.
            Filename = filename;
        }
    }
}
