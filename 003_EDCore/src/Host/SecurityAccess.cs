using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// The signed-in user: the roles granted and the user's preferences.
    /// </summary>
    public class SecurityAccess : IPrincipal
    {
        /// <summary>
        /// Roles granted
        /// </summary>
        private readonly HashSet<string> roles;

        /// <summary>
        /// Creates the principal of a user
        /// </summary>
        /// <param name="userid">Identifier of the user</param>
        /// <param name="roles">Roles granted</param>
        /// <param name="preferences">Preferences of the user</param>
        /// <param name="entryisreadonly">True if the user may only look at student data</param>
        public SecurityAccess(string userid, IEnumerable<string> roles, UserPreferences preferences, bool entryisreadonly = false)
        {
            UserId = userid;
            this.roles = new HashSet<string>(roles, StringComparer.OrdinalIgnoreCase);
            Preferences = preferences;
            EntryIsReadOnly = entryisreadonly;
            Identity = new GenericIdentity(userid);
        }

        /// <summary>
        /// Identifier of the user, written in the records the user changes
        /// </summary>
        public string UserId { get; private set; }

        /// <summary>
        /// True if the user may only look at student data
        /// </summary>
        public bool EntryIsReadOnly { get; private set; }

        /// <summary>
        /// Preferences of the user
        /// </summary>
        public UserPreferences Preferences { get; private set; }

        /// <summary>
        /// Identity of the user
        /// </summary>
        public IIdentity Identity { get; private set; }

        /// <summary>
        /// True if the user was granted the role
        /// </summary>
        public bool IsInRole(string role)
        {
            return roles.Contains(role);
        }
    }
}
