using System;
using System.Collections;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Enumerates the encapsulated objects of a collection.
    /// </summary>
    public class EncapsulatingObjectEnum : IEnumerator
    {
        /// <summary>
        /// The encapsulated objects
        /// </summary>
        private readonly object[] items;

        /// <summary>
        /// Position of the enumerator
        /// </summary>
        private int position = -1;

        /// <summary>
        /// Initializes a new instance of the EncapsulatingObjectEnum class.
        /// </summary>
        /// <param name="list">The encapsulated objects.</param>
        public EncapsulatingObjectEnum(object[] list)
        {
            // The array is kept as given, not copied, so changes to it show through the
            // enumerator.
            items = list;
        }

        /// <summary>
        /// Gets the current encapsulated object.
        /// </summary>
        public object Current
        {
            get
            {
                // Before the first MoveNext, or once MoveNext has returned false, there is no
                // current item.
                if (position < 0 || position >= items.Length)
                {
                    throw new InvalidOperationException();
                }

                return items[position];
            }
        }

        /// <summary>
        /// Moves to the next encapsulated object.
        /// </summary>
        /// <returns>True while there is one.</returns>
        public bool MoveNext()
        {
            // position keeps rising on each call past the end; Reset returns it to -1.
            position++;
            return position < items.Length;
        }

        /// <summary>
        /// Moves before the first encapsulated object.
        /// </summary>
        public void Reset()
        {
            position = -1;
        }
    }
}
