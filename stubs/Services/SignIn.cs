// Stand-in for the sign-in service: no user store is named in the code, so the user of the
// machine is signed in holding every right the modules' security groups list.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DradaVia.ED.Gov.Stubs
{
    /// <summary>
    /// Signs in the user of the machine.
    /// </summary>
    public static class SignIn
    {
        /// <summary>
        /// Signs in the machine's user with every right of the given security groups
        /// </summary>
        /// <param name="groups">Security groups of the modules</param>
        /// <param name="desktop">The user's desktop settings</param>
        /// <returns>The signed-in principal</returns>
        public static SecurityAccess CurrentUser(IEnumerable<ISecurityRights> groups, DesktopData desktop)
        {
            string user = Environment.UserName.ToUpperInvariant();
            Dictionary<string, object> settings = new Dictionary<string, object>
            {
                { "ExportToED", false },
                { "AutoTransmit", false }
            };

            return new SecurityAccess(
                user.Length > 8 ? user.Substring(0, 8) : user,
                groups.SelectMany(g => g.Rights ?? new string[0]),
                new UserPreferences(desktop, PrintingEnum.PrinterOutputOptions.Screen, settings));
        }
    }
}
