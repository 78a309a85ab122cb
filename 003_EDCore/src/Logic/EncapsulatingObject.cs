using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// This class encapsuel objects that do not have a true definition of state.
    /// </summary>
    /// <typeparam name="T">the class of the object being encapsulated</typeparam>
    public abstract class EncapsulatingObject<T>
        where T : class
    {
        /// <summary>
        /// Provides an enumerator of the current state values for the object.
        /// </summary>
        public enum ItemState { Added, Modified, Unchanged }

        /// <summary>
        /// Gets or sets the object that is being encapsulated.
        /// </summary>
        public T OwningObject { get; set; }

        /// <summary>
        /// Initializes a new instance of the EncapsulatingObject class.
        /// </summary>
        public EncapsulatingObject()
        {
        }

        /// <summary>
        /// Initializes a new instance of the EncapsulatingObject class.
        /// </summary>
        /// <param name="obj">The object to encapsulate.</param>
        public EncapsulatingObject(T obj)
        {
            OwningObject = obj;
        }

        /// <summary>
        /// Gets a value indicating whether or not this object has been modified.
        /// </summary>
        /// <returns>True if the object has been modified; false otherwise.</returns>
        public virtual bool IsDirty()
        {
            // Both Added and Modified count as dirty. Only Unchanged reports clean.
            return GetState() != ItemState.Unchanged;
        }

        /// <summary>
        /// Provides access to field values within the object.
        /// </summary>
        /// <typeparam name="F">The data type that the field should be stored as.</typeparam>
        /// <param name="fieldname">The name of the field in the object.</param>
        /// <returns>The value of the field after being converted to the type specified; the default value of F when no field value is available.</returns>
        public abstract F GetField<F>(string fieldname);

        /// <summary>
        /// Provides access to field values within the object.
        /// </summary>
        /// <typeparam name="F">The data type that the field should be stored as.</typeparam>
        /// <param name="fieldname">The name of the field in the object.</param>
        /// <param name="defaultvalue">The default value to return if no field value is available.</param>
        /// <returns>The value of the field after being converted to the type specified; the default value if no field value is available.</returns>
        public abstract F GetField<F>(string fieldname, F defaultvalue);

        /// <summary>
        /// Used to change a field value.
        /// </summary>
        /// <param name="fieldname">The name of the field to modify.</param>
        /// <param name="value">The value to store in the object.</param>
        /// <returns>True if the value was stored; false otherwise.</returns>
        public abstract bool SetField(string fieldname, object value);

        /// <summary>
        /// Gets the current state of the object being encapsulated.
        /// </summary>
        /// <returns>The state of the object.</returns>
        public abstract ItemState GetState();
    }

    /// <summary>
    /// This class encapsulates collections of objects that do not have a concept of state.
    /// </summary>
    /// <typeparam name="T">A class derived from EncapsulatingObject that represents the encapusated object.</typeparam>
    /// <typeparam name="O">The type of object being encapsulated.</typeparam>
    public abstract class EncapsulatingObjectCollection<T, O> : IEnumerable
        where O : class
        where T : EncapsulatingObject<O>, new()
    {
        /// <summary>
        /// At most one of these two lists is in use. Each constructor sets one, and each property
        /// setter clears the other.
        /// </summary>
        private IList untypedRawData;
        private IList<O> typedRawData;

        /// <summary>
        /// Add a new object to the end of the collection.
        /// </summary>
        /// <returns>The new object of the specific type that can encapsulate the class used for this collection.</returns>
        public abstract T AddNew();

        /// <summary>
        /// Deletes an object at a specific index.
        /// </summary>
        /// <param name="index">The location in the collection where the target object is located.</param>
        /// <returns>True if the delete was successful; false otherwise.</returns>
        public abstract bool DeleteAt(int index);

        /// <summary>
        /// Deletes a specific object from the collection.
        /// </summary>
        /// <param name="obj">The object to remove from the collection.</param>
        /// <returns>True if the delete was successful; false otherwise.</returns>
        public abstract bool Delete(T obj);

        /// <summary>
        /// Initializes a new instance of the encapusaltedobject collection.
        /// </summary>
        /// <param name="objs">The list of objects to encapsulate.</param>
        public EncapsulatingObjectCollection(IList objs)
        {
            untypedRawData = objs;
        }

        /// <summary>
        /// Initializes a new instance of the encapusaltedobject collection.
        /// </summary>
        /// <param name="objs">The typed list of objects to encapsulate.</param>
        public EncapsulatingObjectCollection(IList<O> objs)
        {
            typedRawData = objs;
        }

        /// <summary>
        /// Gets the number of objects in this collection.
        /// </summary>
        public int Count
        {
            get
            {
                // The typed list takes precedence. With neither list set, the count is 0 rather
                // than an exception.
                if (typedRawData != null)
                {
                    return typedRawData.Count;
                }
                else if (untypedRawData != null)
                {
                    return untypedRawData.Count;
                }

                return 0;
            }
        }

        protected IList<O> RawObjects
        {
            get
            {
                // With no typed list, the untyped list is cast into a new List each time. Edits to
                // the returned list do not reach the stored untyped list, and an item that is not
                // an O throws InvalidCastException. This getter needs one of the two lists to be
                // set.
                IList<O> raw = typedRawData;
                if (raw == null)
                {
                    raw = untypedRawData.Cast<O>().ToList();
                }

                return raw;
            }

            set
            {
                typedRawData = value;
                untypedRawData = null;
            }
        }

        protected IList UntypedRawData
        {
            get
            {
                return untypedRawData;
            }

            set
            {
                untypedRawData = value;
                typedRawData = null;
            }
        }

        /// <summary>
        /// Gets an enumerator for the collection.
        /// </summary>
        /// <returns>Iterator through the collection.</returns>
        public IEnumerator GetEnumerator()
        {
            // Every item is wrapped up front into a snapshot array. Changes made to the collection
            // after this call are not seen, and each enumeration produces new wrapper instances.
            T[] encapsulated = new T[RawObjects.Count];

            for (int i = 0; i < RawObjects.Count; i++)
            {
                encapsulated[i] = new T();
                encapsulated[i].OwningObject = RawObjects[i];
                // InitObject runs after OwningObject is assigned, so overrides can rely on the
                // wrapped object being present.
                InitObject(encapsulated[i]);
            }

            return new EncapsulatingObjectEnum(encapsulated);
        }

        /// <summary>
        /// Gets the encapsulated object at the position specified.
        /// </summary>
        /// <param name="index">The index into the collection.</param>
        /// <returns>The encapsulated object is returned; otherwise an exception is thrown.</returns>
        public T this[int index]
        {
            get
            {
                // Each access builds a new wrapper, so two reads of the same index return
                // different T instances around the same object.
                T retval = null;

                try
                {
                    retval = new T();
                    // The constraint on T makes this conversion always succeed.
                    EncapsulatingObject<O> enc = retval as EncapsulatingObject<O>;
                    // On the untyped path, an item that is not an O gives a null OwningObject
                    // instead of throwing.
                    enc.OwningObject = typedRawData != null ? RawObjects[index] : (untypedRawData != null ? untypedRawData[index] as O : null);
                    InitObject(retval);
                }
                catch (System.IndexOutOfRangeException)
                {
                    throw new System.InvalidOperationException();
                }

                return retval;
            }
        }

        /// <summary>
        /// This function is called after the instance of an object T has been defined so that necessary initialization is done.
        /// </summary>
        /// <param name="obj">Newly created object T.</param>
        protected virtual void InitObject(T obj)
        {
        }
    }
}
