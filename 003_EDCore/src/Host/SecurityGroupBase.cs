using System;
using System.Data;
using System.Drawing;
using System.Linq;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Base of a module's security group: its rights are the roles of the data dictionary list
    /// named after the group followed by "Rights" (spaces left out), such as PackagingRights.
    /// </summary>
    public abstract class SecurityGroupBase : ISecurityRights
    {
        /// <summary>
        /// Name of the group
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
                DataTable list = ApplicationObjects.DataDictionary.GetListItems(Name.Replace(" ", string.Empty) + "Rights");
                return list == null ? new string[0] : list.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["Value"])).ToArray();
            }
        }
    }
}
