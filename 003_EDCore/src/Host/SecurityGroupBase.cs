using System;
using System.Data;
using System.Drawing;
using System.Linq;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Base of a module's security group: its rights are the roles of the data dictionary's
    /// SecurityRights list that begin with the group's name.
    /// </summary>
    public abstract class SecurityGroupBase : ISecurityRights
    {
        /// <summary>
        /// Name of the group, also the prefix of its roles
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Icon of the group
        /// </summary>
        public virtual Image Icon
        {
            get { return null; }
        }

        /// <summary>
        /// Role names of the group's rights
        /// </summary>
        public virtual string[] Rights
        {
            get
            {
                DataTable list = ApplicationObjects.DataDictionary.GetListItems("SecurityRights");
                return list == null ? new string[0] : list.Rows.Cast<DataRow>()
                    .Select(r => Convert.ToString(r["Value"]))
                    .Where(r => r.StartsWith(Name + "_", StringComparison.OrdinalIgnoreCase))
                    .ToArray();
            }
        }
    }
}
