using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Marks code to be revisited in a coming release, with the release and what is to be done.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class NextReleaseAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NextReleaseAttribute"/> class.
        /// </summary>
        /// <param name="release">The release the code is to be revisited in.</param>
        /// <param name="description">What is to be done.</param>
        public NextReleaseAttribute(string release, string description)
        {
            // Both values are stored as given, null or empty included, and cannot change
            // afterwards because the setters are private. AllowMultiple lets one member carry
            // several release notes.
            this.Release = release;
            this.Description = description;
        }

        /// <summary>
        /// Gets the release the code is to be revisited in.
        /// </summary>
        public string Release { get; private set; }

        /// <summary>
        /// Gets what is to be done.
        /// </summary>
        public string Description { get; private set; }
    }
}
