namespace DradaVia.ED.Gov.Global
{
    /// <summary>
    /// The rights of the Global module: the roles of the data dictionary list GlobalRights.
    /// </summary>
    public class GlobalSecurityGroup : SecurityGroupBase
    {
        /// <summary>
        /// Creates the security group of the Global module
        /// </summary>
        public GlobalSecurityGroup()
        {
            this.Name = GlobalModule.Instance?.Name ?? "Global";
        }
    }
}
