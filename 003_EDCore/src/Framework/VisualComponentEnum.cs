namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Enumerations of the visual components.
    /// </summary>
    public static class VisualComponentEnum
    {
        /// <summary>
        /// Whether a component is becoming active or inactive
        /// </summary>
        public enum ActivationState
        {
            Active,
            Inactive
        }

        /// <summary>
        /// Display state of an entry component
        /// </summary>
        public enum ComponentState
        {
            Disabled,
            Enabled,
            Creation,
            Editing,
            SetForStudentSelection,
            SetForStudentDataEntry
        }
    }
}
