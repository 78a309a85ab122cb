using System;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Marks code to be changed in a later award-year cycle.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    internal sealed class NextCycleAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NextCycleAttribute"/> class.
        /// </summary>
        /// <param name="cycle">The award-year cycle of the change, such as "1920"</param>
        /// <param name="note">What is to be changed</param>
        public NextCycleAttribute(string cycle, string note)
        {
            // Both values are stored as given, unchecked; a target may carry several of these, one
            // per change.
            this.Cycle = cycle;
            this.Note = note;
        }

        /// <summary>
        /// Gets the award-year cycle of the change.
        /// </summary>
        public string Cycle { get; private set; }

        /// <summary>
        /// Gets what is to be changed.
        /// </summary>
        public string Note { get; private set; }
    }
}
