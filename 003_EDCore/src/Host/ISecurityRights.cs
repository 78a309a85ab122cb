using System.Drawing;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// The security group of a module: the rights a user can be given.
    /// </summary>
    public interface ISecurityRights
    {
        /// <summary>
        /// Name of the group
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Icon of the group
        /// </summary>
        Image Icon { get; }

        /// <summary>
        /// Role names of the group's rights
        /// </summary>
        string[] Rights { get; }
    }
}
