namespace DradaVia.ED.Gov.ApplicationProcessing
{
    /// <summary>
    /// The rights of Application Processing: the roles of the data dictionary list ApplicationProcessingRights.
    /// </summary>
    public class ApplicationProcessingSecurityGroup : SecurityGroupBase
    {
        /// <summary>
        /// Creates the group, named after the module
        /// </summary>
        public ApplicationProcessingSecurityGroup()
        {
            // Let the name of the module be the name of the security group
            this.Name = ApplicationProcessingModule.Instance.Name;
        }
    }
}
