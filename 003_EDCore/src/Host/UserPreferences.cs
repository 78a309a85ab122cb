using System.Collections.Generic;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Preferences of the signed-in user.
    /// </summary>
    public class UserPreferences
    {
        /// <summary>
        /// Settings of this installation, by name
        /// </summary>
        private readonly Dictionary<string, object> systemSettings;

        /// <summary>
        /// Creates the preferences
        /// </summary>
        public UserPreferences(DesktopData desktopsettings, PrintingEnum.PrinterOutputOptions printerdestination, Dictionary<string, object> systemsettings)
        {
            DesktopSettings = desktopsettings;
            PrinterDestination = printerdestination;
            systemSettings = systemsettings;
        }

        /// <summary>
        /// Where reports go by default
        /// </summary>
        public PrintingEnum.PrinterOutputOptions PrinterDestination { get; set; }

        /// <summary>
        /// The user's desktop: favourites, queries, suppressed items
        /// </summary>
        public DesktopData DesktopSettings { get; private set; }

        /// <summary>
        /// Returns a setting of this installation, null when not set
        /// </summary>
        public object GetSystemSpecificSetting(string name)
        {
            return systemSettings.TryGetValue(name, out object value) ? value : null;
        }
    }
}
